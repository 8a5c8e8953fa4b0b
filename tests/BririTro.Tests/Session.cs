/*
 * Runs the tracking server and starts the app's MainActivity through Instrumentation, then reaches
 * the page graph by casting from Application.Current. The constructor has a fixed order. The
 * settings path comes first, then the server so ServerUrl is known, then the host and the
 * activity, whose start builds the app's authentication URL from ServerUrl. Main runs code
 * synchronously on the host's main thread, WaitFor polls a condition, and Find walks the logical
 * tree. Test parallelization is turned off for the assembly because tests share
 * CrossSettings.FilePath, Application.Current and the popup stack.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Android.App;
using BririTro.Droid;
using BririTro.Views;
using Microsoft.AspNetCore.Builder;
using Plugin.Settings;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace BririTro.Tests
{
    /// <summary>
    /// The app started from MainActivity on the stand-in host, against the server replacement on a
    /// free loopback port, with a settings file of its own.
    /// </summary>
    public sealed class Session : IDisposable
    {
        public Session(string dataFile = null)
        {
            CrossSettings.FilePath = SettingsFile;
            StartServer(dataFile);
            Host = new Instrumentation();
            Start();
        }

        /// <summary>
        /// A new GUID in the name gives each session its own settings file.
        /// </summary>
        public string SettingsFile { get; } = Path.Combine(Path.GetTempPath(), $"BririTro-{Guid.NewGuid():N}.json");
        public WebApplication Server { get; private set; }
        public string ServerUrl { get; private set; }
        public Instrumentation Host { get; }
        public MainActivity Activity { get; private set; }

        public App App => (App)Xamarin.Forms.Application.Current;
        public MainPage MainPage => (MainPage)App.MainPage;
        public LocalizableObjectsPage List => (LocalizableObjectsPage)MainPage.Master;
        public DetailPage Detail => (DetailPage)((NavigationPage)MainPage.Detail).CurrentPage;
        public T Tab<T>() where T : Page => Detail.Children.OfType<T>().Single();

        public void StartServer(string dataFile = null, string url = "http://127.0.0.1:0")
        {
            // The default port 0 lets the OS pick a free port; passing the old URL restarts the
            // server on the same address.
            var args = new List<string> { "--urls", url };
            if (dataFile != null)
                args.AddRange(new[] { "--data", dataFile });
            Server = global::Server.TrackingServer.Create(args.ToArray());
            Server.StartAsync().Wait();
            // Urls is read after StartAsync has finished, so it holds the address actually bound.
            ServerUrl = Server.Urls.First();
        }

        /// <summary>
        /// Starts MainActivity, as Android does, and points the app at the server.
        /// </summary>
        public void Start()
        {
            Activity = Host.StartActivity<MainActivity>();
            // The app's authentication URL joins the server address with the app version.
            Main(() => App.AUTHENTICATION_URL = $"{ServerUrl}/V{App.APP_VERSION}/");
        }

        public T Main<T>(Func<T> func) => Host.RunOnMainSync(func);

        public void Main(Action action) => Host.RunOnMainSync(action);

        public void WaitFor(Func<bool> condition) => Host.WaitFor(condition);

        public static IEnumerable<T> Find<T>(Element root) =>
            ((IElementController)root).LogicalChildren.SelectMany(child => new[] { child }.Concat(Find<Element>(child))).OfType<T>();

        /// <summary>
        /// SendClicked raises the click as a platform tap would, without a renderer.
        /// </summary>
        public static void Click(Button button) => ((IButtonController)button).SendClicked();

        /// <summary>
        /// Types into the login page's entries and clicks Log In.
        /// </summary>
        public void SignIn(string domain = "north", string userName = "anna", string password = "anna-pass", bool? storePassword = null) => Main(() =>
        {
            var page = (LoginPage)App.MainPage;
            // The entries are taken in tree order: user name, password, domain.
            var entries = Find<Entry>(page).ToList();
            entries[0].Text = userName;
            entries[1].Text = password;
            entries[2].Text = domain;
            // A null storePassword leaves the switch as it is.
            if (storePassword.HasValue)
                Find<Switch>(page).Single().IsToggled = storePassword.Value;
            Click(Find<Button>(page).Single());
        });

        /// <summary>
        /// Signs in and waits until the vehicles and alerts are loaded.
        /// </summary>
        public void SignInAndLoad(string domain = "north", string userName = "anna", string password = "anna-pass")
        {
            SignIn(domain, userName, password);
            // The MainPage check comes first, so Tab is not called while the login page is still
            // shown.
            WaitFor(() => App.MainPage is MainPage && App.LocalizableObjects.Count > 0 && Tab<WarningsPage>().ViewModel.Warnings != null);
        }

        /// <summary>
        /// Selects the vehicle's row in the list, as a tap on it does.
        /// </summary>
        public void Select(string name) => Main(() =>
        {
            var listView = Find<ListView>(List).Single();
            listView.SelectedItem = listView.ItemsSource.Cast<Models.LocalizableObject>().Single(v => v.Name == name);
        });

        public AlertArguments WaitForAlert(string title)
        {
            AlertArguments alert = null;
            // The matching alert is stored from inside the condition so it can be returned once
            // the wait ends.
            WaitFor(() => (alert = Activity.OpenAlerts.FirstOrDefault(a => a.Title == title)) != null);
            return alert;
        }

        /// <summary>
        /// SetResult answers the open dialog, which lets the app's code waiting on it continue.
        /// </summary>
        public void Answer(AlertArguments alert, bool accept) => Main(() => alert.SetResult(accept));

        public void Dispose()
        {
            Main(() =>
            {
                // Open popups are closed because PopupNavigation's stack is shared and would
                // otherwise still be open in the next test.
                while (PopupNavigation.Instance.PopupStack.Count > 0)
                    PopupNavigation.Instance.PopAsync();
            });
            // Both fetch intervals are set to two minutes before the host shuts down.
            App.TIMER_FETCH_LOCALIZABLE_OBJECTS = App.TIMER_FETCH_WARNINGS = TimeSpan.FromMinutes(2);
            // The host stops before the server, and the settings file is deleted last, once
            // nothing else uses it.
            Host.Dispose();
            Server.StopAsync().Wait();
            File.Delete(SettingsFile);
        }
    }
}
