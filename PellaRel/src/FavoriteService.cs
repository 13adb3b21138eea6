/*
 * Toggles the favourite or notification flag of a filter and saves it. A user who is not logged in
 * is sent to login instead, and the filter is kept. When the IsLoggedIn setting later becomes
 * true, the kept filter is passed to the toggle that was asked for.
 */
using System;
using System.Threading.Tasks;
using FormsToolkit;
using Xamarin.Forms;

namespace PellaRel
{
    public class FavoriteService : IFavoriteService
    {
        /// <summary>
        /// Only the last filter requested while logged out is kept. A successful toggle clears it,
        /// so the replay runs once.
        /// </summary>
        Filter queuedFilter;
        Func<Filter, Task<bool>> queuedToggle;

        protected IStoreManager StoreManager { get; } = DependencyService.Get<IStoreManager>();

        public FavoriteService()
        {
            MySettings.Current.PropertyChanged += async (sender, e) => {
                if (e.PropertyName != "IsLoggedIn")
                    return;
                if (!MySettings.Current.IsLoggedIn)
                    return;
                if (queuedFilter == null)
                    return;
                await queuedToggle(queuedFilter);
            };
        }

        public async Task<bool> ToggleFavorite(Filter filter)
        {
            if (!MySettings.Current.IsLoggedIn) {
                // Returns false without changing the filter. The caller is expected to react to
                // the login navigation.
                MessagingService.Current.SendMessage("navigate_login");
                queuedFilter = filter;
                queuedToggle = ToggleFavorite;
                return false;
            }

            queuedFilter = null;

            // The flag is flipped before it is saved, so the change is already visible to bindings
            // when UpdateAsync runs.
            filter.IsFavorite = !filter.IsFavorite;
            await StoreManager.FilterStore.UpdateAsync(filter);

            return true;
        }

        public async Task<bool> ToggleNotifications(Filter filter)
        {
            if (!MySettings.Current.IsLoggedIn) {
                MessagingService.Current.SendMessage("navigate_login");
                queuedFilter = filter;
                queuedToggle = ToggleNotifications;
                return false;
            }

            queuedFilter = null;

            filter.NotificationsEnabled = !filter.NotificationsEnabled;
            await StoreManager.FilterStore.UpdateAsync(filter);

            return true;
        }
    }
}
