/*
 * Supplies SQLite connections through DependencyService, opening the given file name inside the
 * app's Personal folder.
 */
using Android.App;
using SQLite;
using System;
using System.IO;

[assembly: Xamarin.Forms.Dependency(typeof(PellaRel.Droid.MyDatabase))]

namespace PellaRel.Droid
{
    public class MyDatabase:IDatabase
    {
        public SQLiteConnection GetConnection(string databaseFile)
        {
            string dataFolder = Environment.GetFolderPath(Environment.SpecialFolder.Personal);
            string databasePath = Path.Combine(dataFolder, databaseFile);
            // Each call opens a new connection that the caller owns; true stores DateTime values
            // as ticks.
            return new SQLiteConnection(databasePath, true);
        }
    }
}
