/*
 * Builds a list page of tracked objects with a search bar above the list, where each row is a cell
 * whose views are bound by property path to the item it shows. The page binds the search text, the
 * list's items, busy state and selection to its view model. Each row shows a tinted base icon
 * under a rotated arrow, a name, a plate, a driver and the last event date.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using BririTro.ViewModels;
using BririTro.Translations;
using Xamarin.Forms.PlatformConfiguration;
using BririTro.Behaviours;
using BririTro.Controls;
using BririTro.Converters;

namespace BririTro.Views
{
    public class LocalizableObjectListItem : ViewCell
    {
        /// <summary>
        /// Tinted by the item's StatusColor, which HexColorConverter turns into a color.
        /// </summary>
        IconView iconBase;
        /// <summary>
        /// Image.RotationProperty is in degrees, so LastEvent.Direction is used directly as a
        /// degree angle for the arrow.
        /// </summary>
        Image icon;
        Label lblName;
        Label lblPlate;
        Label lblDriver;
        Label lblLastUpdate;

        public LocalizableObjectListItem()
            {
      iconBase = new IconView
                           {
                          Source = "device_base2.png"
                      }.BindProperty(IconView.ForegroundProperty, "StatusColor", converter: new HexColorConverter());
                  icon = new Image
                   {
                        Source = "device_direction_arrow.png"
                             }.BindProperty(Image.RotationProperty, "LastEvent.Direction");
                  lblName = new Label
                    {
                        FontAttributes = FontAttributes.Bold,
                        HorizontalTextAlignment = TextAlignment.Start,
                        VerticalTextAlignment = TextAlignment.Center
                    }.BindProperty(Label.TextProperty, "Name");
      lblPlate = new Label
                   {
                       HorizontalTextAlignment = TextAlignment.End,
                       FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label))
                  }.BindProperty(Label.TextProperty, "Plate");
      lblDriver = new Label
                  {
                 HorizontalTextAlignment = TextAlignment.End,
                      FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label))
                  }.BindProperty(Label.TextProperty, "Driver");
      lblLastUpdate = new Label
                          {
                FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label))
        }.BindProperty(Label.TextProperty, "LastEvent.EventDate", converter: new DateTimeConverter());

            // Column 0 is a fixed 40 units for the icon, column 1 takes the remaining width for
            // name and date, and column 2 sizes to the plate and driver text. Both rows size to
            // their content.
            var grid = new Grid
            {
                ColumnDefinitions =
                {
                    new ColumnDefinition {Width = new GridLength(40)},
                    new ColumnDefinition {Width = new GridLength(1, GridUnitType.Star)},
                    new ColumnDefinition {Width = GridLength.Auto}
                },
                RowDefinitions =
                {
                    new RowDefinition {Height = GridLength.Auto},
                    new RowDefinition {Height = GridLength.Auto}
                }
            };

            var iconLayout = new RelativeLayout
            {
                VerticalOptions = LayoutOptions.CenterAndExpand,
                HorizontalOptions = LayoutOptions.CenterAndExpand
            };

            // The base and the arrow get the same origin and the same 40 by 40 size, so they
            // overlap exactly. The arrow, added second, draws on top.
            iconLayout.Children.Add(iconBase, xConstraint: Constraint.Constant(0), yConstraint: Constraint.Constant(0), widthConstraint: Constraint.Constant(40), heightConstraint: Constraint.Constant(40));
            iconLayout.Children.Add(icon, xConstraint: Constraint.Constant(0), yConstraint: Constraint.Constant(0), widthConstraint: Constraint.Constant(40), heightConstraint: Constraint.Constant(40));

            grid.Children.Add(iconLayout, 0, 0);
            // The icon stack spans both rows, so it sits beside the name line and the date line.
            Grid.SetRowSpan(iconLayout, 2);
            grid.Children.Add(lblName, 1, 0);
            grid.Children.Add(lblLastUpdate, 1, 1);
            grid.Children.Add(lblPlate, 2, 0);
            grid.Children.Add(lblDriver, 2, 1);

            View = grid;
        }
    }

    public class LocalizableObjectsPage : BaseListViewContentPage<LocalizableObjectListViewModel>
    {
        SearchBar _searchbar;

        /// <summary>
        /// Title is the fixed literal shown, not a localized resource, unlike the search
        /// placeholder.
        /// </summary>
        public LocalizableObjectsPage() : base(false, true)
        {
            Title = "Oggetti";
            Icon = Device.RuntimePlatform == Device.iOS ? "menu.png" : null;

            // SearchedText is two-way, so typing updates the view model and the view model can
            // also clear or set the query.
            _searchbar = new SearchBar
            {
                Placeholder = AppResources.Search
            }
                  .BindContextToViewModel(this)
                  .BindProperty(SearchBar.TextProperty, "SearchedText", BindingMode.TwoWay);

            // The search bar's height is fixed on Android only. Other platforms keep the default
            // height.
            if (Device.RuntimePlatform == Device.Android) _searchbar.HeightRequest = 45;

            Content = new StackLayout
            {
                Padding = new Thickness(3, 1),
                Children = { _searchbar, _listView }
            };

            // One-way binding, so the page only reads SelectedCommand from the view model.
            this.BindProperty(ItemSelectedCommandProperty, "SelectedCommand", BindingMode.OneWay);
        }

        protected override ListView OnCreateListView()
        {
            // RecycleElement reuses cell instances across items, so row contents must come only
            // from bindings. They are refreshed when a cell's binding context changes, not by
            // rerunning the row constructor.
            var listView = new ListView(ListViewCachingStrategy.RecycleElement)
            {
                IsPullToRefreshEnabled = false
            };
            listView.ItemTemplate = new DataTemplate(typeof(LocalizableObjectListItem));
            // Rows are two lines of mixed font sizes, so each row measures its own height instead
            // of using one fixed height.
            listView.HasUnevenRows = true;
            listView.Behaviors.Add(new SelectedItem());
            // SelectedLocalizableObject is two-way, so a tap sets it in the view model and the
            // view model can also select or clear a row.
            return listView
                  .BindContextToViewModel(this)
                  .BindProperty(ListView.IsRefreshingProperty, "IsBusy", BindingMode.OneWay)
                  .BindProperty(ListView.ItemsSourceProperty, "LocalizableObjects", BindingMode.OneWay)
                  .BindProperty(ListView.SelectedItemProperty, "SelectedLocalizableObject", BindingMode.TwoWay);
        }
    }
}
