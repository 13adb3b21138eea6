/*
 * Base class for platform push handling: subclasses implement registration with the platform. The
 * shared methods add or remove the device token on the server. Both methods call the server only
 * when a user is logged in and a token exists. Otherwise they return false.
 */
using System;
using System.Threading.Tasks;

using Plugin.DeviceInfo;

using FormsToolkit;
using Newtonsoft.Json;

namespace PellaRel
{
  public abstract class MyPushNotifications : IPushNotifications
  {
    public abstract bool IsRegistered { get; }

    public abstract void Register();

    public abstract void Unregister();


    public async Task<bool> RegisterDevice()
    {
      // Besides the token and platform, the server receives the current culture's two-letter
      // language code and the stored push settings.
      if (MySettings.Current.IsLoggedIn && MySettings.Current.DeviceToken != null) {
        // send the device token to the server
        return await Api.RegisterDeviceAsync (
          MySettings.Current.DeviceToken,
          MyHelper.CurrentPlatform,
          System.Globalization.CultureInfo.CurrentCulture.TwoLetterISOLanguageName,
          MySettings.Current.PushSettings
        );
      }

      // Returns false when nothing was sent to the server.
      return false;
    }


    public async Task<bool> UnregisterDevice()
    {
      if (MySettings.Current.IsLoggedIn && MySettings.Current.DeviceToken != null) {
        // unregister the device token on the server
        return await Api.UnregisterDeviceAsync (
          MySettings.Current.DeviceToken,
          MyHelper.CurrentPlatform
        );
      }

      return false;
    }
  }
}
