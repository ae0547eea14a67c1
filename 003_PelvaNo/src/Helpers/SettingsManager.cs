/*
 * Stores app settings in one private Android SharedPreferences file named "Preferences", keyed by
 * the string constants declared here. Get and Set are generic over the value type but handle only
 * string, int and bool, and throw NotSupportedException for anything else. Both go through a
 * lazily created preferences object, which is fetched again if its native handle has become zero.
 */
using Android.App;
using Android.Content;

namespace PelvaNo.Helpers
{
    public class SettingsManager
    {
        /// <summary>
        /// nameof makes each key equal to the constant's name, so renaming a constant changes the
        /// stored key, and values saved under the old name are no longer read.
        /// </summary>
        public const string IpAddress = nameof(IpAddress);
        public const string TableNumber = nameof(TableNumber);
        public const string DefaultRoomID = nameof(DefaultRoomID);
        public const string EnablePms = nameof(EnablePms);
        public const string KeepRoomID = nameof(KeepRoomID);
        public const string Activated = nameof(Activated);
        public const string Language = nameof(Language);
        public const string CatalogID= nameof(CatalogID);
        public const string PhoneID = nameof(PhoneID);
        public const string DarkMode = nameof(DarkMode);
        public const string CategoryCellsPerLine = nameof(CategoryCellsPerLine);
        public const string CategoryCellHeight = nameof(CategoryCellHeight);
        public const string ExtrasShowPrice = nameof(ExtrasShowPrice);
        public const string ExtrasCellHeight = nameof(ExtrasCellHeight);
        public const string ExtrasCellsPerLine = nameof(ExtrasCellsPerLine);
        public const string EnablePayment = nameof(EnablePayment);
        public const string EnableCancel = nameof(EnableCancel);
        public const string EnableTreat = nameof(EnableTreat);
        public const string EnableDiscount = nameof(EnableDiscount);
        public const string EnableTransfer = nameof(EnableTransfer);
        public const string InventoryShowPrice = nameof(InventoryShowPrice);
        public const string InventoryCellHeight = nameof(InventoryCellHeight);
        public const string InventoryCellsPerLine = nameof(InventoryCellsPerLine);
        public const string InventoryCategoryCells = nameof(InventoryCategoryCells);
        public const string InventoryCategoryWidth = nameof(InventoryCategoryWidth);
        public const string CategoryForm = nameof(CategoryForm);
        public const string EftPosID = nameof(EftPosID);
        public const string NfcPayment = nameof(NfcPayment);
        public const string BasketOldStyle = nameof(BasketOldStyle);
        public const string MainIpAddress = nameof(MainIpAddress);
        public const string EcrTableName= nameof(EcrTableName);
        public const string KitchenQntNotification = nameof(KitchenQntNotification);
        public const string ShowTableCharacters = nameof(ShowTableCharacters);
        public const string EnableTicket = nameof(EnableTicket);
        public const string EnableFamily = nameof(EnableFamily);
        public const string CheckItemsStatus = nameof(CheckItemsStatus);
        public const string CatalogEnable = nameof(CatalogEnable);
        public const string CartVisibility = nameof(CartVisibility);
        public const string PrintOnCancel = nameof(PrintOnCancel);
        public const string RoomTables = nameof(RoomTables);
        public const string LockTables = nameof(LockTables);
        public const string EnableLongClick = nameof(EnableLongClick);
        public const string CatalogName = nameof(CatalogName);
        public const string Family = nameof(Family);
        public const string RoomID = nameof(RoomID);
        public const string UserID = nameof(UserID);
        public const string PdaCheckErrors = nameof(PdaCheckErrors);
        public const string LastTableSituation = nameof(LastTableSituation);
        public const string CheckPendingItems = nameof(CheckPendingItems);
        public const string IsProvider = nameof(IsProvider);
        public const string TrnSeries = nameof(TrnSeries);
        private static ISharedPreferences _prefs;

        private static ISharedPreferences Prefs
        {
            get
            {
                // Fetched again when never created or when its Java peer handle is zero, as it is
                // after the managed wrapper has been disposed.
                if (_prefs == null || _prefs?.Handle == System.IntPtr.Zero)
                    _prefs = Application.Context.GetSharedPreferences("Preferences", FileCreationMode.Private);
                return _prefs;
            }
        }

        /// <summary>
        /// Returns the stored value for key, or defaultValue when the key is absent; T picks the
        /// typed getter. For example, Get&lt;int&gt;(InventoryCellsPerLine, 1) gives 1 until a
        /// value is set, and a string default, including null, passes through as is.
        /// </summary>
        public static T Get<T>(string key, T defaultValue = default)
        {
            object result = defaultValue;

            if (typeof(T) == typeof(string))
            {
                result = Prefs.GetString(key, defaultValue as string);
            }
            else if (typeof(T) == typeof(int))
            {
                // The cast through object lets the generic value reach the typed call; this branch
                // runs only when T is int.
                result = Prefs.GetInt(key, (int)(object)defaultValue);
            }
            else if (typeof(T) == typeof(bool))
            {
                result = Prefs.GetBoolean(key, (bool)(object)defaultValue);
            }
            else
            {
                throw new System.NotSupportedException($"Type {typeof(T)} is not supported");
            }

            return (T)result;
        }

        /// <summary>
        /// Writes one value with the typed put for T.
        /// </summary>
        public static void Set<T>(string key, T value)
        {
            ISharedPreferencesEditor editor = Prefs.Edit();

            if (typeof(T) == typeof(string))
            {
                editor.PutString(key, value as string);
            }
            else if (typeof(T) == typeof(int))
            {
                editor.PutInt(key, (int)(object)value);
            }
            else if (typeof(T) == typeof(bool))
            {
                editor.PutBoolean(key, (bool)(object)value);
            }
            else
            {
                throw new System.NotSupportedException($"Type {typeof(T)} is not supported");
            }

            // Apply updates the in-memory values at once and writes the file in the background, so
            // a following Get sees the new value.
            editor.Apply();
        }
    }
}
