/*
 * Tests for signing in and fetching data. Each test builds its own Session, signs in through the
 * login page, and checks the saved login fields, messages, alerts, view model state or fetched
 * vehicle names. Reads and actions on pages go through session.Main. Subscriptions to
 * MessagingCenterEx are made before the sign-in, so the messages it sends are counted.
 */
using System.IO;
using System.Linq;
using BririTro.Messages;
using BririTro.Models;
using BririTro.ViewModels;
using BririTro.Views;
using Xamarin.Forms;
using Xunit;

namespace BririTro.Tests
{
    public class SignInTests
    {
        /// <summary>
        /// Collects, on the main thread, the text of each Entry on the login page in the order Find
        /// yields them, then adds the single Switch state as "True" or "False" from bool.ToString.
        /// </summary>
        static string[] LoginTexts(Session session) => session.Main(() =>
        {
            var page = (LoginPage)session.App.MainPage;
            return Session.Find<Entry>(page).Select(e => e.Text).Append(Session.Find<Switch>(page).Single().IsToggled.ToString()).ToArray();
        });

        [Fact]
        public void A_restart_shows_what_the_last_sign_in_saved()
        {
            using var session = new Session();
            session.SignInAndLoad();
            session.Start();
            // The expected order is user name, password, the third entry ("north"), then the
            // remember switch.
            Assert.Equal(new[] { "anna", "anna-pass", "north", "True" }, LoginTexts(session));
        }

        [Fact]
        public void Sign_in_without_remembering_stores_an_empty_password()
        {
            using var session = new Session();
            session.SignIn(storePassword: false);
            // Waiting for MainPage before Start means the sign-in has finished before the login
            // fields are read again.
            session.WaitFor(() => session.App.MainPage is MainPage);
            session.Start();
            // With storePassword false, the password entry comes back empty and the switch comes
            // back off.
            Assert.Equal(new[] { "anna", "", "north", "False" }, LoginTexts(session));
        }

        [Fact]
        public void Sign_in_puts_the_main_page_in_place_and_sends_the_token()
        {
            using var session = new Session();
            AuthenticationToken token = null;
            // The handler keeps the token from the AuthenticationPerformed message that
            // LoginViewModel sends; it stays null if no message arrives.
            MessagingCenterEx.Subscribe<LoginViewModel, AuthenticationPerformed>(this, (sender, args) => token = args.AuthenticationToken);
            session.SignInAndLoad();
            Assert.Equal(1, token.UserId);
            Assert.Equal("Anna Rossi", token.DisplayName);
            Assert.True(token.IsAdmin);
        }

        [Fact]
        public void An_empty_password_gives_a_validation_error_and_sends_nothing()
        {
            using var session = new Session();
            session.SignIn(password: "");
            Assert.Equal("Username and Password are required", session.WaitForAlert("Validation Error").Message);
            // The missing settings file shows that nothing was saved after the validation error.
            Assert.False(File.Exists(session.SettingsFile));
        }

        [Fact]
        public void A_wrong_password_gives_the_server_reason_and_the_login_page_stays()
        {
            using var session = new Session();
            session.SignIn(password: "wrong");
            var alert = session.WaitForAlert("Login Error");
            Assert.Equal("Wrong domain, user name or password", alert.Message);
            // The alert is answered before the view model is checked.
            session.Answer(alert, true);
            session.Main(() =>
            {
                var viewModel = Assert.IsType<LoginPage>(session.App.MainPage).ViewModel;
                Assert.False(viewModel.IsBusy);
                // IsBusy false and CanExecute true show that the login command can run again.
                Assert.True(viewModel.LoginCommand.CanExecute(null));
            });
        }

        [Fact]
        public void A_server_that_does_not_answer_gives_a_login_error()
        {
            using var session = new Session();
            // The server is stopped before sign-in, so the authentication request cannot succeed.
            session.Server.StopAsync().Wait();
            session.SignIn();
            var alert = session.WaitForAlert("Login Error");
            Assert.StartsWith("Authenticate Unexpected Internal Error:", alert.Message);
            session.Answer(alert, true);
            session.Main(() => Assert.False(((LoginPage)session.App.MainPage).ViewModel.IsBusy));
        }

        [Fact]
        public void The_list_holds_only_the_vehicles_of_the_user()
        {
            using var session = new Session();
            session.SignInAndLoad("south", "bruno", "bruno-pass");
            session.Main(() => Assert.Equal(new[] { "Bus 5" }, session.List.ViewModel.LocalizableObjects.Select(v => v.Name)));
        }

        [Fact]
        public void The_timers_fetch_again()
        {
            using var session = new Session();
            int vehicleLoads = 0, warningLoads = 0;
            MessagingCenterEx.Subscribe<App, LocalizableObjectsLoaded>(this, (sender, args) => vehicleLoads++);
            MessagingCenterEx.Subscribe<App, WarningsLoaded>(this, (sender, args) => warningLoads++);
            // These are static fields, so the 100 ms intervals stay set for any later code in the
            // same process.
            App.TIMER_FETCH_LOCALIZABLE_OBJECTS = App.TIMER_FETCH_WARNINGS = System.TimeSpan.FromMilliseconds(100);
            session.SignInAndLoad();
            // Three loads of each kind need repeated timer runs, not only the fetch made at
            // sign-in.
            session.WaitFor(() => vehicleLoads >= 3 && warningLoads >= 3);
            session.Main(() => Assert.Equal(new[] { "Valve 3", "Truck 7", "Van 12" }, session.App.LocalizableObjects.Select(v => v.Name)));
        }

        [Fact]
        public void A_fetch_while_one_runs_is_skipped_and_a_failed_one_lets_the_next_run()
        {
            using var session = new Session();
            int loads = 0;
            MessagingCenterEx.Subscribe<App, LocalizableObjectsLoaded>(this, (sender, args) => loads++);
            session.SignInAndLoad();
            session.WaitFor(() => loads == 1);
            session.Main(() =>
            {
                // With the flag set, FetchLocalizableObjects returns an already completed task and
                // loads stays at 1, so the call is skipped; the flag is then cleared.
                session.App.IsFetchingLocalizableObjects = true;
                Assert.True(session.App.FetchLocalizableObjects().IsCompleted);
                session.App.IsFetchingLocalizableObjects = false;
            });
            Assert.Equal(1, loads);

            // The URL is kept so the server can be started again at the same address.
            var url = session.ServerUrl;
            session.Server.StopAsync().Wait();
            session.Main(() => session.App.FetchLocalizableObjects());
            session.Answer(session.WaitForAlert("Localizable Objects Loading Error"), true);
            session.WaitFor(() => !session.App.IsFetchingLocalizableObjects);
            // After the failed fetch, suggestions still come from the earlier list: "va" matches
            // "Valve 3" and "Van 12" but not "Truck 7", so the match ignores case.
            session.Main(() => Assert.Equal(new[] { "Valve 3", "Van 12" }, session.App.SuggestLocalizationObjects("va").Select(v => v.Name)));
            session.StartServer(url: url);
            session.Main(() => session.List.ViewModel.RefreshCommand.Execute(null));
            // The refresh brings the second load, and IsBusy going false ends the refresh.
            session.WaitFor(() => loads == 2 && !session.List.ViewModel.IsBusy);
        }
    }
}
