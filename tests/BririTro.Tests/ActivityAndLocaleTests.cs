using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.Json;
using Android.App;
using Android.Content.PM;
using Android.OS;
using BririTro.Components;
using BririTro.Droid;
using BririTro.Translations;
using BririTro.Views;
using Plugin.Permissions;
using Plugin.Settings;
using Xamarin.Forms;
using Xunit;
using static Android.App.VoiceInteractor;

namespace BririTro.Tests
{
    public class ActivityAndLocaleTests
    {
        [Fact]
        public void The_voice_activity_sets_up_the_environment_and_asks_when()
        {
            using var host = new Instrumentation();
            var metrics = Android.Content.Res.Resources.System.DisplayMetrics;
            metrics.Density = 2f;
            var activity = host.StartActivity<TestActivity>(new VoiceInteractor());
            // The density changes to 3 only after the activity has started, so the assertion below
            // checks that ScreenSize keeps the value taken at start, with density 2.
            metrics.Density = 3f;
            Assert.Equal(new Size(540, 960), CommonEnvironment.ScreenSize);
            Assert.False(string.IsNullOrEmpty(CommonEnvironment.DeviceIdentifier));

            // Single() needs exactly one active request, and the cast needs it to be a
            // confirmation request.
            var request = (ConfirmationRequest)activity.VoiceInteractor.GetActiveRequests().Single();
            Assert.Equal("Quando?", request.Prompt.ToString());
            // Confirming on the main thread must clear the request and leave the activity running.
            // Cancelling, as below, must instead make the activity finish.
            host.RunOnMainSync(() => request.OnConfirmationResult(true, new Bundle()));
            Assert.Empty(activity.VoiceInteractor.GetActiveRequests());
            Assert.False(activity.IsFinishing);

            var cancelled = host.StartActivity<TestActivity>(new VoiceInteractor());
            host.RunOnMainSync(() => cancelled.VoiceInteractor.GetActiveRequests().Single().OnCancel());
            Assert.True(cancelled.IsFinishing);

            // This third start has no VoiceInteractor, and only two of the three starts had one.
            // The output must hold exactly two lines that start with "VoiceInteractor", so this
            // start must write none.
            host.StartActivity<TestActivity>();
            Assert.Equal(2, host.Output.Count(l => l.StartsWith("VoiceInteractor")));
        }

        [Fact]
        public void The_voice_activity_gives_its_assist_content_as_json()
        {
            using var host = new Instrumentation();
            var activity = host.StartActivity<TestActivity>();
            var json = JsonDocument.Parse(host.RequestAssistContent(activity).StructuredData).RootElement;
            Assert.Equal("MusicRecording", json.GetProperty("@type").GetString());
            Assert.Equal("https://example.com/music/recording", json.GetProperty("@id").GetString());
            Assert.Equal("Album Title", json.GetProperty("name").GetString());
        }

        [Fact]
        public void Both_activities_hand_permission_results_on()
        {
            using var session = new Session();
            var voice = session.Host.StartActivity<TestActivity>();
            session.Main(() =>
            {
                // The results from the main activity and from the voice activity go to the single
                // PermissionsImplementation.Current. That stub keys results by permission name
                // only, so the request codes 1 and 2 play no part in the lookups below.
                session.Activity.OnRequestPermissionsResult(1, new[] { "android.permission.ACCESS_FINE_LOCATION" }, new[] { Permission.Granted });
                voice.OnRequestPermissionsResult(2, new[] { "android.permission.RECORD_AUDIO" }, new[] { Permission.Denied });
            });
            Assert.Equal(Permission.Granted, PermissionsImplementation.Current.GetResult("android.permission.ACCESS_FINE_LOCATION"));
            Assert.Equal(Permission.Denied, PermissionsImplementation.Current.GetResult("android.permission.RECORD_AUDIO"));
        }

        [Fact]
        public void The_app_takes_the_device_culture_and_translates_with_it()
        {
            // This is a process-wide default, set before the session starts. The finally block
            // resets it to null so that later tests do not inherit it.
            CultureInfo.DefaultThreadCurrentCulture = new CultureInfo("it-IT");
            try
            {
                using var session = new Session();
                session.Main(() =>
                {
                    Assert.Equal("it-IT", AppResources.Culture.Name);
                    Assert.Equal("it-IT", CultureInfo.CurrentCulture.Name);
                    Assert.Equal("it-IT", CultureInfo.CurrentUICulture.Name);
                    Assert.Equal("Search", "Search".Translate());
                    // A key with no translation gives null, not the key itself.
                    Assert.Null("Unknown".Translate());
                    var popup = new ViewHistoryDateRangePopup(null);
                    // Skip(1) passes over the popup's first label; the next two must read From and
                    // To.
                    Assert.Equal(new[] { "From", "To" }, Session.Find<Label>(popup).Skip(1).Select(l => l.Text));
                    Assert.Equal("View History", Session.Find<Button>(popup).Single().Text);
                });
            }
            finally
            {
                CultureInfo.DefaultThreadCurrentCulture = null;
            }
        }

        [Fact]
        public void A_data_holder_with_a_key_keeps_its_values()
        {
            // GetTempFileName creates the file. Deleting it leaves a fresh path with no file, so
            // the settings stub starts from an empty set of values.
            CrossSettings.FilePath = Path.GetTempFileName();
            File.Delete(CrossSettings.FilePath);
            new DataHolder("holder") { String = "text", Number = 2.5, Boolean = true };
            // A second holder with the same key must read back the values that the first one wrote
            // through the settings.
            var again = new DataHolder("holder");
            Assert.Equal(("text", 2.5, true), (again.String, again.Number, again.Boolean));

            // A holder made without a key starts at "", 0 and false. Writing to it must not reach
            // the "holder" entries, which the next assertion checks.
            var plain = new DataHolder();
            Assert.Equal(("", 0d, false), (plain.String, plain.Number, plain.Boolean));
            plain.String = "other";
            Assert.Equal("text", new DataHolder("holder").String);
            // Null is stored and read back as null, not replaced by the "" default.
            again.String = null;
            Assert.Null(new DataHolder("holder").String);
            // CrossSettings.FilePath still points at this deleted path for the rest of the
            // process.
            File.Delete(CrossSettings.FilePath);
        }
    }
}
