/*
 * Lazily opens one shared SQLite connection to a database file in a subfolder of the user's
 * documents folder, creating that folder first. Every caller gets the same connection until
 * CloseConnection disposes it.
 */
using SQLite;

namespace PelvaNo.Class;

public class DatabaseHelper
{
    private static SQLiteConnection sqlConnection;

    public static SQLiteConnection db()
    {             
        if (sqlConnection == null)
        {
            var folder = Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments);
            var datafolder = Path.Combine(folder, "torveVan");
            var path = Path.Combine(datafolder, "torveVan.db3");
            Directory.CreateDirectory(datafolder);
            sqlConnection = new SQLiteConnection(path, true);
        }
        return sqlConnection;
    }

    public static void CloseConnection()
    {
        if (sqlConnection != null)
        {
            sqlConnection.Close();
            sqlConnection.Dispose();
            // Resetting to null makes the next db() call open a fresh connection instead of
            // returning the disposed one.
            sqlConnection = null;
        }
    }
}
