/*
 * When the "more" image on a favourite cell is tapped, builds a choice menu from the bound
 * Filter's current notification and app-start states and sends it through MessagingService for
 * whatever subscribes to "choice" to show. The chosen label is then handled: the remove label
 * toggles the favourite through FavoriteService, either notification label toggles notifications,
 * and the app-start labels set or clear the stored start filter. Choices are matched by comparing
 * label strings, so all resource labels must differ.
 */
using System;
using System.Collections.Generic;
using FormsToolkit;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace PellaRel
{
    public partial class FavoriteCellView : ContentView
    {
        /// <summary>
        /// Read once per view; the menu items and the later string comparisons use these same
        /// values.
        /// </summary>
        private readonly string
            appStartSettingFalse = Resx.Resources.FavoriteAppStartSettingFalseLabel,
            appStartSettingTrue = Resx.Resources.FavoriteAppStartSettingTrueLabel,
            notificationSettingFalse = Resx.Resources.FavoriteNotificationSettingFalseLabel,
            notificationSettingTrue = Resx.Resources.FavoriteNotificationSettingTrueLabel;

        public FavoriteCellView()
        {
            InitializeComponent();
        }

        void ImageMore_Tapped(object sender, EventArgs e)
        {
            var filter = BindingContext as Filter;

            // Indexed by the filter's current state, so the menu shows the label for that state.
            var notificationLabels = new Dictionary<bool, string>
            {
                {false, notificationSettingFalse },
                {true, notificationSettingTrue }
            };

            var appStartLabels = new Dictionary<bool, string>
            {
                {false, appStartSettingFalse },
                {true, appStartSettingTrue }
            };

            MessagingService.Current.SendMessage<MessagingServiceChoice>("choice", new MessagingServiceChoice
            {
                Title = Resx.Resources.AlertFavoriteEditTitle,
                Cancel = Resx.Resources.CancelLabel,
                Destruction = Resx.Resources.RemoveLabel,
                Items = new string[]
                {
                    notificationLabels[filter.NotificationsEnabled],
                    appStartLabels[filter.Name == MySettings.Current.AppStartFilter]
                },
                OnCompleted = async choice =>
                {

                    if (filter != null)
                    {
                        // Matches the label passed as Destruction above.
                        if (choice == Resx.Resources.RemoveLabel)
                        {
                            await App.FavoriteService.ToggleFavorite(filter);
                        }
                        else
                        {
                            if (choice == notificationSettingFalse || choice == notificationSettingTrue)
                            {
                                await App.FavoriteService.ToggleNotifications(filter);
                            }
                            else
                            {
                                // The false label is offered when this filter isn't the start
                                // view, so picking it makes it the start view; the true label
                                // clears the setting.
                                if (choice == appStartSettingFalse)
                                {
                                    MySettings.Current.AppStartFilter = filter.Name;
                                }
                                if (choice == appStartSettingTrue)
                                {
                                    MySettings.Current.AppStartFilter = null;
                                }
                            }
                        }
                        // Sent after every completed choice, including cancel or an unmatched
                        // label, so favourite lists refresh.
                        MessagingService.Current.SendMessage(Messages.ReloadFavorites);
                    }
                }
            });
        }

    }
}
