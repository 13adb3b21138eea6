/*
 * Adds two-way sync to the database store. SyncAsync pushes local changes and then pulls remote
 * ones, while local insert, update and remove only mark rows dirty with timestamps. SyncedRequest
 * keeps one LastSync row per request URI, so each request can send the time of its previous
 * request as synced_at.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.Threading.Tasks;
using SQLite;

namespace PellaRel
{
	/// <summary>
	/// Keyed by the URI built from the caller's parameters, before the two sync timestamps are
	/// added.
	/// </summary>
	class LastSync
	{
		[PrimaryKey]
		public string Uri { get; set; }
		public DateTime RequestedAt { get; set; }
	}

	public abstract class MySyncStore<T> : MyDatabaseStore<T> where T : MySyncModel, new()
	{
		/// <summary>
		/// Once more than this many LastSync rows exist, all of them are deleted, so the next
		/// request for each URI starts again from the epoch default.
		/// </summary>
		int gcThreshold = 500;

		public string SyncedRequest(string uri, DateTime requestedAt, Dictionary<string, string> parameters = null)
		{
			if (parameters == null)
			{
				parameters = new Dictionary<string, string>();
			}

			var requestUri = uri.ToUri(parameters);

			// With no stored row, synced_at defaults to the Unix epoch in UTC, which asks for
			// everything.
			var lastSync = new LastSync
			{
				Uri = requestUri,
				RequestedAt = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc)
			};

			var result = Database.Connection.Table<LastSync>().Where(arg => arg.Uri == requestUri);
			if (result.Count() > 0)
			{
				lastSync = result.First();
			}

			var syncedAt = lastSync.RequestedAt;
			// Dictionary.Add throws if the caller already supplied requested_at or synced_at; the
			// caller's dictionary itself is modified.
			parameters.Add("requested_at", requestedAt.ToString("yyyy-MM-dd HH:mm:ss"));
			parameters.Add("synced_at", syncedAt.ToString("yyyy-MM-dd HH:mm:ss"));

			// The new timestamp is saved here, before the caller sends the request.
			lastSync.RequestedAt = requestedAt;
			Database.Connection.InsertOrReplace(lastSync);

			return uri.ToUri(parameters);
		}

		public async override Task Init()
		{
			await base.Init();
			Database.Connection.CreateTable<LastSync>(CreateFlags.ImplicitPK);
		}

		public virtual Task PullLatestAsync()
		{
			return Task.FromResult(true);
		}

		public virtual Task PushLatestAsync()
		{
			return Task.FromResult(true);
		}

		public async override Task<bool> SyncAsync()
		{
			// Local changes go up first, so that the pull does not overwrite them.
			await PushLatestAsync();
			await PullLatestAsync();

			if (Database.Connection.Table<LastSync>().Count() > gcThreshold)
			{
				Database.Connection.DeleteAll<LastSync>();
			}

			return await base.SyncAsync();
		}

		public override Task<bool> InsertAsync(T item)
		{
			// insert as dirty object
			item.CreatedAt = DateTime.UtcNow;
			item.UpdatedAt = DateTime.UtcNow;
			item.IsDirty = true;
			item.IsDeleted = false;

			// avoid double entries for same id
			if (items.Exists(obj => obj.Id == item.Id))
			{
				return base.UpdateAsync(item);
			}

			return base.InsertAsync(item);
		}

		public override Task<bool> UpdateAsync(T item)
		{
			// update as dirty object
			item.UpdatedAt = DateTime.UtcNow;
			item.IsDirty = true;
			return base.UpdateAsync(item);
		}

		public override Task<bool> RemoveAsync(T item)
		{
			// mark as deleted, object will be deleted after remote success
			item.IsDeleted = true;
			item.IsDirty = true;
			item.UpdatedAt = DateTime.UtcNow;
			return base.UpdateAsync(item);
		}
	}
}
