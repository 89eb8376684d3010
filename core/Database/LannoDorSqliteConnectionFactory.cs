/*
 * Opens a new SQLite connection to the store's file on each call.
 */
using SQLite;

namespace LannoDor.Database
{
    /// <summary>
    /// The local store is the file lannodor.dat in the data folder.
    /// </summary>
    public class LannoDorSqliteConnectionFactory : ISqliteConnectionFactoryBase
    {
        public const string DatabaseFileName = "lannodor.dat";

        private readonly string _dataPath;

        public LannoDorSqliteConnectionFactory(string dataPath)
        {
            _dataPath = dataPath;
        }

        public SQLiteConnection GetConnection()
        {
            // Creates the data folder first, because SQLite can create a missing file but not a
            // missing folder; this does nothing if the folder exists.
            Directory.CreateDirectory(_dataPath);
            // Create makes the file on first open, and FullMutex serialises use of the connection
            // across threads.
            return new SQLiteConnection(Path.Combine(_dataPath, DatabaseFileName),
                SQLiteOpenFlags.ReadWrite | SQLiteOpenFlags.Create | SQLiteOpenFlags.FullMutex);
        }
    }
}
