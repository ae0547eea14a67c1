/*
 * Gives the app one synchronous and one asynchronous sqlite-net connection, each created on its
 * first request and then kept in a static field for every later call.
 */
using SQLite;

namespace PelvaNo.Helpers
{
    public class DatabaseHelper
    {
        private static SQLiteConnection _sqlConnection;
        private static SQLiteAsyncConnection _sqlAsyncConnection;

        public static SQLiteConnection db()
        {
            if (_sqlConnection is null)
            {
                // Both connections open the same file, dbSoft/dbSoft.db3 under MyDocuments.
                // CreateDirectory does nothing when the folder already exists, and the true
                // argument makes sqlite-net store DateTime values as ticks.
                string dataPath = System.IO.Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments), "dbSoft");
                string path = System.IO.Path.Combine(dataPath, "dbSoft.db3");

                System.IO.Directory.CreateDirectory(dataPath);

                _sqlConnection = new SQLiteConnection(path, true);
            }

            return _sqlConnection;
        }

        public static SQLiteAsyncConnection dbAsync()
        {
            if (_sqlAsyncConnection is null)
            {
                string dataPath = System.IO.Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments), "dbSoft");
                string path = System.IO.Path.Combine(dataPath, "dbSoft.db3");

                System.IO.Directory.CreateDirectory(dataPath);

                _sqlAsyncConnection = new SQLiteAsyncConnection(path, true);
            }

            return _sqlAsyncConnection;
        }
    }
}
