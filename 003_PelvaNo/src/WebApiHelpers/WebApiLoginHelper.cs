/*
 * Downloads a login session from a server into the local SQLite database and the "Preferences"
 * file. AllLoginItems first makes sure the data tables exist and empties them, then tries Login1,
 * which takes everything from one PdaLogin response. Only when that endpoint answers NotFound does
 * it fall back to Login2, which gets the user, the rights and each data set through separate calls
 * under /api/Login/. Both paths end in SaveLoginParameters, which reduces table names and room
 * lists to strings and writes the user rights to preferences.
 */
using Android.Content;
using SQLite;
using System.Collections.Generic;
using PelvaNo.Activities;
using PelvaNo.Class;
using PelvaNo.Helpers;
using PelvaNo.Models;

namespace PelvaNo.WebApiHelpers;

public class WebApiLoginHelper
{
    /// <summary>
    /// Creates every table that is missing, then empties all of them except OrderClass, whose rows
    /// survive a new login. This runs before any network call, so a login that then fails leaves
    /// these tables empty until a later one succeeds.
    /// </summary>
    private static void CreateDeleteTables()
    {
        DatabaseHelper.db().CreateTable<OrderClass>();
        DatabaseHelper.db().CreateTable<PdaCategoriesModel>();
        DatabaseHelper.db().CreateTable<PdaItemsModel>();
        DatabaseHelper.db().CreateTable<PdaExtrasModel>();
        DatabaseHelper.db().CreateTable<PdaTableDesignerModel>();
        DatabaseHelper.db().CreateTable<PdaLinkExtrasModel>();
        DatabaseHelper.db().CreateTable<PdaLinkExtras2Model>();
        DatabaseHelper.db().CreateTable<PdaCatalogsModel>();
        DatabaseHelper.db().CreateTable<PdaPricesModel>();
        DatabaseHelper.db().CreateTable<PdaTableImagesModel>();
        DatabaseHelper.db().CreateTable<ItemsStatusClass>();

        DatabaseHelper.db().DeleteAll<PdaCategoriesModel>();
        DatabaseHelper.db().DeleteAll<PdaItemsModel>();
        DatabaseHelper.db().DeleteAll<PdaExtrasModel>();
        DatabaseHelper.db().DeleteAll<PdaTableDesignerModel>();
        DatabaseHelper.db().DeleteAll<PdaLinkExtrasModel>();
        DatabaseHelper.db().DeleteAll<PdaLinkExtras2Model>();
        DatabaseHelper.db().DeleteAll<PdaCatalogsModel>();
        DatabaseHelper.db().DeleteAll<PdaPricesModel>();
        DatabaseHelper.db().DeleteAll<PdaTableImagesModel>();
        DatabaseHelper.db().DeleteAll<ItemsStatusClass>();
    }

    /// <summary>
    /// Writes all settings through one editor and commits once at the end, so the keys are stored
    /// together.
    /// </summary>
    private static void SaveLoginParameters(List<string> tableNames, string roomTables, LoginActivity login, int userID,
        string username, string password, bool passwordChecked, PdaUserRightsModel userRights)
    {
        var tablesStartWith = "";

        // Table names arrive as one leading letter per table, with repeats. Duplicates are removed
        // and the rest sorted, so the letters A, B, A end up as "A|B".
        tableNames = tableNames.Distinct().ToList();
        tableNames = tableNames.OrderBy(q => q).ToList();
        // Blank entries are skipped, and each kept letter gets a trailing pipe.
        foreach (var t in tableNames) if (!string.IsNullOrWhiteSpace(t)) tablesStartWith += t + "|";
        // Removes only the final pipe, so "A|B|" becomes "A|B"; an empty string stays empty.
        if (tablesStartWith.Length > 0) tablesStartWith = tablesStartWith.Remove(tablesStartWith.Length - 1).Trim();

        // Commas become pipes so the stored RoomTables value and the split below use one
        // separator. Example: "5,7" becomes "5|7"; with TablesNewMode the first entry, 5, becomes
        // roomID, otherwise roomID is 1 whatever the list holds.
        roomTables = roomTables.Replace(",", "|");
        // A user without rooms has an empty list and keeps room 1.
        var roomID = userRights.TablesNewMode && int.TryParse(roomTables.Split('|').FirstOrDefault(), out var firstRoomID)
            ? firstRoomID
            : 1;

        // Writes to the same "Preferences" file that SharedPreferencesHelper uses, so its getters
        // read these keys.
        using (var preferences = Application.Context.GetSharedPreferences("Preferences", FileCreationMode.Private))
        {
            using (var editor = preferences.Edit())
            {
                editor.PutInt("UserID", userID);
                editor.PutString("Username", username);
                // The password is kept only when the box was ticked; otherwise an empty string
                // replaces any password saved before.
                editor.PutString("Password", passwordChecked ? password : "");
                editor.PutBoolean("PasswordCbx", passwordChecked);

                editor.PutString("TableCharacters", tablesStartWith);
                editor.PutString("RoomTables", roomTables);
                // Table letters are shown only when at least one table name contained a character
                // other than digits and hyphens.
                editor.PutBoolean("ShowTableCharacters", tablesStartWith.Length > 0);

                editor.PutBoolean("ExtrasNewMode", userRights.ExtrasNewMode);
                editor.PutBoolean("TablesNewMode", userRights.TablesNewMode);
                editor.PutBoolean("ApiNewMode", userRights.ApiNewMode);

                editor.PutBoolean("CategoryForm", userRights.CategoryForm);
                editor.PutInt("CategoryCellHeight", userRights.CategoryCellHeight);
                editor.PutInt("CategoryCellsPerLine", userRights.CategoryCellsPerLine);

                editor.PutBoolean("InventoryShowPrice", userRights.InventoryShowPrice);
                editor.PutInt("InventoryCellHeight", userRights.InventoryCellHeight);
                editor.PutInt("InventoryCellsPerLine", userRights.InventoryCellsPerLine);

                editor.PutBoolean("ExtrasShowPrice", userRights.ExtrasShowPrice);
                editor.PutInt("ExtrasCellHeight", userRights.ExtrasCellHeight);
                editor.PutInt("ExtrasCellsPerLine", userRights.ExtrasCellsPerLine);

                editor.PutBoolean("EnablePayment", userRights.EnablePayment);
                editor.PutBoolean("EnableTreat", userRights.EnableTreat);
                editor.PutBoolean("EnableCancel", userRights.EnableCancel);
                editor.PutBoolean("EnableDiscount", userRights.EnableDiscount);
                editor.PutBoolean("EnableTransfer", userRights.EnableTransfer);

                editor.PutBoolean("TablesAlwaysVisibile", userRights.TablesAlwaysVisibile);
                editor.PutBoolean("LockTables", userRights.LockTables);

                // A DefaultRoomID of 0 means none is set: the room chosen above is stored and
                // KeepRoomID becomes true. Any other value is stored as it is, with KeepRoomID
                // false. Example: rights value 0 with rooms "5|7" in TablesNewMode stores 5 and
                // true.
                editor.PutInt("DefaultRoomID", userRights.DefaultRoomID == 0 ? roomID : userRights.DefaultRoomID);
                editor.PutBoolean("KeepRoomID", userRights.DefaultRoomID == 0);

                editor.PutBoolean("PrintOnCancel", userRights.PrintOnCancel);
                editor.PutBoolean("CatalogEnable", userRights.CatalogEnable);
                editor.PutBoolean("SaveOrder", userRights.SaveOrder);

                editor.PutBoolean("CheckPendingItems", userRights.CheckPendingItems);
                editor.PutBoolean("KitchenQntNotification", userRights.KitchenQntNotification);
                editor.PutBoolean("Change", userRights.Change);
                editor.PutBoolean("CheckItemsStatus", userRights.CheckItemsStatus);
                editor.PutBoolean("SwipeEnable", userRights.SwipeEnable);
                editor.PutInt("FiscalMethod", userRights.FiscalMethod);
                editor.PutInt("InventoryCategoryCells", userRights.InventoryCategoryCells);
                editor.PutInt("InventoryCategoryWidth", userRights.InventoryCategoryWidth);
                editor.PutBoolean("QuickItemCheck", userRights.QuickItemCheck);

                // Nothing reaches the file before this single Commit, so an exception while
                // filling the editor leaves the values stored earlier unchanged.
                editor.Commit();
            }
        }
    }

    /// <summary>
    /// The tables are cleared once, before either attempt, so Login2 also starts from empty data
    /// tables. Result 3 never leaves this method, because it triggers the fallback.
    /// </summary>
    public static async Task<int> AllLoginItems(string ipAddress, LoginActivity login, string username, string password,
        bool passwordChecked)
    {
        CreateDeleteTables();
        var login1 = await Login1(ipAddress, login, username, password, passwordChecked);
        // Only NotFound from the combined endpoint falls back. Results 0, 1 and 2 are returned
        // directly, so a server error is not retried through Login2.
        if (login1 != 3)
            return login1;

        return await Login2(ipAddress, login, username, password, passwordChecked);
    }

    /// <summary>
    /// Fetches the whole session with one GET whose path carries the username and password. The
    /// loading dialog is hidden in finally, which also covers the early returns on status codes.
    /// </summary>
    public static async Task<int> Login1(string ipAddress, LoginActivity login, string username, string password,
        bool passwordChecked)
    {
        LoadingDialogHelper.Show(login);
        try
        {
            var serverIp = "http://" + ipAddress + "/api/PdaLogin/";
            var tableNames = new List<string>();
            var roomTables = "";
            var userCredentials = new PdaLoginModel();

            // EscapeDataString keeps slashes or spaces in the credentials from splitting or
            // breaking the path segments.
            using (var httpRequestMessage =
                   new HttpRequestMessage(HttpMethod.Get, serverIp + Uri.EscapeDataString(username) + "/" + Uri.EscapeDataString(password)))
            {
                using (var httpResponseMessage =
                       await HttpClientHelper.Request().SendAsync(httpRequestMessage))
                {
                    // These two codes are handled before the success check: Unauthorized means
                    // wrong credentials, and NotFound makes the caller switch to Login2.
                    switch (httpResponseMessage.StatusCode)
                    {
                        case System.Net.HttpStatusCode.Unauthorized:
                            return 1;
                        case System.Net.HttpStatusCode.NotFound:
                            return 3;
                    }

                    // Any other failure throws with the response body as its message; the catch
                    // below logs it and the method returns 2.
                    if (!httpResponseMessage.IsSuccessStatusCode)
                        throw new InvalidDataException(await httpResponseMessage.Content.ReadAsStringAsync());

                    // A body of JSON null gives null here, and the first property access below
                    // then throws and ends in the catch.
                    userCredentials =
                        System.Text.Json.JsonSerializer.Deserialize<PdaLoginModel>(
                            await httpResponseMessage.Content.ReadAsStringAsync());
                }
            }

            // Each list is inserted in its own transaction (second argument true), so a failure
            // partway through leaves the earlier lists stored. Unlike Login2, LinkExtras2 rows are
            // inserted whatever ExtrasNewMode says.
            DatabaseHelper.db().InsertAll(userCredentials.PdaCategoriesModel, true);
            DatabaseHelper.db().InsertAll(userCredentials.PdaItemsModel, true);
            DatabaseHelper.db().InsertAll(userCredentials.PdaExtrasModel, true);
            DatabaseHelper.db().InsertAll(userCredentials.PdaLinkExtras2Model, true);
            DatabaseHelper.db().InsertAll(userCredentials.PdaCatalogsModel, true);
            DatabaseHelper.db().InsertAll(userCredentials.PdaTableDesignerModel, true);
            DatabaseHelper.db().InsertAll(userCredentials.PdaTableImagesModel, true);
            DatabaseHelper.db().InsertAll(userCredentials.PdaLinkExtrasModel, true);
            DatabaseHelper.db().InsertAll(userCredentials.PdaPricesModel, true);

            // Rooms arrive as one string; SaveLoginParameters normalises its separator.
            roomTables = userCredentials.PdaRoomTablesModel.RoomTablesAsString;

            foreach (var pdaTableDesignerModel in userCredentials.PdaTableDesignerModel)
            {
                // Strips digits and hyphens and keeps the first remaining character: "A12" gives
                // "A", "B-3" gives "B", and "12" leaves nothing, so it adds no entry.
                string result = System.Text.RegularExpressions.Regex.Replace(pdaTableDesignerModel.TableName, @"[\d-]", string.Empty);
                if (result.Length > 0)
                    tableNames.Add(Convert.ToString(result[0]));
            }

            SaveLoginParameters(tableNames, roomTables, login, userCredentials.PdaUserCredentialsModel.UserID,
                userCredentials.PdaUserCredentialsModel.Username, password, passwordChecked,
                userCredentials.PdaUserRightsModel);
            
            return 0;
        }
        catch (Exception ex)
        {
            // Any exception, including a timeout of the shared client, shows a generic error toast
            // and is logged under the activity's class name. The method then returns 2.
            ToastHelper.Show(login, login.GetString(Resource.String.function_error), "");
            Classes.CatchException.LogFile(login.Class.SimpleName, ex);
        }
        finally
        {
            LoadingDialogHelper.Hide();
        }

        return 2;
    }

    /// <summary>
    /// Builds the session from separate GETs in a fixed order: credentials, rights, each data set,
    /// room tables, table images, and optionally the second link table. The first failing call
    /// throws, so data inserted before it stays and the later calls never run.
    /// </summary>
    public static async Task<int> Login2(string ipAddress, LoginActivity login,
        string username, string password, bool passwordChecked)
    {
        LoadingDialogHelper.Show(login);
        try
        {
            var serverIp = "http://" + ipAddress + "/api/Login/";
            var tableNames = new List<string>();
            var roomTables = "";
            var userCredentials = new PdaUserCredentialsModel();
            using (var httpRequestMessage = new HttpRequestMessage(HttpMethod.Get,
                       serverIp + "CheckUsernamePassword/" + Uri.EscapeDataString(username) + "/" + Uri.EscapeDataString(password)))
            {
                using (var httpResponseMessage = await HttpClientHelper.Request().SendAsync(httpRequestMessage))
                {
                    // Only Unauthorized maps to 1 here. NotFound and every other failure throw and
                    // end as 2.
                    if (httpResponseMessage.StatusCode == System.Net.HttpStatusCode.Unauthorized)
                        return 1;
                    if (!httpResponseMessage.IsSuccessStatusCode)
                        throw new InvalidDataException(await httpResponseMessage.Content.ReadAsStringAsync());

                    var contentResponse = await httpResponseMessage.Content.ReadAsStringAsync();
                    userCredentials =
                        System.Text.Json.JsonSerializer.Deserialize<PdaUserCredentialsModel>(contentResponse);
                }
            }

            // Rights arrive as a list and only the first entry is used. An empty list makes the
            // index below throw, and the catch turns that into result 2.
            var pdaUserRightsModel = new List<PdaUserRightsModel>();
            // Needs the credentials call to run first, because the rights ID comes from its
            // response.
            using (var httpRequestMessage = new HttpRequestMessage(HttpMethod.Get,
                       serverIp + $"UserRights/{userCredentials.UserRightsID}"))
            {
                using (var httpResponseMessage = await HttpClientHelper.Request().SendAsync(httpRequestMessage))
                {
                    // The data calls throw with the endpoint name as their message, so the log
                    // shows which step failed.
                    if (!httpResponseMessage.IsSuccessStatusCode)
                        throw new InvalidDataException("UserRights");

                    var contentResponse = await httpResponseMessage.Content.ReadAsStringAsync();
                    pdaUserRightsModel =
                        System.Text.Json.JsonSerializer.Deserialize<List<PdaUserRightsModel>>(contentResponse);
                }
            }

            // ActiveCategories here, and ActiveRooms further down, are taken from the first rights
            // entry and sent as query values.
            using (var httpRequestMessage = new HttpRequestMessage(HttpMethod.Get,
                       serverIp + "InventoryCategories?activeCategories=" + pdaUserRightsModel[0].ActiveCategories))
            {
                using (var httpResponseMessage = await HttpClientHelper.Request().SendAsync(httpRequestMessage))
                {
                    if (!httpResponseMessage.IsSuccessStatusCode)
                        throw new InvalidDataException("InventoryCategories");

                    var contentResponse = await httpResponseMessage.Content.ReadAsStringAsync();
                    var pdaCategoriesModel =
                        System.Text.Json.JsonSerializer.Deserialize<List<PdaCategoriesModel>>(contentResponse);
                    DatabaseHelper.db().InsertAll(pdaCategoriesModel, true);
                }
            }

            using (var httpRequestMessage = new HttpRequestMessage(HttpMethod.Get,
                       serverIp + "InventoryItems"))
            {
                using (var httpResponseMessage = await HttpClientHelper.Request().SendAsync(httpRequestMessage))
                {
                    if (!httpResponseMessage.IsSuccessStatusCode)
                        throw new InvalidDataException("InventoryItems");

                    var contentResponse = await httpResponseMessage.Content.ReadAsStringAsync();
                    var pdaItemsModel =
                        System.Text.Json.JsonSerializer.Deserialize<List<PdaItemsModel>>(contentResponse);
                    DatabaseHelper.db().InsertAll(pdaItemsModel, true);
                }
            }

            using (var httpRequestMessage = new HttpRequestMessage(HttpMethod.Get,
                       serverIp + "InventoryExtras"))
            {
                using (var httpResponseMessage = await HttpClientHelper.Request().SendAsync(httpRequestMessage))
                {
                    if (!httpResponseMessage.IsSuccessStatusCode)
                        throw new InvalidDataException("InventoryExtras");

                    var contentResponse = await httpResponseMessage.Content.ReadAsStringAsync();
                    var pdaExtrasModel =
                        System.Text.Json.JsonSerializer.Deserialize<List<PdaExtrasModel>>(contentResponse);
                    DatabaseHelper.db().InsertAll(pdaExtrasModel, true);
                }
            }

            using (var httpRequestMessage = new HttpRequestMessage(HttpMethod.Get,
                       serverIp + "InventoryLinkExtras"))
            {
                using (var httpResponseMessage = await HttpClientHelper.Request().SendAsync(httpRequestMessage))
                {
                    if (!httpResponseMessage.IsSuccessStatusCode)
                        throw new InvalidDataException("InventoryLinkExtras");

                    var contentResponse = await httpResponseMessage.Content.ReadAsStringAsync();
                    var pdaLinkExtrasModel =
                        System.Text.Json.JsonSerializer.Deserialize<List<PdaLinkExtrasModel>>(contentResponse);
                    DatabaseHelper.db().InsertAll(pdaLinkExtrasModel, true);
                }
            }

            using (var httpRequestMessage = new HttpRequestMessage(HttpMethod.Get,
                       serverIp + "InventoryCatalog"))
            {
                using (var httpResponseMessage = await HttpClientHelper.Request().SendAsync(httpRequestMessage))
                {
                    if (!httpResponseMessage.IsSuccessStatusCode)
                        throw new InvalidDataException("InventoryCatalog");

                    var contentResponse = await httpResponseMessage.Content.ReadAsStringAsync();
                    var pdaCatalogsModel =
                        System.Text.Json.JsonSerializer.Deserialize<List<PdaCatalogsModel>>(contentResponse);
                    DatabaseHelper.db().InsertAll(pdaCatalogsModel, true);
                }
            }

            using (var httpRequestMessage = new HttpRequestMessage(HttpMethod.Get,
                       serverIp + "InventoryPrices"))
            {
                using (var httpResponseMessage = await HttpClientHelper.Request().SendAsync(httpRequestMessage))
                {
                    if (!httpResponseMessage.IsSuccessStatusCode)
                        throw new InvalidDataException("InventoryPrices");

                    var contentResponse = await httpResponseMessage.Content.ReadAsStringAsync();
                    var pdaCatalogsModel =
                        System.Text.Json.JsonSerializer.Deserialize<List<PdaPricesModel>>(contentResponse);
                    DatabaseHelper.db().InsertAll(pdaCatalogsModel, true);
                }
            }

            using (var httpRequestMessage = new HttpRequestMessage(HttpMethod.Get,
                       serverIp + "TableDesigner"))
            {
                using (var httpResponseMessage = await HttpClientHelper.Request().SendAsync(httpRequestMessage))
                {
                    if (!httpResponseMessage.IsSuccessStatusCode)
                        throw new InvalidDataException("TableDesigner");

                    var contentResponse = await httpResponseMessage.Content.ReadAsStringAsync();
                    var pdaTableDesignerModel =
                        System.Text.Json.JsonSerializer.Deserialize<List<PdaTableDesignerModel>>(contentResponse);

                    DatabaseHelper.db().InsertAll(pdaTableDesignerModel, true);

                    // Collects table letters for SaveLoginParameters the same way Login1 does.
                    foreach (var pdaTableDesignerItem in pdaTableDesignerModel)
                    {
                        string result =
                            System.Text.RegularExpressions.Regex.Replace(pdaTableDesignerItem.TableName, @"[\d-]",
                                string.Empty);
                        if (result.Length > 0)
                            tableNames.Add(Convert.ToString(result[0]));
                    }
                }
            }

            using (var httpRequestMessage = new HttpRequestMessage(HttpMethod.Get,
                       serverIp + "RoomTables?activeRooms=" + pdaUserRightsModel[0].ActiveRooms))
            {
                using (var httpResponseMessage = await HttpClientHelper.Request().SendAsync(httpRequestMessage))
                {
                    if (!httpResponseMessage.IsSuccessStatusCode)
                        throw new InvalidDataException("RoomTables");

                    var contentResponse = await httpResponseMessage.Content.ReadAsStringAsync();
                    var pdaRoomTables =
                        System.Text.Json.JsonSerializer.Deserialize<PdaRoomTablesModel>(contentResponse);

                    // Only the string form is kept; the room list is not written to the database.
                    roomTables = pdaRoomTables.RoomTablesAsString;
                }
            }

            using (var httpRequestMessage = new HttpRequestMessage(HttpMethod.Get,
                       serverIp + "TableImages"))
            {
                using (var httpResponseMessage = await HttpClientHelper.Request().SendAsync(httpRequestMessage))
                {
                    if (!httpResponseMessage.IsSuccessStatusCode)
                        throw new InvalidDataException("TableImages");

                    var contentResponse = await httpResponseMessage.Content.ReadAsStringAsync();
                    var pdaTableImagesModel =
                        System.Text.Json.JsonSerializer.Deserialize<List<PdaTableImagesModel>>(contentResponse);
                    DatabaseHelper.db().InsertAll(pdaTableImagesModel, true);
                }
            }

            // The second link table is fetched only when the rights enable ExtrasNewMode;
            // otherwise nothing is added to that table.
            if (pdaUserRightsModel[0].ExtrasNewMode)
                using (var httpRequestMessage = new HttpRequestMessage(HttpMethod.Get,
                           serverIp + "InventoryLinkExtras2"))
                {
                    using (var httpResponseMessage = await HttpClientHelper.Request().SendAsync(httpRequestMessage))
                    {
                        if (!httpResponseMessage.IsSuccessStatusCode)
                            throw new InvalidDataException("InventoryLinkExtras2");

                        var contentResponse = await httpResponseMessage.Content.ReadAsStringAsync();
                        var pdaLinkExtrasModel =
                            System.Text.Json.JsonSerializer.Deserialize<List<PdaLinkExtras2Model>>(contentResponse);
                        DatabaseHelper.db().InsertAll(pdaLinkExtrasModel, true);
                    }
                }

            // Saves the credentials and rights from the first two calls, together with the letters
            // and rooms gathered above.
            SaveLoginParameters(tableNames, roomTables, login, userCredentials.UserID, userCredentials.Username,
                password, passwordChecked, pdaUserRightsModel[0]);

            return 0;
        }
        catch (Exception ex)
        {
            // Handles errors the same way as Login1: a toast, a log entry, then result 2.
            ToastHelper.Show(login, login.GetString(Resource.String.function_error), "");
            Classes.CatchException.LogFile(login.Class.SimpleName, ex);
        }
        finally
        {
            LoadingDialogHelper.Hide();
        }

        return 2;
    }

    /// <summary>
    /// Fetches the user list without showing the loading dialog. A non-success status or any
    /// exception gives an empty list, and exceptions are logged but raise no toast.
    /// </summary>
    public static async Task<List<UserNamesClass>> GetUsers(string ipAddress, LoginActivity login)
    {
        try
        {
            var serverIp = "http://" + ipAddress + "/api/Login/";

            using (var httpRequestMessage = new HttpRequestMessage(HttpMethod.Get,
                       serverIp + "Users"))
            {
                using (var httpResponseMessage = await HttpClientHelper.Request().SendAsync(httpRequestMessage))
                {
                    if (!httpResponseMessage.IsSuccessStatusCode)
                        return new List<UserNamesClass>();

                    var contentResponse = await httpResponseMessage.Content.ReadAsStringAsync();
                    // A body of JSON null deserialises to null, and that null is returned as it
                    // is.
                    var userList = System.Text.Json.JsonSerializer.Deserialize<List<UserNamesClass>>(contentResponse);
                    return userList;
                }
            }
        }
        catch (Exception ex)
        {
            Classes.CatchException.LogFile(login.Class.SimpleName, ex);
        }

        return new List<UserNamesClass>();
    }
}
