/*
 * Keeps the app's settings in the device's key-value store from Plugin.Settings and exposes each
 * one as a property on a single shared instance. Most properties read their stored value with a
 * fallback default, write it back, and raise PropertyChanged when the store reports the write.
 * IsConnected lives only in memory. The notification counter and the walkthrough and profile
 * markers are static and raise no events. The user profile is kept as eight separate keys and
 * cached in a field after its first read.
 */
using System;
using System.Collections.Generic;
using FormsToolkit;
using Plugin.Settings;
using Plugin.Settings.Abstractions;
using Newtonsoft.Json;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using Plugin.Connectivity;
using Plugin.Media.Abstractions;

namespace PellaRel
{
	/// <summary>
	/// Application settings, stored on the device with getters and setters
	/// that raise change notifications.
	/// </summary>
	public class MySettings : INotifyPropertyChanged
	{

		/// <summary>
		/// Fetched again on each access, and every persisted property reads and writes through it.
		/// </summary>
		static ISettings AppSettings
		{
			get
			{
				return CrossSettings.Current;
			}
		}

		static MySettings settings;
		/// <summary>
		/// The first read creates the instance and later reads return the same one, so all
		/// listeners subscribe to one object.
		/// </summary>
		public static MySettings Current
		{
			get
			{
				return settings ?? (settings = new MySettings ());
			}
		}


		public string CurrentFilter {
			get { return AppSettings.GetValueOrDefault(CurrentFilterKey, CurrentFilterDefault); }
			// PropertyChanged is raised only when AddOrUpdateValue returns true, and the other
			// persisted instance setters follow the same pattern.
			set { if (AppSettings.AddOrUpdateValue (CurrentFilterKey, value))
					OnPropertyChanged ();
			}
		}
		/// <summary>
		/// The key strings name the stored entries, so renaming one makes values saved under the
		/// old key unreachable.
		/// </summary>
		const string CurrentFilterKey = "current_filter";
		/// <summary>
		/// A null default means the getter returns null until a filter has been stored.
		/// </summary>
		static readonly string CurrentFilterDefault = null;

		public string AppStartFilter
		{
			get { return AppSettings.GetValueOrDefault (AppStartFilterKey, AppStartFilterDefault); }
			set { if (AppSettings.AddOrUpdateValue (AppStartFilterKey, value))
					OnPropertyChanged (); }
		}
		const string AppStartFilterKey = "app_start_filter";
		static readonly string AppStartFilterDefault = null;


		/// <summary>
		/// Held only in memory and never written to storage, so it starts as false each time the
		/// instance is created.
		/// </summary>
		bool isConnected;
		public bool IsConnected
		{
			get { return isConnected; }
			set {
				// There is no store call to report a change, so this comparison keeps repeated
				// identical assignments from raising events.
				if (isConnected == value) return;
				isConnected = value; OnPropertyChanged (); 
			}
		}

		public bool ServeAds
		{
			get { return AppSettings.GetValueOrDefault (ServeAdsKey, ServeAdsDefault); }
			set {
				if (AppSettings.AddOrUpdateValue (ServeAdsKey, value))
					OnPropertyChanged (); 
			}
		}
		const string ServeAdsKey = "serve_ads";
		/// <summary>
		/// Ads are on until the user turns them off, and push notifications are off until enabled.
		/// </summary>
		static readonly bool ServeAdsDefault = true;

		public bool PushEnabled
		{
			get { return AppSettings.GetValueOrDefault (PushEnabledKey, PushEnabledDefault); }
			set {
				if (AppSettings.AddOrUpdateValue (PushEnabledKey, value))
					OnPropertyChanged (); }
		}
		const string PushEnabledKey = "push_enabled";
		static readonly bool PushEnabledDefault = false;


		/// <summary>
		/// Stays false until some caller sets it, which lets the app tell a user who was never
		/// asked apart from one who declined.
		/// </summary>
		public bool PushAttempted
		{
			get { return AppSettings.GetValueOrDefault (PushAttemptedKey, PushAttemptedDefault); }
			set {
				if (AppSettings.AddOrUpdateValue (PushAttemptedKey, value))
					OnPropertyChanged (); }
		}
		const string PushAttemptedKey = "push_attempted";
		static readonly bool PushAttemptedDefault = false;

		public string DeviceToken
		{
			get { return AppSettings.GetValueOrDefault (DeviceTokenKey, DeviceTokenDefault); }
			set { if (AppSettings.AddOrUpdateValue (DeviceTokenKey, value))
					OnPropertyChanged (); } 
		}
		const string DeviceTokenKey = "device_token";
		static readonly string DeviceTokenDefault = null;

		public string PushSettings
		{
			get { return AppSettings.GetValueOrDefault (PushSettingsKey, PushSettingsDefault); }
			set {
				if (AppSettings.AddOrUpdateValue (PushSettingsKey, value))
					OnPropertyChanged (); }
		}
		const string PushSettingsKey = "push_settings";
		static readonly string PushSettingsDefault = null;

		public bool LocationAttempted
		{
			get { return AppSettings.GetValueOrDefault (LocationAttemptedKey, LocationAttemptedDefault); }
			set {
				if (AppSettings.AddOrUpdateValue (LocationAttemptedKey, value))
					OnPropertyChanged (); }
		}
		const string LocationAttemptedKey = "location_attempted";
		static readonly bool LocationAttemptedDefault = false;



		/// <summary>
		/// Are we logged in
		/// </summary>
		public bool IsLoggedIn
		{
			get { return AppSettings.GetValueOrDefault (IsLoggedInKey, IsLoggedInDefault); }
			set { if (AppSettings.AddOrUpdateValue (IsLoggedInKey, value))
					OnPropertyChanged (); }
		}
		const string IsLoggedInKey = "is_logged_in";
		static readonly bool IsLoggedInDefault = false;

		/// <summary>
		/// Authentication token of the logged in user
		/// </summary>
		public string AuthenticationToken
		{
			get { return AppSettings.GetValueOrDefault (AuthenticationTokenKey, AuthenticationTokenDefault); }
			set { if (AppSettings.AddOrUpdateValue (AuthenticationTokenKey, value))
					OnPropertyChanged (); }
		}
		/// <summary>
		/// The stored key differs from the property name, so keep the key as it is if the property
		/// is renamed.
		/// </summary>
		const string AuthenticationTokenKey = "jwt_token";
		static readonly string AuthenticationTokenDefault = null;

		/// <summary>
		/// Last known location (latitude)
		/// </summary>
		public double LastKnownLocationLatitude
		{
			get { return AppSettings.GetValueOrDefault (LastKnownLocationLatitudeKey, LastKnownLocationLatitudeDefault); }
			set { if (AppSettings.AddOrUpdateValue (LastKnownLocationLatitudeKey, value))
					OnPropertyChanged (); }
		}
		const string LastKnownLocationLatitudeKey = "last_known_location_latitude";
		/// <summary>
		/// Together with the longitude default, this is returned until a real position has been
		/// stored.
		/// </summary>
		static readonly double LastKnownLocationLatitudeDefault = 49.23;

		/// <summary>
		/// Last known location (longitude)
		/// </summary>
		public double LastKnownLocationLongitude {
			get { return AppSettings.GetValueOrDefault (LastKnownLocationLongitudeKey, LastKnownLocationLongitudeDefault); }
			set { if (AppSettings.AddOrUpdateValue (LastKnownLocationLongitudeKey, value))
					OnPropertyChanged (); }
		}
		const string LastKnownLocationLongitudeKey = "last_known_location_longitude";
		static readonly double LastKnownLocationLongitudeDefault = 7.00;

		const string NotificationIdKey = "notification_id";
		static readonly int NotificationIdDefault = 0;
		/// <summary>
		/// Static, so it raises no PropertyChanged and listeners on Current never hear about
		/// changes.
		/// </summary>
		public static int NotificationId
		{
			get { return AppSettings.GetValueOrDefault (NotificationIdKey, NotificationIdDefault); }
			set { AppSettings.AddOrUpdateValue (NotificationIdKey, value);}
		}
		/// <summary>
		/// Returns the stored value and then stores that value plus one. With 0 stored, the first
		/// call returns 0 and leaves 1, and the next call returns 1 and leaves 2.
		/// </summary>
		public static int GetUniqueNotificationId()
		{
			var id = NotificationId;
			NotificationId++;
			return id;
		}

		const string LastSeenWalkthroughKey = "last_seen_walkthrough_version";
		static readonly int LastSeenWalkthroughDefault = 0;
		/// <summary>
		/// Static like NotificationId, and a default of 0 is what a fresh install reads.
		/// </summary>
		public static int LastSeenWalkthrough
		{
			get { return AppSettings.GetValueOrDefault (LastSeenWalkthroughKey, LastSeenWalkthroughDefault); }
			set {
				AppSettings.AddOrUpdateValue (LastSeenWalkthroughKey, value); }
		}

		const string LastSeenProfileKey = "last_seen_profile_version";
		static readonly int LastSeenProfileDefault = 0;
		public static int LastSeenProfile
		{
			get { return AppSettings.GetValueOrDefault (LastSeenProfileKey, LastSeenProfileDefault); }
			set { AppSettings.AddOrUpdateValue (LastSeenProfileKey, value); }
		}

		const string SeenPrivacyHintKey = "seen_privacy_hint";
		static readonly bool SeenPrivacyHintDefault = false;
		public bool SeenPrivacyHint
		{
			get { return AppSettings.GetValueOrDefault (SeenPrivacyHintKey, SeenPrivacyHintDefault); }
			set { if (AppSettings.AddOrUpdateValue (SeenPrivacyHintKey, value)) OnPropertyChanged (); }
		}

		const string LastSyncKey = "last_sync";
		/// <summary>
		/// Returned by LastSync until a sync time has been written.
		/// </summary>
		static readonly DateTime LastSyncDefault = new DateTime (1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
		public DateTime LastSync {
			get { return AppSettings.GetValueOrDefault (LastSyncKey, LastSyncDefault); }
			set { if (AppSettings.AddOrUpdateValue (LastSyncKey, value))
					OnPropertyChanged (); }
		}

		User userProfile;
		public User UserProfile
		{
			get 
			{
				// Built only on the first read, from the stored keys. Text fields fall back to
				// empty strings and avatar sizes fall back to Avatar.Default. Later reads return
				// this cached object, so edits made to its fields are not saved until the whole
				// object is assigned back.
				if (userProfile == null) {
					userProfile = new User
					{
						Realname = AppSettings.GetValueOrDefault ("user_profile_realname", string.Empty),
						Email = AppSettings.GetValueOrDefault ("user_profile_email", string.Empty),
						Gender = AppSettings.GetValueOrDefault ("user_profile_gender", string.Empty),
						Birthday = AppSettings.GetValueOrDefault ("user_profile_birthday", string.Empty),
						Car = AppSettings.GetValueOrDefault ("user_profile_car", string.Empty),
						Avatar = new Avatar 
						{
							Small = AppSettings.GetValueOrDefault ("user_profile_avatar_small", Avatar.Default.Small),
							Medium = AppSettings.GetValueOrDefault ("user_profile_avatar_medium", Avatar.Default.Medium),
							Large = AppSettings.GetValueOrDefault ("user_profile_avatar_large", Avatar.Default.Large)
						}
					};
				}
				return userProfile;
			}
			set {
				// A null assignment is ignored, so the cache and the stored keys keep their
				// previous values.
				if (value != null) {
					// The cache is replaced before the keys are written, so the getter returns
					// this exact object rather than rebuilding it from storage.
					userProfile = value;
					AppSettings.AddOrUpdateValue ("user_profile_realname", value.Realname);
					AppSettings.AddOrUpdateValue ("user_profile_email", value.Email);
					AppSettings.AddOrUpdateValue ("user_profile_gender", value.Gender);
					AppSettings.AddOrUpdateValue ("user_profile_birthday", value.Birthday);
					AppSettings.AddOrUpdateValue ("user_profile_car", value.Car);
					// value.Avatar must not be null, or this line throws after the text fields
					// have already been stored.
					AppSettings.AddOrUpdateValue ("user_profile_avatar_small", value.Avatar.Small);
					AppSettings.AddOrUpdateValue ("user_profile_avatar_medium", value.Avatar.Medium);
					AppSettings.AddOrUpdateValue ("user_profile_avatar_large", value.Avatar.Large);
					// Raised on every non-null assignment, unlike the other setters, because the
					// eight separate writes give no single changed flag.
					OnPropertyChanged ();
				}
			}
		}

		const string OptOutAnalyticsKey = "optout_analytics";
		static readonly bool OptOutAnalyticsDefault = false;
		/// <summary>
		/// The two opt-out flags default to false, so analytics and crash reporting stay allowed
		/// until the user opts out.
		/// </summary>
		public bool OptOutAnalytics
		{
			get { return AppSettings.GetValueOrDefault (OptOutAnalyticsKey, OptOutAnalyticsDefault); }
			set { if (AppSettings.AddOrUpdateValue (OptOutAnalyticsKey, value))
					OnPropertyChanged (); }
		}

		const string OptOutCrashesKey = "optout_crashes";
		static readonly bool OptOutCrashesDefault = false;
		public bool OptOutCrashes
		{
			get { return AppSettings.GetValueOrDefault (OptOutCrashesKey, OptOutCrashesDefault); }
			set { if (AppSettings.AddOrUpdateValue (OptOutCrashesKey, value))
					OnPropertyChanged (); }
		}

		public event PropertyChangedEventHandler PropertyChanged;

		/// <summary>
		/// CallerMemberName fills in the calling property's name, which is why the setters call
		/// this with no argument.
		/// </summary>
		protected void OnPropertyChanged([CallerMemberName] string propertyName = "")
		{
			// The null-conditional call skips raising the event when nothing has subscribed.
			PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
		}


	}
}
