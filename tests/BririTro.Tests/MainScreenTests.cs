/*
 * Drives the main screen end to end through Session: each test starts the app against a fresh
 * server and signs in. It then works the pages on the main thread with Session.Main and reads
 * results back from view models and the logical tree. The tests cover the detail page's three
 * tabs, search filtering that survives a reload, the LocalizableObjectSelected message, the alerts
 * tab, the info tab's PropertyGrid, the navigate command and the back-button quit prompt. UI
 * objects are touched only inside Main callbacks. WaitFor runs on the test thread, so the app
 * keeps working between polls.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using BririTro.Controls;
using BririTro.Messages;
using BririTro.Models;
using BririTro.Views;
using Xamarin.Forms;
using Xunit;

namespace BririTro.Tests
{
    public class MainScreenTests
    {
        [Fact]
        public void The_detail_page_builds_its_tabs_once_and_follows_the_selection()
        {
            // Disposing the session closes popups, stops the server and deletes the settings file,
            // so no state carries over to the next test.
            using var session = new Session();
            session.SignInAndLoad();
            // The tab list is captured once so later checks can compare instances; a tab rebuilt
            // on Appearing would be a new object and fail the equality below.
            var tabs = session.Main(() => session.Detail.Children.ToList());
            Assert.Equal(new[] { typeof(MapPage), typeof(WarningsPage), typeof(LocalizableObjectInfoPage) }, tabs.Select(t => t.GetType()));
            session.Main(() =>
            {
                // Disappearing followed by Appearing replays a return to the page, which must keep
                // the same tab objects rather than recreate them.
                session.Detail.SendDisappearing();
                session.Detail.SendAppearing();
                Assert.Equal(tabs, session.Detail.Children);
                // Making the info tab (index 2) current sets up the check of which tab a selection
                // leaves in front.
                session.Detail.CurrentPage = tabs[2];
            });

            // Van 12 has no pin on the map (the map tests only pin Valve 3 and Truck 7), and
            // selecting it keeps the info tab current.
            session.Select("Van 12");
            session.Main(() => Assert.Same(tabs[2], session.Detail.CurrentPage));
            // Valve 3 has a position, and selecting it brings the map tab (index 0) forward and
            // puts the vehicle's name in the title.
            session.Select("Valve 3");
            session.Main(() =>
            {
                Assert.Same(tabs[0], session.Detail.CurrentPage);
                Assert.Equal("Valve 3", session.Detail.Title);
                // Running SelectedCommand with a null parameter puts the app name back as the
                // title.
                session.List.ViewModel.SelectedCommand.Execute(null);
                Assert.Equal("BririTro", session.Detail.Title);
            });
        }

        [Fact]
        public void The_search_bar_filters_the_list_and_a_reload_keeps_the_filter()
        {
            using var session = new Session();
            session.SignInAndLoad();
            // The lambda is re-evaluated on each call, so it always reads the collection as
            // currently filtered.
            var names = new Func<IEnumerable<string>>(() => session.List.ViewModel.LocalizableObjects.Select(v => v.Name));
            session.Main(() =>
            {
                var searchBar = Session.Find<SearchBar>(session.List).Single();
                // "VAL" keeps Valve 3 but drops Van 12 and Truck 7, so matching ignores case.
                searchBar.Text = "VAL";
                Assert.Equal(new[] { "Valve 3" }, names());
                searchBar.Text = "";
                // An empty search text brings all three vehicles back.
                Assert.Equal(3, names().Count());
                // "va" is left in the bar so the reload below can show whether the filter
                // survives.
                searchBar.Text = "va";
            });
            // The fetch is started on the main thread; WaitFor then polls
            // IsFetchingLocalizableObjects from the test thread until it clears.
            session.Main(() => session.App.FetchLocalizableObjects());
            session.WaitFor(() => !session.App.IsFetchingLocalizableObjects);
            // Only the two "va" matches remain after the reload, so the search text is applied
            // again to the new data.
            session.Main(() => Assert.Equal(new[] { "Valve 3", "Van 12" }, names()));
        }

        [Fact]
        public void Selecting_a_row_sends_the_vehicle_and_a_reload_swaps_it_only_for_a_later_event()
        {
            using var session = new Session();
            session.SignInAndLoad();
            LocalizableObject sent = null;
            // The handler records the vehicle carried by each message from
            // LocalizableObjectListViewModel, with this test as the subscriber.
            MessagingCenterEx.Subscribe<ViewModels.LocalizableObjectListViewModel, LocalizableObjectSelected>(this, (sender, args) => sent = args.LocalizableObject);
            session.Select("Valve 3");
            var selected = session.Main(() => session.List.ViewModel.SelectedLocalizableObject);
            // Assert.Same shows the message carries the selected instance itself, not a copy.
            Assert.Same(selected, sent);

            session.Main(() => session.App.FetchLocalizableObjects());
            session.WaitFor(() => !session.App.IsFetchingLocalizableObjects);
            // A reload from an unchanged server keeps the very same selected instance.
            session.Main(() => Assert.Same(selected, session.List.ViewModel.SelectedLocalizableObject));

            // A server started later gives the same vehicles later events.
            var url = session.ServerUrl;
            // The server is restarted on the URL it had, because the app's base address was built
            // from ServerUrl when the session started.
            session.Server.StopAsync().Wait();
            session.StartServer(url: url);
            session.Main(() => session.App.FetchLocalizableObjects());
            // The wait ends only once the selection is a different instance; the next check
            // confirms it still has the old ServerId.
            session.WaitFor(() => session.List.ViewModel.SelectedLocalizableObject != selected);
            session.Main(() => Assert.Equal(selected.ServerId, session.List.ViewModel.SelectedLocalizableObject.ServerId));
        }

        [Fact]
        public void The_alerts_tab_lists_the_alerts_and_selects_the_vehicle_of_one()
        {
            using var session = new Session();
            session.SignInAndLoad();
            session.Main(() =>
            {
                var page = session.Tab<WarningsPage>();
                var listView = Session.Find<ListView>(page).Single();
                // ItemsSource is read back as Warning objects so the rows can be checked in
                // display order.
                var warnings = listView.ItemsSource.Cast<Warning>().ToList();
                Assert.Equal(new[] { "Valve 3:Door open", "Truck 7:Low battery" }, warnings.Select(w => $"{w.DeviceName}:{w.Description}"));
                // The first label shows LastUpdate's default ToString text, and the next check
                // confirms a real time was recorded, not DateTime.MinValue.
                Assert.Equal(page.ViewModel.LastUpdate.ToString(), Session.Find<Label>(page).First().Text);
                Assert.NotEqual(DateTime.MinValue, page.ViewModel.LastUpdate);

                // IsRefreshing follows App.IsFetchingWarnings at once, both when it turns true and
                // when it turns false, with no wait needed.
                session.App.IsFetchingWarnings = true;
                Assert.True(listView.IsRefreshing);
                session.App.IsFetchingWarnings = false;
                Assert.False(listView.IsRefreshing);

                // Picking the second warning selects the vehicle named in its DeviceName in the
                // list, the detail title and the map view model.
                listView.SelectedItem = warnings[1];
                Assert.Equal("Truck 7", session.List.ViewModel.SelectedLocalizableObject.Name);
                Assert.Equal("Truck 7", session.Detail.Title);
                Assert.Equal("Truck 7", session.Tab<MapPage>().ViewModel.SelectedLocalizableObject.Name);
            });
        }

        /// <summary>
        /// Returns the info grid's label texts in child order, caption then value. The value of row
        /// n sits at index 2n + 1, for example the speed row 6 at index 13.
        /// </summary>
        static string[] InfoValues(Session session) => session.Main(() =>
        {
            var grid = Session.Find<PropertyGrid>(session.Tab<LocalizableObjectInfoPage>()).Single();
            return grid.Children.OfType<Label>().Select(l => l.Text).ToArray();
        });

        [Fact]
        public void The_info_tab_shows_the_selected_vehicle_and_updates_in_place()
        {
            using var session = new Session();
            session.SignInAndLoad();
            session.Select("Valve 3");
            var vehicle = session.Main(() => session.List.ViewModel.SelectedLocalizableObject);
            var values = InfoValues(session);
            Assert.Equal(new[]
            {
                "Name", "Valve 3", "Plate", "AB123CD", "Driver", "Marco Verdi", "Event date", vehicle.LastEvent.EventDate.ToString(),
                "Position date", vehicle.LastEvent.PositionDate.ToString(), "Address", "Via Milano, Cologno Monzese",
                "Speed", "45 Km/h", "Status", "Moving", "Temperature", "4.50 °C"
            }, values);

            // The label objects are kept so that, after another selection, the test can show the
            // same labels were reused.
            var labels = session.Main(() => Session.Find<Label>(session.Tab<LocalizableObjectInfoPage>()).ToList());
            session.Select("Truck 7");
            // Equal label lists after a new selection mean the grid updates its existing labels in
            // place rather than rebuilding them.
            Assert.Equal(labels, session.Main(() => Session.Find<Label>(session.Tab<LocalizableObjectInfoPage>()).ToList()));
            values = InfoValues(session);
            // Indices 1, 13 and 17 are the values of the name, speed and temperature rows (rows 0,
            // 6 and 8); Truck 7 has an empty temperature.
            Assert.Equal(new[] { "Truck 7", "0 Km/h", "" }, new[] { values[1], values[13], values[17] });
        }

        [Fact]
        public void Navigate_to_location_opens_the_last_position_of_a_located_vehicle_only()
        {
            using var session = new Session();
            session.SignInAndLoad();
            session.Main(() =>
            {
                var command = session.Tab<LocalizableObjectInfoPage>().ViewModel.NavigateToLocation;
                // Van 12 has no position, so this call sends nothing to the host; only the Valve 3
                // call below produces an "open" line.
                command.Execute(session.App.GetLocalizationObject("Van 12"));
                command.Execute(session.App.GetLocalizationObject("Valve 3"));
            });
            // Host.Output collects the host's log lines; exactly one line mentioning "open" must
            // appear, with Valve 3's coordinates in a geo: URI.
            Assert.Equal(new[] { "ActivityManager: open geo:45.51,9.26" }, session.Host.Output.Where(l => l.Contains("open")));
        }

        [Fact]
        public void Property_grid_rows_added_by_code_are_bound()
        {
            using var session = new Session();
            session.Main(() =>
            {
                var grid = new PropertyGrid { BindingContext = new Warning { DeviceName = "Valve 3", Description = "Door open" } };
                // Each AddRow puts a caption label and a value label bound to the named property
                // into the next grid row.
                grid.AddRow("Device", "DeviceName");
                grid.AddRow("Alert", "Description", stringFormat: "({0})");
                // stringFormat wraps the bound value, so "Door open" is shown as "(Door open)".
                Assert.Equal(new[] { "Device", "Valve 3", "Alert", "(Door open)" }, grid.Children.Cast<Label>().Select(l => l.Text));
                // Both labels of a call share a row: the first call fills row 0, the second row 1.
                Assert.Equal(new[] { 0, 0, 1, 1 }, grid.Children.Select(Grid.GetRow));
                // Children[2] is the second row's caption label, which takes the grid's
                // CaptionStyle.
                Assert.Same(grid.CaptionStyle, ((Label)grid.Children[2]).Style);
            });
        }

        [Fact]
        public void Back_asks_before_quitting()
        {
            using var session = new Session();
            session.SignInAndLoad();
            // The first back press shows a quit prompt instead of leaving.
            session.Host.PressBack(session.Activity);
            var alert = session.WaitForAlert("Alert");
            Assert.Equal(new[] { "Do you want to quit?", "Yes", "No" }, new[] { alert.Message, alert.Accept, alert.Cancel });
            // Answering No leaves the app running.
            session.Answer(alert, false);
            session.Host.PressBack(session.Activity);
            session.Answer(session.WaitForAlert("Alert"), true);
            // Answering Yes does not finish the activity by itself; the next check shows the
            // following back press does, without another prompt.
            Assert.False(session.Activity.IsFinishing);
            session.Host.PressBack(session.Activity);
            Assert.True(session.Activity.IsFinishing);
        }
    }
}
