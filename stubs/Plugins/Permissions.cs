/*
 * Stand-in for Plugin.Permissions: holds the device's permission state; a request is answered as a
 * user who allows it.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Plugin.Permissions.Abstractions;

namespace Plugin.Permissions.Abstractions
{
	public enum Permission
	{
		Unknown,
		Calendar,
		Camera,
		Contacts,
		Location,
		Microphone,
		Phone,
		Photos,
		Reminders,
		Sensors,
		Sms,
		Storage
	}

	public enum PermissionStatus
	{
		Denied,
		Disabled,
		Granted,
		Restricted,
		Unknown
	}
}

namespace Plugin.Permissions
{
	public class Permissions
	{
		readonly Dictionary<Permission, PermissionStatus> states = new Dictionary<Permission, PermissionStatus>();

		/// <summary>
		/// The number of times the app opened its settings page.
		/// </summary>
		public int AppSettingsOpened { get; private set; }

		public Task<PermissionStatus> CheckPermissionStatusAsync(Permission permission)
		{
			lock (states)
				return Task.FromResult(states.TryGetValue(permission, out var status) ? status : PermissionStatus.Unknown);
		}

		public Task<Dictionary<Permission, PermissionStatus>> RequestPermissionsAsync(params Permission[] permissions)
		{
			var result = new Dictionary<Permission, PermissionStatus>();
			lock (states)
				foreach (var permission in permissions)
					result[permission] = states[permission] = PermissionStatus.Granted;
			return Task.FromResult(result);
		}

		/// <summary>
		/// Sets a permission as the user would in the device's settings.
		/// </summary>
		public void SetPermissionStatus(Permission permission, PermissionStatus status)
		{
			lock (states)
				states[permission] = status;
		}

		public bool OpenAppSettings()
		{
			AppSettingsOpened++;
			System.Console.WriteLine("[settings] app settings opened");
			return true;
		}
	}

	public static class CrossPermissions
	{
		static Permissions current;
		public static Permissions Current => current ?? (current = new Permissions());
	}
}
