/*
 * Gives the shared app code its SQLite connection on this platform, and the Dependency attribute
 * registers the class so DependencyService can find it.
 */
using System;
using System.IO;
using PowerFrail.Data;
using SQLite;
using Xamarin.Forms;

[assembly: Dependency(typeof(PowerFrail.Shell.SQLiteDB))]
namespace PowerFrail.Shell
{
    /// <summary>
    /// The app's database on this platform: PowerFrailSQLite.db3 in MyDocuments
    /// </summary>
    public class SQLiteDB : ISQLiteDB
    {
        public SQLiteAsyncConnection GetConnection()
        {
            // The Create option makes the documents folder if it is missing, so the database file
            // has a folder to go in.
            string documents = Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments, Environment.SpecialFolderOption.Create);
            return new SQLiteAsyncConnection(Path.Combine(documents, "PowerFrailSQLite.db3"));
        }
    }
}
