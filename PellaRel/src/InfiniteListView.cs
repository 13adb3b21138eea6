/*
 * A ListView that asks for more items when its last item comes into view. The constructor hooks
 * ItemAppearing, and the handler runs the bound LoadMoreCommand once the appearing item is the
 * final entry of an IList ItemsSource, unless IsLoading is set.
 */
using System.Collections;
using System.Windows.Input;

using Xamarin.Forms;

namespace PellaRel
{
    public class InfiniteListView : ListView
    {
        public static BindableProperty LoadMoreCommandProperty = BindableProperty.Create(nameof(LoadMoreCommand), typeof(ICommand), typeof(InfiniteListView), null, BindingMode.OneWay);

        public ICommand LoadMoreCommand
        {
            get { return (ICommand)(base.GetValue(LoadMoreCommandProperty)); }
            set { SetValue(LoadMoreCommandProperty, value); }
        }

        public static BindableProperty IsLoadingProperty = BindableProperty.Create(nameof(IsLoading), typeof(bool), typeof(InfiniteListView), false, BindingMode.OneWay);

        public bool IsLoading
        {
            get { return (bool)base.GetValue(IsLoadingProperty); }
            set { SetValue(IsLoadingProperty, value); }
        }

        public InfiniteListView(ListViewCachingStrategy strategy) : base (strategy)
        {
            ItemAppearing += InfiniteListView_ItemAppearing;
        }

        void InfiniteListView_ItemAppearing(object sender, ItemVisibilityEventArgs e)
        { 
            // An ItemsSource that is not an IList gives null here, so the command never fires for
            // it.
            var collection = ItemsSource as IList;
            // The binding owner must set IsLoading while a load runs, otherwise the last item
            // reappearing can start the command again.
            if (IsLoading)
                return;

            // Both sides are object, so this is a reference comparison with the list's last
            // element.
            if (collection != null && e.Item == collection[collection.Count - 1])
            { 
                if (LoadMoreCommand != null && LoadMoreCommand.CanExecute(null))
                { 
                    LoadMoreCommand.Execute(null);
                }
            }
        }
    }
}
