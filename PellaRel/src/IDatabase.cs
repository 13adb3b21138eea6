/*
 * Abstracts obtaining a SQLite connection for a given file name.
 */
using SQLite;

namespace PellaRel
{
	public interface IDatabase
	{
		SQLiteConnection GetConnection(string filename);
	}
}
