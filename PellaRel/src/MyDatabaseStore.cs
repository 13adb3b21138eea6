/*
 * Stores each model type in its own SQLite table, replacing the base store's in-memory list with
 * database calls; Init creates the table before reads.
 */
using System;
using System.Threading.Tasks;
using System.Collections.Generic;
using System.Net.Http;
using Newtonsoft.Json;
using Xamarin.Forms;
using Plugin.Settings.Abstractions;
using SQLite;

namespace PellaRel
{
	public abstract class MyDatabaseStore<T> : MyStore<T> where T : MyModel, new()
	{
		public async override Task<T> GetItemAsync(string id)
		{
			await Init().ConfigureAwait(false);
			return Database.Connection.Get<T>(id);
		}

		/// <summary>
		/// Returns the table query itself, and forceRefresh has no effect here.
		/// </summary>
		public async override Task<IEnumerable<T>> GetItemsAsync(bool forceRefresh = false)
		{
			await Init().ConfigureAwait(false);
			return Database.Connection.Table<T>();
		}

		public async override Task Init()
		{
			await base.Init();
			Database.Connection.CreateTable<T>(CreateFlags.ImplicitPK);
		}

		/// <summary>
		/// After the drop, the next method that calls Init recreates the table.
		/// </summary>
		public async override Task ResetAsync()
		{
			Database.Connection.DropTable<T>();
		}

		/// <summary>
		/// Insert, remove and update report true when at least one row was affected; they do not
		/// call Init, so the table must already exist.
		/// </summary>
		public override Task<bool> InsertAsync(T item)
		{
			return Task.FromResult(Database.Connection.InsertOrReplace(item) > 0);
		}

		public override Task<bool> RemoveAsync(T item)
		{
			return Task.FromResult(Database.Connection.Delete(item) > 0);
		}

		public override Task<bool> SyncAsync()
		{
			return Task.FromResult(true);
		}

		public override Task<bool> UpdateAsync(T item)
		{
			return Task.FromResult(Database.Connection.Update(item) > 0);
		}
	}
}
