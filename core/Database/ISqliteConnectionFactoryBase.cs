using SQLite;

namespace LannoDor.Database
{
    public interface ISqliteConnectionFactoryBase
    {
        /// <summary>
        /// Opens a new connection to the local store's database file.
        /// </summary>
        SQLiteConnection GetConnection();
    }
}
