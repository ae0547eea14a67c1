namespace PelvaNo.Helpers
{
    /// <summary>
    /// Constains API Uri from Dtm Server
    /// </summary>
    public class UriHelper
    {
        /// <summary>
        /// Γεμίζει με τα παλαιά αποθηκευμένα στοιχεία τον πίνακα (TabViewTableID)
        /// <para>
        /// Ενημερώνει στο DTM ότι εξυπηρετήθηκαν είδη και πρέπει να εκτυπωθούν σε τυχών εκτυπωτή κουζίνας
        /// </para>
        /// </summary>
        public const string Table_Reprint = "Table/Reprint";
        //------------------------------------------------------------------
        /// <summary>
        /// Permission to print fiscal
        /// </summary>
        public const string Table_Fiscal = "Table/Fiscal";
        //------------------------------------------------------------------
        /// <summary>
        /// Kitchen Μεταφορά ποσότητας από ένα τραπέζι σε ένα άλλο
        /// Σύμφωνα με τις ρυθμίσεις, αποφασίζει αν τελικά θα συνενώσει τους δύο πίνακες ή όχι
        ///<para>
        /// Στήνει τέτοιες καταστάσεις στο DTM ώστε να τυπωθεί το παρακάτω μήνυμα στην κουζίνα (μόνο αν χρειάζεται για την ποστότητα):
        /// *[Μεταφορά]: Από τραπέζι: (TabNumberOld) σε τραπέζι: (TabNumberNew)
        ///</para>
        /// </summary>
        public const string Table_KitchenQuantity = "Table/KitchenQuantity";
        //------------------------------------------------------------------
        /// <summary>
        /// For printing fiscal again
        /// Reprint, that will print the last trns in the case of the order being only one category
        /// </summary>
        public const string Table_RePrintFiscal = "Table/Fiscal/RePrint";
        //------------------------------------------------------------------
        /// <summary>
        /// Main Events of the webControl
        /// </summary>
        public const string Table_MainEvents = "Table/MainEvents";
        //------------------------------------------------------------------
        /// <summary>
        /// Total at the Table
        /// </summary>
        public const string Table_Total = "Table/Total";
        //------------------------------------------------------------------
        /// <summary>
        /// Close the Table
        /// </summary>
        public const string Table_Close = "Table/Close";
        //------------------------------------------------------------------
        /// <summary>
        /// Get information about elements
        /// </summary>
        public const string Table_Items_Status = "ItemsStatus";
        //------------------------------------------------------------------
        /// <summary>
        /// Get Tables information
        /// </summary>
        public const string Tables = "Tables";
        //------------------------------------------------------------------
        /// <summary>
        /// Users for Login
        /// </summary>
        public const string Login_Users = "Login/Users";
        //------------------------------------------------------------------
        /// <summary>
        /// Rooms from the PMS
        /// </summary>
        public const string Pms_Rooms= "Pms/Rooms";
        //------------------------------------------------------------------
        /// <summary>
        /// Check if the PDA is licensed for ordering
        /// </summary>
        public const string PdaLogin = "PdaLogin";
        //------------------------------------------------------------------
        /// <summary>
        /// Insert a transaction
        /// </summary>
        public const string Ecr_Transactions = "Ecr/Transactions";
        //------------------------------------------------------------------
        /// <summary>
        /// Get Payment Methods
        /// </summary>
        public const string Ecr_PaymentMethod = "Ecr/PaymentMethod";
        //------------------------------------------------------------------
        /// <summary>
        /// Update the TablePayment table
        /// </summary>
        public const string Ecr_TablePayment = "Ecr/TablePayment";
        //------------------------------------------------------------------
        /// <summary>
        /// Insert an HTML Message
        /// </summary>
        public const string Ecr_Error = "Ecr/Error";
        //------------------------------------------------------------------
        /// <summary>
        /// Closed Tables
        /// </summary>
        public const string Tables_Closed = "Tables/Closed";
    }
}
