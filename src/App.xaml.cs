/*
 * Starts the app on a login page, then after a successful login fetches localizable objects and
 * warnings from a remote service and keeps both lists fresh. A LoginViewModel sends an
 * AuthenticationPerformed message, and the handler builds the DataFetcher from the login details.
 * It runs both fetches together and then starts one repeating timer for each. Each fetch method
 * uses its own busy flag, so overlapping calls are skipped. On success it refills a shared list
 * and broadcasts it through MessagingCenterEx; on failure it shows an alert. Static PutValue and
 * GetValue give pages access to the "MainGroup" storage group.
 */
using BririTro.Components;
using BririTro.Converters;
using BririTro.Messages;
using BririTro.Models;
using BririTro.Styles;
using BririTro.Translations;
using BririTro.ViewModels;
using BririTro.Views;
using Xamarin.Forms;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;
using Flurl.Http;
using Flurl.Http.Configuration;
using Newtonsoft.Json;

namespace BririTro
{
    public partial class App : Application
    {
        /// <summary>
        /// Both refresh intervals are two minutes and are read once, when the timers are started
        /// after login.
        /// </summary>
        public static TimeSpan TIMER_FETCH_WARNINGS = TimeSpan.FromMinutes(2);
        public static TimeSpan TIMER_FETCH_LOCALIZABLE_OBJECTS = TimeSpan.FromMinutes(2);

        public const string APP_VERSION = "4";
        /// <summary>
        /// Set in the constructor from APP_VERSION, so it has no value until App has been
        /// constructed.
        /// </summary>
        public static string AUTHENTICATION_URL;

        /// <summary>
        /// Busy guard for FetchWarnings; a call that arrives while it is true does nothing.
        /// </summary>
        private bool _isFetchingWarnings;
        public bool IsFetchingWarnings
        {
            get => _isFetchingWarnings;
            set
            {
                if (!Equals(_isFetchingWarnings, value))
                {
                    _isFetchingWarnings = value;
                    OnPropertyChanged();
                }
            }
        }

        /// <summary>
        /// The same list instance lives for the whole app; fetches clear and refill it rather than
        /// replace it.
        /// </summary>
        private List<LocalizableObject> localizableObjects;

        public List<LocalizableObject> LocalizableObjects => localizableObjects;

        private bool _isFetchingLocalizableObjects;
        public bool IsFetchingLocalizableObjects
        {
            get => _isFetchingLocalizableObjects;
            set
            {
                if (!Equals(_isFetchingLocalizableObjects, value))
                {
                    _isFetchingLocalizableObjects = value;
                    OnPropertyChanged();
                }
            }
        }

        public DataFetcher DataFetcher { get; private set; }

        private readonly StorageGroup storage = Storage.GetGroup("MainGroup");

        private List<Warning> warnings;

        public App()
        {
            InitializeComponent();

            SetupResx();

            AUTHENTICATION_URL = $"https://api.example/V{APP_VERSION}/";

            localizableObjects = new List<LocalizableObject>();

            IsFetchingLocalizableObjects = false;
            warnings = new List<Warning>();
            // Configures JSON for every Flurl call in the process: ISO dates read and kept as UTC,
            // and null members left out of request bodies.
            FlurlHttp.GlobalSettings.JsonSerializer = new NewtonsoftJsonSerializer(new JsonSerializerSettings
            {
                DateFormatHandling = DateFormatHandling.IsoDateFormat,
                DateParseHandling = DateParseHandling.DateTime,
                DateTimeZoneHandling = DateTimeZoneHandling.Utc,
                NullValueHandling = NullValueHandling.Ignore
            });

            // Only this handler assigns DataFetcher, so no fetch can succeed before a login.
            MessagingCenterEx.Subscribe<LoginViewModel, AuthenticationPerformed>(this, async (sender, args) =>
            {
                DataFetcher = new DataFetcher(
                    appVersion: APP_VERSION,
                    deviceIdentifier: CommonEnvironment.DeviceIdentifier,
                    serviceURL: AUTHENTICATION_URL,
                    wayDomain: sender.WayDomain,
                    userId: args.AuthenticationToken.UserId
                );
                // Waits for the first load of both lists before starting the periodic refreshes.
                await Task.WhenAll(FetchLocalizableObjects(), FetchWarnings());

                // Returning true from the callback keeps the timer repeating for as long as the
                // app runs.
                Device.StartTimer(TIMER_FETCH_WARNINGS, () =>
                {
                    try 
                    {
                        FetchWarnings();
                    } 
                    catch (Exception)
                    {

                    }

                    return true;
                });

                Device.StartTimer(TIMER_FETCH_LOCALIZABLE_OBJECTS, () =>
                {
                    try
                    {
                        FetchLocalizableObjects();
                    }
                    catch (Exception)
                    {

                    }

                    return true;
                });
            });

            MainPage = new LoginPage();
        }


        public IEnumerable<LocalizableObject> SuggestLocalizationObjects(string itemToFind)
        {
            // Matches by case-insensitive substring under the current culture; for example "abc"
            // matches "xABCy", because IndexOf returns 1 rather than -1.
            return localizableObjects.Where(l => CultureInfo.CurrentCulture.CompareInfo.IndexOf(l.Name, itemToFind, CompareOptions.IgnoreCase) > -1);
        }

        /// <summary>
        /// Exact, case-insensitive name match; returns null when nothing matches and the first
        /// match when names repeat.
        /// </summary>
        public LocalizableObject GetLocalizationObject(string localizationObjectName) =>
             localizableObjects.Where(l => string.Equals(l.Name, localizationObjectName, StringComparison.CurrentCultureIgnoreCase)).FirstOrDefault();

        protected override void OnStart() { }

        protected override void OnSleep() { }

        protected override void OnResume() { }

        public async Task FetchLocalizableObjects()
        {
            if (!IsFetchingLocalizableObjects)
            {
                try
                {
                    IsFetchingLocalizableObjects = true;

                    // If no login has happened yet, DataFetcher is null; the exception raised here
                    // is caught below and shown as an alert.
                    var result = await DataFetcher.GetLocalizableObjects();
                    if (result.Success)
                    {
                        localizableObjects.Clear();
                        localizableObjects.AddRange(result.Content);
                        // Subscribers receive the shared list itself, so a later refresh also
                        // changes the list they already hold.
                        MessagingCenterEx.Send(this, new LocalizableObjectsLoaded(localizableObjects));
                    } else
                    {
                        await MainPage.DisplayAlert("Localizable Objects Loading Error", result.Reason, "Ok");
                    }

                }
                catch (Exception e)
                {
                    await MainPage.DisplayAlert("Localizable Objects Loading Error", e.Message, "Ok");
                }
                finally
                {
                    // Clears the flag even after a failure, so the next timer tick can try again.
                    IsFetchingLocalizableObjects = false;
                }
            }
        }

        public async Task FetchWarnings()
        {
            if (!IsFetchingWarnings)
            {
                try
                {
                    IsFetchingWarnings = true;

                    var result = await DataFetcher.GetWarnings();
                    if (result.Success)
                    {
                        warnings.Clear();
                        warnings.AddRange(result.Content);
                        MessagingCenterEx.Send(this, new WarningsLoaded(warnings));
                    } else
                    {
                        await MainPage.DisplayAlert("Warnings Loading Error", result.Reason, "Ok");
                    }

                }
                catch (Exception e)
                {
                    await MainPage.DisplayAlert("Warnings Loading Error", e.Message, "Ok");
                }
                finally
                {
                    IsFetchingWarnings = false;
                }
            }
        }

        /// <summary>
        /// The cast needs Application.Current to be this App instance; both accessors go through
        /// the one "MainGroup" storage.
        /// </summary>
        public static void PutValue<T>(string propertyName, T value) => ((App)Current).storage.Put(propertyName, value);

        public static T GetValue<T>(string propertyName, T defaultValue = default(T)) => ((App)Current).storage.Get(propertyName, defaultValue);

        private void SetupResx()
        {
            // Only on iOS and Android is the platform culture fetched and applied to resources and
            // locale; on other platforms the resource culture is left unset.
            if (Device.RuntimePlatform == Device.iOS || Device.RuntimePlatform == Device.Android)
            {
                var ci = DependencyService.Get<ILocalize>().GetCurrentCultureInfo();
                AppResources.Culture = ci;
                DependencyService.Get<ILocalize>().SetLocale(ci);
            }
        }
    }
}
