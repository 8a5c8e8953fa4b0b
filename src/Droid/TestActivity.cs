/*
 * Android activity started by voice commands or search actions. It records screen size and device
 * id but loads no Forms application. On each resume during a voice interaction it submits a spoken
 * confirmation prompt, whose cancel ends the activity. It also supplies structured JSON data when
 * the assistant asks for the screen's content.
 */
using Android.App;
using Android.App.Assist;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Runtime;
using BririTro.Components;
using BririTro.Droid;
using Org.Json;
using Plugin.Permissions;
using Xamarin;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using static Android.App.VoiceInteractor;

namespace BririTro.Droid
{
    [Activity(Label = "Test", Icon = "@mipmap/icon", Name = "com.example.BririTro.Test", ConfigurationChanges = ConfigChanges.Orientation | ConfigChanges.ScreenSize)]
    [IntentFilter(new[] { "android.intent.action.VOICE_COMMAND" }, Categories = new[] { "android.intent.category.VOICE", "android.intent.category.DEFAULT" })]
    [IntentFilter(new[] { "com.google.android.gms.actions.SEARCH_ACTION" }, Categories = new[] { "android.intent.category.DEFAULT" })]
    public class TestActivity : FormsApplicationActivity
    {
        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);

            // Pixels are divided by density to get device-independent units, e.g. 1080 pixels at
            // density 3 give a width of 360.
            CommonEnvironment.Setup(new Xamarin.Forms.Size(Resources.DisplayMetrics.WidthPixels / Resources.DisplayMetrics.Density, Resources.DisplayMetrics.HeightPixels / Resources.DisplayMetrics.Density), () => { });
        }

        public override void OnRequestPermissionsResult(int requestCode, string[] permissions, [GeneratedEnum] Android.Content.PM.Permission[] grantResults)
        {
            base.OnRequestPermissionsResult(requestCode, permissions, grantResults);
            // Forwarding lets the permissions plugin complete its pending permission requests.
            PermissionsImplementation.Current.OnRequestPermissionsResult(requestCode, permissions, grantResults);
        }

        protected override void OnResume()
        {
            base.OnResume();
            // IsVoiceInteraction is true only when the activity was started as part of a voice
            // interaction, so an ordinary launch shows no prompt.
            if (IsVoiceInteraction)
            {
                startVoiceTrigger();
            }
        }

        private void startVoiceTrigger()
        {
            // A pick option whose spoken label and both synonyms map to index 1.
            PickOptionRequest.Option option1 =
            new PickOptionRequest.Option("subito", 1)
                .AddSynonym("ora")
                .AddSynonym("adesso");
            PickOptionRequest.Option[] options = new PickOptionRequest.Option[] { option1 };
            var prompt = new Prompt("Quando?");
            // VoiceInteractor is available here because OnResume calls this only during a voice
            // interaction.
            VoiceInteractor.SubmitRequest(new ConfirmOpenRequest(prompt));
        }

        // Same behaviour as MainActivity's nested request: confirmation puts the result bundle on
        // a pooled Message, cancel finishes the activity.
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

                Activity.Finish();
            }
        }

        // Called when the assistant asks for the current screen's content; the structured data is
        // attached to the AssistContent passed in.
        public override void OnProvideAssistContent(AssistContent outContent)
        {
            base.OnProvideAssistContent(outContent);
            // JSONObject.Put returns the same object, which lets the calls chain.
            var jsonObj = new JSONObject()
                .Put("@type", "MusicRecording")
            .Put("@id", "https://example.com/music/recording")
            .Put("name", "Album Title");

            //The first character must be an open brace
            outContent.StructuredData = jsonObj.ToString();
        }
    }
}
