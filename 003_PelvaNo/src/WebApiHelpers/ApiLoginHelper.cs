/*
 * Logs a user in against the server and, on success, refreshes the device's local catalogue and
 * saves the user's settings. AllLoginItems shows a loading dialog and sends the credentials. It
 * returns 1 on a 401 and 2 on any other failure. Otherwise it recreates and empties the local
 * tables, inserts the lists from the response, collects table-name letters and the room list, and
 * returns 0. SaveLoginParameters writes those values, the credentials and the user rights to
 * shared preferences. The dialog is hidden before each of the three returns.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.Util;
using PelvaNo.Activities_Optimized;
using PelvaNo.Helpers;
using PelvaNo.Models;
namespace PelvaNo.WebApiHelpers
{
    public class ApiLoginHelper
    {
        /// <summary>
        /// Makes sure every local table filled by login exists, then empties those tables.
        /// OrderContentModel is only created, never emptied, so its rows survive a new login.
        /// Creation comes first so that each DeleteAll has a table to act on. ItemsStatusModel is
        /// emptied here but gets no rows from AllLoginItems.
        /// </summary>
        static async Task CreateDeleteTables()
        {
            await DatabaseHelper.dbAsync().CreateTableAsync<OrderContentModel>();

            await DatabaseHelper.dbAsync().CreateTableAsync<PdaCategoriesModel>();
            await DatabaseHelper.dbAsync().CreateTableAsync<PdaItemsModel>();
            await DatabaseHelper.dbAsync().CreateTableAsync<PdaExtrasModel>();
            await DatabaseHelper.dbAsync().CreateTableAsync<PdaTableDesignerModel>();
            await DatabaseHelper.dbAsync().CreateTableAsync<PdaLinkExtrasModel>();
            await DatabaseHelper.dbAsync().CreateTableAsync<PdaLinkExtras2Model>();
            await DatabaseHelper.dbAsync().CreateTableAsync<PdaCatalogsModel>();
            await DatabaseHelper.dbAsync().CreateTableAsync<PdaPricesModel>();
            await DatabaseHelper.dbAsync().CreateTableAsync<PdaTableImagesModel>();
            await DatabaseHelper.dbAsync().CreateTableAsync<ItemsStatusModel>();
            await DatabaseHelper.dbAsync().CreateTableAsync<PdaEftPosModel>();
            await DatabaseHelper.dbAsync().CreateTableAsync<PdaModifiersModel>();

            await DatabaseHelper.dbAsync().DeleteAllAsync<PdaCategoriesModel>();
            await DatabaseHelper.dbAsync().DeleteAllAsync<PdaItemsModel>();
            await DatabaseHelper.dbAsync().DeleteAllAsync<PdaExtrasModel>();
            await DatabaseHelper.dbAsync().DeleteAllAsync<PdaTableDesignerModel>();
            await DatabaseHelper.dbAsync().DeleteAllAsync<PdaLinkExtrasModel>();
            await DatabaseHelper.dbAsync().DeleteAllAsync<PdaLinkExtras2Model>();
            await DatabaseHelper.dbAsync().DeleteAllAsync<PdaCatalogsModel>();
            await DatabaseHelper.dbAsync().DeleteAllAsync<PdaPricesModel>();
            await DatabaseHelper.dbAsync().DeleteAllAsync<PdaTableImagesModel>();
            await DatabaseHelper.dbAsync().DeleteAllAsync<ItemsStatusModel>();
            await DatabaseHelper.dbAsync().DeleteAllAsync<PdaEftPosModel>();
            await DatabaseHelper.dbAsync().DeleteAllAsync<PdaModifiersModel>();
        }
        public async static Task<int> AllLoginItems(LoginActivity login, string username, string password, bool passwordChecked)
        {
            LoadingDialogHelper.Show(login);

            // Username and password are escaped into path segments of the id, so a space or slash
            // in either cannot split the path; e.g. user "a b" becomes "a%20b".
            ApiResponseModel<PdaLoginModel> pdaLoginResponse = await ApiHelper.Get<PdaLoginModel, object>(login, "PdaLogin", null, id: Uri.EscapeDataString(username) + "/" + Uri.EscapeDataString(password));

            // A 401 is tested before IsSuccess so that rejected credentials get their own return
            // code, separate from other failures.
            if (pdaLoginResponse.StatusCode == 401)
            {
                LoadingDialogHelper.Hide();

                return 1;
            }
            else if (!pdaLoginResponse.IsSuccess)
            {
                LoadingDialogHelper.Hide();

                return 2;
            }

            // The stored catalogue is replaced only once the server has accepted the login.
            await CreateDeleteTables();

            List<string> tableNames = new List<string>();
            string roomTables = "";

            PdaLoginModel pdaLogin = pdaLoginResponse.Result;

            // Each list from the response goes into the table emptied just above.
            await DatabaseHelper.dbAsync().InsertAllAsync(pdaLogin.PdaCategoriesModel, true);
            await DatabaseHelper.dbAsync().InsertAllAsync(pdaLogin.PdaItemsModel, true);
            await DatabaseHelper.dbAsync().InsertAllAsync(pdaLogin.PdaExtrasModel, true);
            await DatabaseHelper.dbAsync().InsertAllAsync(pdaLogin.PdaLinkExtras2Model, true);
            await DatabaseHelper.dbAsync().InsertAllAsync(pdaLogin.PdaCatalogsModel, true);
            await DatabaseHelper.dbAsync().InsertAllAsync(pdaLogin.PdaTableDesignerModel, true);
            await DatabaseHelper.dbAsync().InsertAllAsync(pdaLogin.PdaTableImagesModel, true);
            await DatabaseHelper.dbAsync().InsertAllAsync(pdaLogin.PdaEftPosModel, true);
            await DatabaseHelper.dbAsync().InsertAllAsync(pdaLogin.PdaModifiersModel, true);
            await DatabaseHelper.dbAsync().InsertAllAsync(pdaLogin.PdaLinkExtrasModel, true);
            await DatabaseHelper.dbAsync().InsertAllAsync(pdaLogin.PdaPricesModel, true);

            // The room list is kept as the server's string; SaveLoginParameters turns its commas
            // into bars.
            roomTables = pdaLogin.PdaRoomTablesModel.RoomTablesAsString;

            foreach (PdaTableDesignerModel table in pdaLogin.PdaTableDesignerModel)
            {
                // Removes digits and hyphens and keeps the first remaining character as the
                // table's letter; e.g. "B-12" gives "B", "AB3" gives "A", and "12" gives nothing,
                // so purely numeric tables add no letter.
                string letters = Regex.Replace(table.TableName, "[\\d-]", string.Empty);
                if (letters.Length > 0)
                    tableNames.Add(Convert.ToString(letters[0]));
            }

            // The password passed on is the one typed in, while the user ID and username come from
            // the response.
            SaveLoginParameters(tableNames, roomTables, login, pdaLogin.PdaUserCredentialsModel.UserID, pdaLogin.PdaUserCredentialsModel.Username, password, passwordChecked, pdaLogin.PdaUserRightsModel);

            LoadingDialogHelper.Hide();

            return 0;
        }

        /// <summary>
        /// Joins the distinct letters into a sorted, bar-separated string. It writes that string,
        /// the room list, the credentials and every user right to the "Preferences" store in one
        /// Apply.
        /// </summary>
        static void SaveLoginParameters(List<string> tableNames, string roomTables, LoginActivity login, int userID, string username, string password, bool passwordChecked, PdaUserRightsModel userRights)
        {
            string allTableNames = "";
            // Removes duplicates and then sorts; e.g. B, A, B becomes A, B.
            tableNames = tableNames.Distinct().ToList();
            tableNames = tableNames.OrderBy(q => q).ToList();

            foreach (string s in tableNames)
            {
                // Whitespace-only letters are skipped, and each kept letter is followed by a bar,
                // so A and B build "A|B|".
                if (!string.IsNullOrWhiteSpace(s))
                    allTableNames = allTableNames + s + "|";
            }

            if (allTableNames.Length > 0)
            {
                // Drops the trailing bar, so "A|B|" becomes "A|B". The length check prevents
                // Remove being called with -1 on an empty string.
                allTableNames = allTableNames.Remove(allTableNames.Length - 1).Trim();
            }

            // Room IDs are stored bar-separated; e.g. "3,5" becomes "3|5".
            roomTables = roomTables.Replace(",", "|");

            // A user without rooms has an empty list, and no first room (0).
            int.TryParse(roomTables.Split('|').FirstOrDefault(), out int firstRoomID);

            // The preferences and the editor are both disposed once Apply has queued the changes.
            using (var prefs = Application.Context.GetSharedPreferences("Preferences", FileCreationMode.Private))
            using (var prefsEditor = prefs.Edit())
            {
                prefsEditor.PutInt("UserID", userID);
                prefsEditor.PutString("Username", username);
                // The password is kept only when the checkbox was ticked; otherwise an empty
                // string overwrites any saved password.
                prefsEditor.PutString("Password", passwordChecked ? password : "");
                prefsEditor.PutBoolean("PasswordCbx", passwordChecked);
                prefsEditor.PutString("TableCharacters", allTableNames);
                prefsEditor.PutString("RoomTables", roomTables);
                // True only when at least one letter was collected.
                prefsEditor.PutBoolean("ShowTableCharacters", allTableNames.Length > 0);
                prefsEditor.PutBoolean("ExtrasNewMode", userRights.ExtrasNewMode);
                prefsEditor.PutBoolean("CategoryForm", userRights.CategoryForm);
                prefsEditor.PutInt("CategoryCellHeight", userRights.CategoryCellHeight);
                prefsEditor.PutInt("CategoryCellsPerLine", userRights.CategoryCellsPerLine);
                prefsEditor.PutBoolean("InventoryShowPrice", userRights.InventoryShowPrice);
                prefsEditor.PutInt("InventoryCellHeight", userRights.InventoryCellHeight);
                prefsEditor.PutInt("InventoryCellsPerLine", userRights.InventoryCellsPerLine);
                prefsEditor.PutBoolean("ExtrasShowPrice", userRights.ExtrasShowPrice);
                prefsEditor.PutInt("ExtrasCellHeight", userRights.ExtrasCellHeight);
                prefsEditor.PutInt("ExtrasCellsPerLine", userRights.ExtrasCellsPerLine);
                prefsEditor.PutBoolean("EnablePayment", userRights.EnablePayment);
                prefsEditor.PutBoolean("EnableTreat", userRights.EnableTreat);
                prefsEditor.PutBoolean("EnableCancel", userRights.EnableCancel);
                prefsEditor.PutBoolean("EnableDiscount", userRights.EnableDiscount);
                prefsEditor.PutBoolean("EnableTransfer", userRights.EnableTransfer);
                prefsEditor.PutBoolean("TablesAlwaysVisibile", userRights.TablesAlwaysVisibile);
                prefsEditor.PutBoolean("LockTables", userRights.LockTables);
                // A server default of 0 falls back to the first parsed room; e.g. rooms "3|5" with
                // default 0 store 3.
                prefsEditor.PutInt("DefaultRoomID", userRights.DefaultRoomID == 0 ? firstRoomID : userRights.DefaultRoomID);
                // Records whether the stored default came from the room list, that is, whether the
                // server sent 0.
                prefsEditor.PutBoolean("KeepRoomID", userRights.DefaultRoomID == 0);
                prefsEditor.PutBoolean("PrintOnCancel", userRights.PrintOnCancel);
                prefsEditor.PutBoolean("CatalogEnable", userRights.CatalogEnable);
                prefsEditor.PutBoolean("SaveOrder", userRights.SaveOrder);
                prefsEditor.PutBoolean("CheckPendingItems", userRights.CheckPendingItems);
                prefsEditor.PutBoolean("KitchenQntNotification", userRights.KitchenQntNotification);
                prefsEditor.PutBoolean("Change", userRights.Change);
                prefsEditor.PutBoolean("CheckItemsStatus", userRights.CheckItemsStatus);
                prefsEditor.PutInt("FiscalMethod", userRights.FiscalMethod);
                prefsEditor.PutInt("InventoryCategoryCells", userRights.InventoryCategoryCells);
                prefsEditor.PutInt("InventoryCategoryWidth", userRights.InventoryCategoryWidth);
                prefsEditor.PutBoolean("QuickItemCheck", userRights.QuickItemCheck);
                prefsEditor.PutBoolean("CartVisibility", userRights.CartVisibility);
                prefsEditor.PutBoolean("EnableLongClick", userRights.EnableLongClick);
                prefsEditor.PutBoolean("EnablePms", userRights.EnablePms);
                prefsEditor.PutBoolean("EnableTicket", userRights.EnableTicket);
                prefsEditor.PutBoolean("EnableFamily", userRights.EnableFamily);
                prefsEditor.PutBoolean("PdaCheckErrors", userRights.PdaCheckErrors);
                prefsEditor.PutBoolean("IsProvider", userRights.IsProvider);
                prefsEditor.PutString("TrnSeries", userRights.TrnSeries);
                // Every successful login resets this value to -1.
                prefsEditor.PutInt("LastTableSituation", -1);
                prefsEditor.Apply();
            }
        }
    }
}
