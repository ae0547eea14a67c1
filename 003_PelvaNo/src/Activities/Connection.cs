/*
 * Base activity that reads a fixed set of keys from the app-private "Preferences"
 * shared-preferences file into public fields during OnCreate. The keys cover connection, user,
 * table, payment and grid-layout settings. The fields keep their type defaults until base.OnCreate
 * has run, and they are read only once. A preference written later reaches them only when the
 * activity is created again. For a missing key, strings become null, most ints 0 and most booleans
 * false; the few other defaults are noted where they are read.
 */
using Android.Content;
using Android.OS;


namespace PelvaNo.Activities_Optimized
{
    public class Connection : AndroidX.AppCompat.App.AppCompatActivity
    {
        public string MyIp;
        public int MyUserID;
        public string MyUserName;
        public string MyTableName;
        public string PhoneID;
        public bool CheckPendingItems;
        public bool PrintOnCancel;
        public bool SaveOrder;
        public string RoomTables;
        public string CatalogName;
        public int CatalogID;
        public bool CatalogEnable;
        /// <summary>
        /// Read from the key "AA" with a default of 0.
        /// </summary>
        public int AA;
        public bool BasketOldStyle;
        public bool Change;

        public bool CheckItemsStatus;

        public bool SwipeEnable;
        public int FiscalMethod;
        public bool NfcPayment;
        public bool QuickItemCheck;
        public bool TrainingMode;
        public bool ExtrasNewMode;
        public bool TablesNewMode;
        public bool ApiNewMode;
        public int EftPosID;

        public string TableCharacters;
        public bool TablesAlwaysVisibile;
        public bool LockTables;
        public bool EnablePayment;
        public bool ShowTableCharacters;
        public int DefaultRoomID;
        public bool KeepRoomID;
        
        public bool EnableCancel;
        public bool EnableTreat;
        public bool EnableDiscount;
        /// <summary>
        /// The only flag here whose default, when the key is absent, is true instead of false.
        /// </summary>
        public bool EnableTransfer;
        public bool KitchenQntNotification;
        
        public int CategoryID;
        public bool CategoryForm;
        /// <summary>
        /// The category, inventory and extras cell sizes and per-line counts all fall back to 0
        /// when their keys are absent.
        /// </summary>
        public int CategoryCellHeight;
        public int CategoryCellsPerLine;

        public bool InventoryShowPrice;
        public int InventoryCellHeight;
        public int InventoryCellsPerLine;
        public int InventoryCategoryCells;
        public int InventoryCategoryWidth;
        
        public bool ExtrasShowPrice;
        public int ExtrasCellHeight;
        public int ExtrasCellsPerLine;
        protected override void OnCreate(Bundle savedInstanceState)
        { 
            base.OnCreate(savedInstanceState);
            // Reads through Application.Context, so the same file is used no matter which activity
            // derives from this one. The using block disposes the preferences wrapper once all
            // values are copied. Key strings are case-sensitive and must match those used where
            // the settings are saved.
            using (var prefs = Application.Context.GetSharedPreferences("Preferences", FileCreationMode.Private))
            {
                MyIp = prefs.GetString("IpAddress", null);
                MyUserID = prefs.GetInt("UserID", 0);
                // Several field names differ from their keys: MyUserName comes from "Username" and
                // MyTableName from "TableNumber".
                MyUserName = prefs.GetString("Username", null);
                MyTableName = prefs.GetString("TableNumber", null);
                PhoneID = prefs.GetString("PhoneID", null);
                CheckPendingItems = prefs.GetBoolean("CheckPendingItems", false);
                PrintOnCancel = prefs.GetBoolean("PrintOnCancel", false);
                SaveOrder = prefs.GetBoolean("SaveOrder", false);
                RoomTables = prefs.GetString("RoomTables", null);
                CatalogName = prefs.GetString("CatalogName", null);
                CatalogID = prefs.GetInt("CatalogID", 0);
                CatalogEnable = prefs.GetBoolean("CatalogEnable", false);
                BasketOldStyle = prefs.GetBoolean("BasketOldStyle", false);
                Change = prefs.GetBoolean("Change", false);
                CheckItemsStatus = prefs.GetBoolean("CheckItemsStatus", false);
                SwipeEnable = prefs.GetBoolean("SwipeEnable", false);
                // The default here is 2, not 0, so a device with no stored value gets method 2.
                FiscalMethod = prefs.GetInt("FiscalMethod", 2);
                NfcPayment = prefs.GetBoolean("NfcPayment", false);
                QuickItemCheck = prefs.GetBoolean("QuickItemCheck", false);
                TrainingMode = prefs.GetBoolean("TrainingMode", false);
                ExtrasNewMode = prefs.GetBoolean("ExtrasNewMode", false);
                TablesNewMode = prefs.GetBoolean("TablesNewMode", false);
                ApiNewMode = prefs.GetBoolean("ApiNewMode", false);
                // The default is 1, so an unset EFT POS id reads as 1 rather than 0.
                EftPosID = prefs.GetInt("EftPosID", 1);
                TablesAlwaysVisibile = prefs.GetBoolean("TablesAlwaysVisibile", false);
                LockTables = prefs.GetBoolean("LockTables", false);
                EnablePayment = prefs.GetBoolean("EnablePayment", false);
                ShowTableCharacters = prefs.GetBoolean("ShowTableCharacters", false);
                DefaultRoomID = prefs.GetInt("DefaultRoomID", 0);
                KeepRoomID = prefs.GetBoolean("KeepRoomID", false);
                EnableCancel = prefs.GetBoolean("EnableCancel", false);
                EnableTreat = prefs.GetBoolean("EnableTreat", false);
                EnableDiscount = prefs.GetBoolean("EnableDiscount", false);
                // Defaults to true, matching the field's role as the one flag on by default.
                EnableTransfer = prefs.GetBoolean("EnableTransfer", true);
                KitchenQntNotification = prefs.GetBoolean("KitchenQntNotification", false);
                TableCharacters = prefs.GetString("TableCharacters", null);

                CategoryForm = prefs.GetBoolean("CategoryForm", false);
                CategoryCellHeight = prefs.GetInt("CategoryCellHeight", 0);
                CategoryCellsPerLine = prefs.GetInt("CategoryCellsPerLine", 0);
                AA = prefs.GetInt("AA", 0);
                
                InventoryShowPrice = prefs.GetBoolean("InventoryShowPrice", false);
                InventoryCellHeight = prefs.GetInt("InventoryCellHeight", 0);
                InventoryCellsPerLine = prefs.GetInt("InventoryCellsPerLine", 0);
                InventoryCategoryCells = prefs.GetInt("InventoryCategoryCells", 0);
                InventoryCategoryWidth = prefs.GetInt("InventoryCategoryWidth", 0);
                
                ExtrasShowPrice = prefs.GetBoolean("ExtrasShowPrice", false);
                ExtrasCellHeight = prefs.GetInt("ExtrasCellHeight", 0);
                ExtrasCellsPerLine = prefs.GetInt("ExtrasCellsPerLine", 0);
            }
        }
    }
}
