/*
 * A heart tap on a filter cell toggles whether the bound Filter is a favourite; also holds a JSON
 * date converter with one fixed format.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace PellaRel
{
    public partial class FilterCellView : ContentView
    {


        public FilterCellView()
        {
            InitializeComponent();

        }

        async void ImageHeart_Tapped(object sender, EventArgs e)
        {
            var filter = BindingContext as Filter;
            await App.FavoriteService.ToggleFavorite(filter);
        }
    }

    public class CustomDateTimeConverter : Newtonsoft.Json.Converters.IsoDateTimeConverter
    {
        public CustomDateTimeConverter()
        {
            // 24-hour time, space-separated, with no fraction or time zone part.
            DateTimeFormat = "yyyy-MM-dd HH:mm:ss";

        }
    }
}
