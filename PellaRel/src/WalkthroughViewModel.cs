/*
 * Supplies the tour's slide templates, a skippable flag mirrored by an inverse flag, and live
 * permission checks for push and location that WalkthroughPage reads when it advances. The two
 * flags stay opposites through their setters.
 */
using System.Collections.ObjectModel;
using MvvmHelpers;
using Plugin.Permissions;
using Plugin.Permissions.Abstractions;
using Xamarin.Forms;

namespace PellaRel
{
    public class WalkthroughViewModel : MyViewModel
    {
        /// <summary>
        /// Five templates. Their order fixes the slide numbers 0 to 4 that WalkthroughPage switches
        /// on.
        /// </summary>
        public ObservableCollection<DataTemplate> Pages { get; }

        bool isSkippable;
        public bool IsSkippable
        {
            get { return isSkippable; }
            set
            {
                // SetProperty returns false when nothing changes, which ends the mutual update
                // after one round.
                if (SetProperty(ref isSkippable, value))
                    IsNotSkippable = !isSkippable;
            }
        }

        bool isNotSkippable;
        public bool IsNotSkippable
        {
            get { return isNotSkippable; }
            set
            {
                if (SetProperty(ref isNotSkippable, value))
                    IsSkippable = !isNotSkippable;
            }
        }

        public bool PermissionPushGranted
        {
            // Reads the registration state from the push service every time, so the value is never
            // cached.
            get { return DependencyService.Get<IPushNotifications>().IsRegistered; }
        }

        public bool PermissionLocationGranted
        {
            // Waits synchronously for the async permission check on every read.
            get { return CrossPermissions.Current.CheckPermissionStatusAsync(Permission.Location).Result == PermissionStatus.Granted; }
        }

        public WalkthroughViewModel()
        {
            Pages = new ObservableCollection<DataTemplate> {
                new DataTemplate(() => new WalkthroughDetailsView ()),
                new DataTemplate(() => new WalkthroughFilterView ()),
                new DataTemplate(() => new WalkthroughUpdatesView ()),
                new DataTemplate(() => new WalkthroughLocationView ()),
                new DataTemplate(() => new WalkthroughAccountView ())
            };
            // Sets the field directly, so both flags start consistent (not skippable) without
            // raising change events.
            isNotSkippable = true;
        }
    }
}
