/*
 * Launcher activity of the Android app. It initializes the popup, Forms and maps libraries,
 * records the screen size in device-independent units along with the device id, then loads the
 * shared App. Permission results are forwarded to the permissions plugin, and a nested
 * confirmation request handles a voice prompt's answer.
 */
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Runtime;
using Plugin.Permissions;
using Xamarin;
using static Android.App.VoiceInteractor;
using Xamarin.Forms.Platform.Android;
using Rg.Plugins.Popup;

namespace BririTro.Droid
{
    [Activity(Label = "BririTro", Icon = "@mipmap/icon", MainLauncher = true, Name = "com.example.BririTro.MainActivity", ConfigurationChanges = ConfigChanges.Orientation | ConfigChanges.ScreenSize)]
    [IntentFilter(new[] { "android.intent.action.VOICE_COMMAND" }, Categories = new[] { "android.intent.category.VOICE", "android.intent.category.DEFAULT" })]
    public class MainActivity : FormsApplicationActivity
    {
        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);

            Popup.Init(this, bundle);
            // Forms must be initialized before the maps library and before any Forms object such
            // as App is created.
            global::Xamarin.Forms.Forms.Init(this, bundle);
            global::Xamarin.FormsMaps.Init(this, bundle);
            // Sets the device identifier that sign-in and every fetch send.
            Components.CommonEnvironment.Setup(new Xamarin.Forms.Size(Resources.DisplayMetrics.WidthPixels / Resources.DisplayMetrics.Density, Resources.DisplayMetrics.HeightPixels / Resources.DisplayMetrics.Density), () => { });
            // Comes after Setup, so CommonEnvironment's values are already set when App is
            // constructed.
            LoadApplication(new App());
        }

        public override void OnRequestPermissionsResult(int requestCode, string[] permissions, [GeneratedEnum] Android.Content.PM.Permission[] grantResults)
        {
            base.OnRequestPermissionsResult(requestCode, permissions, grantResults);
            // Forwarding lets the permissions plugin complete its pending permission requests.
            PermissionsImplementation.Current.OnRequestPermissionsResult(requestCode, permissions, grantResults);
        }

        // A voice confirmation request with no extras; a confirmed answer puts the result bundle
        // on a pooled Message, a cancelled one ends the activity.
        private class ConfirmOpenRequest : ConfirmationRequest
        {
            public ConfirmOpenRequest(Prompt prompt) : base(prompt, null)
            {
            }

            public override void OnConfirmationResult(bool confirmed, Bundle result)
            {
                base.OnConfirmationResult(confirmed, result);
                if (confirmed)
                {
                    Android.OS.Message.Obtain().Obj = result;
                }
            }

            public override void OnCancel()
            {
                base.OnCancel();

                // Activity is the one the request was submitted from, so cancelling the prompt
                // closes it.
                Activity.Finish();
            }
        }
    }
}
