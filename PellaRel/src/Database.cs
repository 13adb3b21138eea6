using System;
using Xamarin.Forms;
using SQLite;

namespace PellaRel
{
	public class Database
	{
		static SQLiteConnection connection;

		/// <summary>
		/// Gets the SQLite connection.
		/// </summary>
		public static SQLiteConnection Connection
		{
			get
			{
				if (connection == null)
				{
					throw new NotSupportedException("The connection is not correctly initialized.");
				}
				return connection;
			}
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="PellaRel.Database"/> class.
		/// </summary>
		/// <param name = "databaseFile">Database file.</param>
		public Database(string databaseFile)
		{
			if (databaseFile == null)
			{
				throw new ArgumentNullException(nameof(databaseFile));
			}

			// Connect to database.
			connection = DependencyService.Get<IDatabase>().GetConnection(databaseFile);
		}

		/// <summary>
		/// Initializes the Database.
		/// </summary>
		/// <param name="databaseFile">Database file.</param>
		public static Database Init(string databaseFile = "database.db")
		{
			return new Database(databaseFile);
		}
	}
}
