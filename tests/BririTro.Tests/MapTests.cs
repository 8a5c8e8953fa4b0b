/*
 * Tests the map tab through the TKCustomMap named "map" on MapPage, splitting its custom pins by
 * LayerName: "LocalizableObjects" holds vehicles and "Stops" holds track stops. The helpers replay
 * what a user does on the map. A pin is made the selected pin and the pin-selected or pin-clicked
 * command runs, then a button is pressed in the popup on PopupNavigation's stack. DataFile writes
 * a changed copy of data.json to a temp file. A Session or a restarted server loads that file
 * through --data, and the test deletes it at the end. The tests cover region fitting, icon
 * tinting, pin modes, popups and how track and history polylines and stop pins are drawn.
 */
using System;
using System.IO;
using System.Linq;
using System.Text.Json;
using System.Threading;
using BririTro.Models;
using BririTro.Models.Map;
using BririTro.Views;
using Rg.Plugins.Popup.Services;
using SkiaSharp;
using TK.CustomMap;
using Xamarin.Forms;
using Xamarin.Forms.Maps;
using Xunit;

namespace BririTro.Tests
{
    public class MapTests
    {
        /// <summary>
        /// FindByName looks the map up by its name in the page's name scope.
        /// </summary>
        static TKCustomMap TheMap(Session session) => session.Tab<MapPage>().FindByName<TKCustomMap>("map");

        static MapPin[] Pins(Session session, string layer) => TheMap(session).CustomPins.Cast<MapPin>().Where(p => p.LayerName == layer).ToArray();

        /// <summary>
        /// Single throws when no vehicle pin, or more than one, has this exact title, so every call
        /// also checks that the title is unique.
        /// </summary>
        static MapPin Pin(Session session, string title) => Pins(session, "LocalizableObjects").Single(p => p.Title == title);

        /// <summary>
        /// What the map's renderer does on a tap on a pin, or on a click on its callout.
        /// </summary>
        static void Tap(Session session, string title, bool callout = false) => session.Main(() =>
        {
            var map = TheMap(session);
            var pin = Pin(session, title);
            // The pin becomes the map's SelectedPin before the command runs, so the command sees
            // the same selection a real tap would leave.
            map.SelectedPin = pin;
            (callout ? map.PinClickedCommand : map.PinSelectedCommand).Execute(pin);
        });

        /// <summary>
        /// Taps the vehicle's pin, clicks its callout, and clicks View Track or View History on
        /// the pin popup.
        /// </summary>
        static void ClickInPinPopup(Session session, string title, bool viewTrack)
        {
            // A callout click follows a pin tap, so both are replayed before the popup is read.
            Tap(session, title);
            Tap(session, title, callout: true);
            session.Main(() =>
            {
                // Single requires exactly one open popup; its first button is taken as View Track
                // and its last as View History.
                var buttons = Session.Find<Button>(PopupNavigation.Instance.PopupStack.Single());
                Session.Click(viewTrack ? buttons.First() : buttons.Last());
            });
        }

        /// <summary>
        /// A copy of the server's data file, changed as the test needs.
        /// </summary>
        static string DataFile(Action<Server.TrackingData> change)
        {
            // The base data comes from the data.json copied next to the test assembly and is read
            // as Server.TrackingData.
            var data = JsonSerializer.Deserialize<Server.TrackingData>(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "data.json")));
            change(data);
            // GetTempFileName creates an empty file, which is then overwritten with the changed
            // JSON. Callers must delete it.
            var dataFile = Path.GetTempFileName();
            File.WriteAllText(dataFile, JsonSerializer.Serialize(data));
            return dataFile;
        }

        /// <summary>
        /// MapPage is expected to have exactly one toolbar item, the pin-mode toggle.
        /// </summary>
        static ToolbarItem PinModeItem(Session session) => session.Tab<MapPage>().ToolbarItems.Single();

        [Fact]
        public void The_first_load_fits_the_region_and_pins_each_located_vehicle_with_a_tinted_icon()
        {
            using var session = new Session();
            session.SignInAndLoad();
            session.Main(() =>
            {
                var region = TheMap(session).MapRegion;
                // The region is centred between the two located vehicles: (45.0703 + 45.51) / 2 =
                // 45.29015, and on the other axis (7.6869 + 9.26) / 2 = 8.47345, each checked to 6
                // decimal places.
                Assert.Equal((45.0703 + 45.51) / 2, region.Center.Latitude, 6);
                Assert.Equal((7.6869 + 9.26) / 2, region.Center.Longitude, 6);
                // The spans carry a 10% margin: 0.4397 × 1.1 = 0.48367 degrees of latitude, and
                // 1.5731 × 1.1 = 1.73041 degrees of longitude.
                Assert.Equal((45.51 - 45.0703) * 1.1, region.LatitudeDegrees, 6);
                Assert.Equal((9.26 - 7.6869) * 1.1, region.LongitudeDegrees, 6);
                // Van 12 has no position, so only two vehicles get pins.
                Assert.Equal(new[] { "Valve 3", "Truck 7" }, Pins(session, "LocalizableObjects").Select(p => p.Title));
            });
            var image = session.Main(() => (StreamImageSource)Pin(session, "Truck 7").Image);
            // The pin image is decoded with SkiaSharp, and the centre pixel must be opaque pure
            // red, so the icon is drawn in the vehicle's status colour.
            using var bitmap = SKBitmap.Decode(image.Stream(CancellationToken.None).Result);
            Assert.Equal(new SKColor(255, 0, 0, 255), bitmap.GetPixel(bitmap.Width / 2, bitmap.Height / 2));
        }

        [Fact]
        public void More_than_100_vehicles_lock_single_pin_mode()
        {
            // Adds 100 vehicles with ids 1000 to 1099, all visible to user 1 and none with a
            // position. This pushes the count past 100.
            var dataFile = DataFile(data => data.Vehicles.AddRange(Enumerable.Range(1000, 100).Select(id => new Server.Vehicle { Id = id, Name = $"Car {id}", StatusColor = "000000", Users = new() { 1 } })));
            using var session = new Session(dataFile);
            session.SignInAndLoad();
            session.Main(() =>
            {
                var viewModel = session.Tab<MapPage>().ViewModel;
                // With that many vehicles the map starts in single-pin mode and locks it.
                Assert.Equal(PinVisibilityMode.SinglePin, viewModel.PinsMode);
                Assert.True(viewModel.PinsModeLocked);
                // No vehicle is selected yet, so single-pin mode shows no vehicle pin at all.
                Assert.Empty(Pins(session, "LocalizableObjects"));
                ((IMenuItemController)PinModeItem(session)).Activate();
                Assert.Equal(PinVisibilityMode.SinglePin, viewModel.PinsMode);
            });
            File.Delete(dataFile);
        }

        [Fact]
        public void Selecting_a_vehicle_selects_its_pin_and_centres_the_map()
        {
            var dataFile = DataFile(data =>
            {
                // Truck 70 has one position and a name that starts with "Truck 7", so Pin's
                // exact-title match must tell the two apart.
                data.Vehicles.Add(new Server.Vehicle { Id = 104, Name = "Truck 70", StatusColor = "000000", Users = new() { 1 } });
                data.Positions.Add(new Server.Position { Vehicle = 104, MinutesAgo = 10, Latitude = 45.1, Longitude = 7.7 });
            });
            using var session = new Session(dataFile);
            session.SignInAndLoad();
            session.Select("Valve 3");
            session.Select("Truck 7");
            session.Main(() =>
            {
                // Selecting Truck 7 removes the "selected" tag from the pin of the vehicle
                // selected before.
                Assert.Empty(Pin(session, "Valve 3").Tags);
                var pin = Pin(session, "Truck 7");
                Assert.Equal(new[] { "selected" }, pin.Tags);
                // The map centre is moved to the selected pin's position.
                Assert.Equal(pin.Position, TheMap(session).MapCenter);
                // Titles are sorted before comparing, so the pins may come in any order.
                Assert.Equal(new[] { "Truck 7", "Truck 70", "Valve 3" }, Pins(session, "LocalizableObjects").Select(p => p.Title).OrderBy(t => t));
            });
            File.Delete(dataFile);
        }

        [Fact]
        public void The_pin_mode_item_toggles_single_and_multiple_pins()
        {
            using var session = new Session();
            session.SignInAndLoad();
            session.Select("Valve 3");
            session.Main(() =>
            {
                var item = PinModeItem(session);
                // After loading, all pins are shown and the item reads "Show All" with the
                // multiple-pins icon; the text and icon name the mode now in force.
                Assert.Equal(new[] { "Show All", "tabMultiplePins.png" }, new[] { item.Text, item.Icon.File });
                ((IMenuItemController)item).Activate();
                // One activation switches to single-pin mode, which shows only the selected
                // vehicle.
                Assert.Equal(new[] { "Show Selected", "tabSinglePin.png" }, new[] { item.Text, item.Icon.File });
                Assert.Equal(new[] { "Valve 3" }, Pins(session, "LocalizableObjects").Select(p => p.Title));
            });
            session.Select("Truck 7");
            session.Main(() =>
            {
                // In single-pin mode the one pin follows the selection.
                Assert.Equal(new[] { "Truck 7" }, Pins(session, "LocalizableObjects").Select(p => p.Title));
                ((IMenuItemController)PinModeItem(session)).Activate();
                // Switching back to multiple pins shows every located vehicle again, and the
                // selected one keeps its "selected" tag.
                Assert.Equal(new[] { "Valve 3", "Truck 7" }, Pins(session, "LocalizableObjects").Select(p => p.Title));
                Assert.Equal(new[] { "selected" }, Pin(session, "Truck 7").Tags);
                ((IMenuItemController)PinModeItem(session)).Activate();
            });

            // A reload without the selected vehicle leaves no pin in single-pin mode.
            var dataFile = DataFile(data => data.Vehicles.Single(v => v.Name == "Truck 7").Users = new() { 2 });
            // Truck 7 is given only to user 2, so after a restart on the same URL the signed-in
            // user no longer receives the selected vehicle.
            var url = session.ServerUrl;
            session.Server.StopAsync().Wait();
            session.StartServer(dataFile, url);
            session.Main(() => session.App.FetchLocalizableObjects());
            session.WaitFor(() => !session.App.IsFetchingLocalizableObjects);
            session.Main(() => Assert.Empty(Pins(session, "LocalizableObjects")));
            File.Delete(dataFile);
        }

        [Fact]
        public void A_tap_on_a_pin_selects_its_vehicle_in_the_list()
        {
            using var session = new Session();
            session.SignInAndLoad();
            // A pin tap selects the pin's vehicle in the list and puts its name in the detail
            // title.
            Tap(session, "Truck 7");
            session.Main(() =>
            {
                Assert.Equal("Truck 7", session.List.ViewModel.SelectedLocalizableObject.Name);
                Assert.Equal("Truck 7", session.Detail.Title);
            });
        }

        [Fact]
        public void A_callout_click_opens_the_pin_popup_unless_the_map_is_busy()
        {
            using var session = new Session();
            session.SignInAndLoad();
            // While the map view model is busy, a callout click opens no popup.
            session.Main(() => session.Tab<MapPage>().ViewModel.IsBusy = true);
            Tap(session, "Valve 3", callout: true);
            session.Main(() => Assert.Empty(PopupNavigation.Instance.PopupStack));
            session.Main(() => session.Tab<MapPage>().ViewModel.IsBusy = false);
            Tap(session, "Valve 3", callout: true);
            session.Main(() =>
            {
                var popup = Assert.IsType<LocalizableObjectMapPinPopup>(PopupNavigation.Instance.PopupStack.Single());
                var texts = Session.Find<Label>(popup).Select(l => l.Text).ToArray();
                // The popup labels begin with the name, then caption/value pairs; index 4 is the
                // event time and index 6 the position time, each given relative to now.
                Assert.Equal(new[] { "Valve 3", "Plate", "AB123CD", "Event date" }, texts.Take(4));
                Assert.EndsWith("ago", texts[4]);
                Assert.EndsWith("ago", texts[6]);
                Assert.Equal("Via Milano, Cologno Monzese", texts[8]);
            });
        }

        [Fact]
        public void View_track_draws_the_last_two_days_and_closes_the_popup()
        {
            using var session = new Session();
            session.SignInAndLoad();
            // Loading the track is asynchronous, so the wait needs both the popup closed and stop
            // pins on the map.
            ClickInPinPopup(session, "Valve 3", viewTrack: true);
            session.WaitFor(() => PopupNavigation.Instance.PopupStack.Count == 0 && Pins(session, "Stops").Length > 0);
            session.Main(() =>
            {
                var lines = TheMap(session).Polylines.ToList();
                // The track is drawn as two 10-wide polylines, violet then blue, together holding
                // 11 coordinates.
                Assert.Equal(new[] { Color.Violet, Color.Blue }, lines.Select(l => l.Color));
                Assert.All(lines, l => Assert.Equal(10, l.LineWidth));
                Assert.Equal(11, lines.Sum(l => l.LineCoordinates.Count));
                var pins = Pins(session, "Stops");
                // Stop pins come in the order rest, start, finish, each told apart by its icon
                // file.
                Assert.Equal(new[] { "rest.png", "start.png", "finish.png" }, pins.Select(p => ((FileImageSource)p.Image).File));
                Assert.Equal(new[] { new Position(45.485, 9.215), new Position(45.4642, 9.19), new Position(45.51, 9.26) }, pins.Select(p => p.Position));
                // A rest pin's title is its start time, 25 minutes after the start pin's time,
                // followed by its duration in d.hh:mm:ss form, here 15 minutes.
                Assert.Equal($"{DateTime.Parse(pins[1].Title).AddMinutes(25)} (00.00:15:00)", pins[0].Title);
                Assert.Equal("Via Padova 10, Milano", pins[0].Subtitle);
                var region = TheMap(session).MapRegion;
                // The region is fitted to the track: the centre latitude is (45.4642 + 45.51) / 2
                // = 45.4871 and the longitude span is 9.26 − 9.19 = 0.07, without the 1.1 factor
                // used on first load.
                Assert.Equal((45.4642 + 45.51) / 2, region.Center.Latitude, 6);
                Assert.Equal(9.26 - 9.19, region.LongitudeDegrees, 6);
            });
        }

        [Fact]
        public void View_track_of_a_vehicle_with_one_position_says_there_is_no_history()
        {
            using var session = new Session();
            session.SignInAndLoad();
            // Truck 7 has only one position, so View Track gives an alert titled "View History"
            // and draws no stops.
            ClickInPinPopup(session, "Truck 7", viewTrack: true);
            var alert = session.WaitForAlert("View History");
            Assert.Equal("No history for Truck 7 in this period.", alert.Message);
            session.Main(() => Assert.Empty(Pins(session, "Stops")));
        }

        [Fact]
        public void View_history_swaps_the_popups_and_draws_the_chosen_span()
        {
            using var session = new Session();
            session.SignInAndLoad();
            ClickInPinPopup(session, "Valve 3", viewTrack: false);
            // View History closes the pin popup and opens ViewHistoryDateRangePopup in its place,
            // so the wait lasts until the only popup is of that type.
            session.WaitFor(() => PopupNavigation.Instance.PopupStack.SingleOrDefault() is ViewHistoryDateRangePopup);
            var popup = session.Main(() => (ViewHistoryDateRangePopup)PopupNavigation.Instance.PopupStack.Single());
            session.Main(() =>
            {
                // The default range is the last 4 hours, ending within a minute of now.
                Assert.Equal(TimeSpan.FromHours(4), popup.ViewModel.To - popup.ViewModel.From);
                Assert.InRange(DateTime.Now - popup.ViewModel.To, TimeSpan.Zero, TimeSpan.FromMinutes(1));
                var changes = 0;
                // Setting IsBusy raises CanExecuteChanged once and disables the command, so the
                // button cannot be pressed during a load.
                popup.ViewModel.ViewHistoryCommand.CanExecuteChanged += (sender, e) => changes++;
                popup.ViewModel.IsBusy = true;
                Assert.False(popup.ViewModel.ViewHistoryCommand.CanExecute(null));
                Assert.Equal(1, changes);
                popup.ViewModel.IsBusy = false;
                // The start is set 100 minutes back, the date and the time in separate pickers,
                // both taken from the first picker of each kind.
                var from = DateTime.Now.AddMinutes(-100);
                Session.Find<DatePicker>(popup).First().Date = from.Date;
                Session.Find<TimePicker>(popup).First().Time = from.TimeOfDay;
                Session.Click(Session.Find<Button>(popup).Single());
            });
            session.WaitFor(() => PopupNavigation.Instance.PopupStack.Count == 0 && Pins(session, "Stops").Length > 0);
            session.Main(() =>
            {
                // The shorter range gives a single blue line of 8 points.
                var line = TheMap(session).Polylines.Single();
                Assert.Equal(Color.Blue, line.Color);
                Assert.Equal(8, line.LineCoordinates.Count);
                var pins = Pins(session, "Stops");
                // The start pin sits on the rest position, so the chosen range begins while the
                // vehicle is stopped there.
                Assert.Equal(new[] { new Position(45.485, 9.215), new Position(45.485, 9.215), new Position(45.51, 9.26) }, pins.Select(p => p.Position));
                Assert.Equal($"{pins[1].Title} (00.00:15:00)", pins[0].Title);
            });
        }
    }
}
