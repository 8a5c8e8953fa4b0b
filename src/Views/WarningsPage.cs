/*
 * Shows the view model's Warnings in a list, with the time of the last load in a small label above
 * it. WarningListItem builds each row from bindings to the item's Color, DeviceName, Description
 * and EventDate properties, and the two converters turn the hex colour and the dates into
 * something shown. The list's refresh indicator follows the view model's IsBusy, and a tapped row
 * goes to the view model's SelectedCommand through ItemSelectedCommandProperty.
 */
using Xamarin.Forms;
using BririTro.ViewModels;
using BririTro.Converters;

namespace BririTro.Views
{
    /// <summary>
    /// Row template for one alert: its colour, device name, description and event date.
    /// </summary>
    public class WarningListItem : ViewCell
    {
        public WarningListItem()
        {
            var colorBox = new BoxView().BindProperty(BoxView.ColorProperty, "Color", converter: new HexColorConverter());
            var lblDeviceName = new Label
            {
                FontAttributes = FontAttributes.Bold
            }.BindProperty(Label.TextProperty, "DeviceName");
            var lblDescription = new Label().BindProperty(Label.TextProperty, "Description");
            var lblEventDate = new Label
            {
                FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label))
            }.BindProperty(Label.TextProperty, "EventDate", converter: new DateTimeConverter());

            // Three columns: a fixed 10-unit strip for the colour, a star column that takes the
            // remaining width for the device name, and an auto column as wide as the date needs.
            var grid = new Grid
            {
                ColumnDefinitions =
                {
                    new ColumnDefinition {Width = new GridLength(10)},
                    new ColumnDefinition {Width = new GridLength(1, GridUnitType.Star)},
                    new ColumnDefinition {Width = GridLength.Auto}
                }
            };

            grid.Children.Add(colorBox, 0, 0);
            // The colour box spans both rows, so the strip runs beside the name and the
            // description.
            Grid.SetRowSpan(colorBox, 2);
            grid.Children.Add(lblDeviceName, 1, 0);
            grid.Children.Add(lblEventDate, 2, 0);
            grid.Children.Add(lblDescription, 1, 1);
            // The description spans columns 1 and 2, so a long text can also use the width under
            // the date.
            Grid.SetColumnSpan(lblDescription, 2);

            View = grid;
        }
    }

    /// <summary>
    /// Alerts tab: the alerts of the last load under the time of that load.
    /// </summary>
    public class WarningsPage : BaseListViewContentPage<WarningPageViewModel>
    {
        Label _lastUpdate;

        public WarningsPage() : base(false, true)
        {
            Title = "Allarmi";
            Icon = "tabAllarmi.png";

            _lastUpdate = new Label
            {
                FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label))
            }
                  .BindContextToViewModel(this)
                  .BindProperty(Label.TextProperty, "LastUpdate", BindingMode.OneWay, new DateTimeConverter());

            Content = new StackLayout
            {
                Padding = new Thickness(3, 1),
                Children = { _lastUpdate, _listView }
            };

            this.BindProperty(ItemSelectedCommandProperty, "SelectedCommand", BindingMode.OneWay);
        }

        protected override ListView OnCreateListView()
        {
            // With RecycleElement the list reuses WarningListItem cells for new items by changing
            // their binding context; HasUnevenRows lets a row grow with a long description.
            var listView = new ListView(ListViewCachingStrategy.RecycleElement)
            {
                IsPullToRefreshEnabled = false,
                HasUnevenRows = true,
                ItemTemplate = new DataTemplate(typeof(WarningListItem))
            };
            // The refresh indicator follows IsBusy one way only; with pull to refresh turned off,
            // only the view model can show or hide it.
            return listView
                  .BindContextToViewModel(this)
                  .BindProperty(ListView.IsRefreshingProperty, "IsBusy", BindingMode.OneWay)
                  .BindProperty(ListView.ItemsSourceProperty, "Warnings", BindingMode.OneWay);
        }
    }
}
