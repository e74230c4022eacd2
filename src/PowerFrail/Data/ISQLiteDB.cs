/*
 * Platform hook that gives the shared code a connection to its SQLite database.
 */
namespace PowerFrail.Data
{
    public interface ISQLiteDB
    {
        SQLite.SQLiteAsyncConnection GetConnection();
    }
}
