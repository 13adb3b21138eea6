/*
 * Stand-in for Xam.Plugins.Settings (Plugin.Settings): a key-value store kept in a file in the
 * app's personal folder, like Android's SharedPreferences.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text.Json;
using Plugin.Settings.Abstractions;

namespace Plugin.Settings.Abstractions
{
	public interface ISettings
	{
		string GetValueOrDefault(string key, string defaultValue);
		bool GetValueOrDefault(string key, bool defaultValue);
		int GetValueOrDefault(string key, int defaultValue);
		double GetValueOrDefault(string key, double defaultValue);
		DateTime GetValueOrDefault(string key, DateTime defaultValue);

		bool AddOrUpdateValue(string key, string value);
		bool AddOrUpdateValue(string key, bool value);
		bool AddOrUpdateValue(string key, int value);
		bool AddOrUpdateValue(string key, double value);
		bool AddOrUpdateValue(string key, DateTime value);
	}
}

namespace Plugin.Settings
{
	public static class CrossSettings
	{
		static ISettings current;
		public static ISettings Current => current ?? (current = new FileSettings());
	}

	class FileSettings : ISettings
	{
		readonly object gate = new object();
		Dictionary<string, string> values;
		string loadedFrom;

		static string FilePath => Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal, Environment.SpecialFolderOption.Create), "pellarel.settings.json");

		Dictionary<string, string> Values
		{
			get
			{
				// The personal folder can change between app starts in one process (tests), so the
				// file is read again when it does.
				if (values == null || loadedFrom != FilePath)
				{
					loadedFrom = FilePath;
					values = File.Exists(loadedFrom)
						? JsonSerializer.Deserialize<Dictionary<string, string>>(File.ReadAllText(loadedFrom))
						: new Dictionary<string, string>();
				}
				return values;
			}
		}

		string Get(string key)
		{
			lock (gate)
				return Values.TryGetValue(key, out var value) ? value : null;
		}

		bool Set(string key, string value)
		{
			lock (gate)
			{
				var all = Values;
				if (all.TryGetValue(key, out var old) ? old == value : value == null)
					return false;
				if (value == null)
					all.Remove(key);
				else
					all[key] = value;
				Directory.CreateDirectory(Path.GetDirectoryName(loadedFrom));
				File.WriteAllText(loadedFrom, JsonSerializer.Serialize(all));
				return true;
			}
		}

		static readonly CultureInfo Invariant = CultureInfo.InvariantCulture;

		public string GetValueOrDefault(string key, string defaultValue) => Get(key) ?? defaultValue;
		public bool GetValueOrDefault(string key, bool defaultValue) => Get(key) is string s ? bool.Parse(s) : defaultValue;
		public int GetValueOrDefault(string key, int defaultValue) => Get(key) is string s ? int.Parse(s, Invariant) : defaultValue;
		public double GetValueOrDefault(string key, double defaultValue) => Get(key) is string s ? double.Parse(s, Invariant) : defaultValue;
		public DateTime GetValueOrDefault(string key, DateTime defaultValue) =>
			Get(key) is string s ? DateTime.Parse(s, Invariant, DateTimeStyles.RoundtripKind) : defaultValue;

		public bool AddOrUpdateValue(string key, string value) => Set(key, value);
		public bool AddOrUpdateValue(string key, bool value) => Set(key, value.ToString());
		public bool AddOrUpdateValue(string key, int value) => Set(key, value.ToString(Invariant));
		public bool AddOrUpdateValue(string key, double value) => Set(key, value.ToString("R", Invariant));
		public bool AddOrUpdateValue(string key, DateTime value) => Set(key, value.ToString("o", Invariant));
	}
}
