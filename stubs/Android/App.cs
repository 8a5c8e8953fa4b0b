// Stand-in for Android.App, Android.App.Assist, Android.Content(.PM, .Res) and Android.Util: the
// activity and its lifecycle, voice interaction, assist content, display metrics and the log.
using System;
using System.Collections.Generic;
using Android.App.Assist;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Runtime;
using Android.Util;

namespace Android.Content
{
    public abstract class Context
    {
        public Res.Resources Resources { get; } = Res.Resources.System;
    }

    public class ContextWrapper : Context
    {
    }
}

namespace Android.Content.Res
{
    public class Resources
    {
        /// <summary>
        /// The device's display: 1080x1920 px at density 3.0 unless a test sets other values.
        /// </summary>
        public static Resources System { get; } = new Resources();

        public DisplayMetrics DisplayMetrics { get; } = new DisplayMetrics { WidthPixels = 1080, HeightPixels = 1920, Density = 3f };
    }
}

namespace Android.Content.PM
{
    [Flags]
    public enum ConfigChanges
    {
        Orientation = 0x80,
        ScreenSize = 0x400
    }

    public enum Permission
    {
        Denied = -1,
        Granted = 0
    }
}

namespace Android.Util
{
    public class DisplayMetrics
    {
        public int WidthPixels { get; set; }
        public int HeightPixels { get; set; }
        public float Density { get; set; }
    }

    /// <summary>
    /// Android's log: each line is printed, and handed to whoever listens (the tests).
    /// </summary>
    public static class Log
    {
        public static event Action<string> Written;

        public static void Info(string tag, string message)
        {
            var line = $"{tag}: {message}";
            Console.WriteLine(line);
            Written?.Invoke(line);
        }
    }
}

namespace Android.App.Assist
{
    public class AssistContent
    {
        public string StructuredData { get; set; }
    }
}

namespace Android.App
{
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ActivityAttribute : Attribute
    {
        public string Label { get; set; }
        public string Icon { get; set; }
        public bool MainLauncher { get; set; }
        public string Name { get; set; }
        public ConfigChanges ConfigurationChanges { get; set; }
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed class IntentFilterAttribute : Attribute
    {
        public IntentFilterAttribute(string[] actions)
        {
            Actions = actions;
        }

        public string[] Actions { get; }
        public string[] Categories { get; set; }
    }

    /// <summary>
    /// The application's own context, as Application.Context hands it out.
    /// </summary>
    public class Application : ContextWrapper
    {
        public static Context Context { get; } = new Application();
    }

    public class Activity : ContextWrapper
    {
        public bool IsFinishing { get; private set; }

        public VoiceInteractor VoiceInteractor { get; private set; }

        /// <summary>
        /// True when Android started the activity for a voice interaction session.
        /// </summary>
        public bool IsVoiceInteraction => VoiceInteractor != null;

        protected virtual void OnCreate(Bundle savedInstanceState)
        {
        }

        protected virtual void OnResume()
        {
        }

        protected virtual void OnDestroy()
        {
        }

        public virtual void OnBackPressed() => Finish();

        public virtual void OnRequestPermissionsResult(int requestCode, string[] permissions, [GeneratedEnum] Permission[] grantResults)
        {
        }

        public virtual void OnProvideAssistContent(AssistContent outContent)
        {
        }

        /// <summary>
        /// Here OnDestroy runs at once, inside Finish, and OnPause and OnStop are never called,
        /// unlike Android, which finishes the activity later through its lifecycle; a second call
        /// does nothing.
        /// </summary>
        public void Finish()
        {
            if (IsFinishing)
                return;
            IsFinishing = true;
            OnDestroy();
            Log.Info("ActivityManager", $"{GetType().Name} finished");
        }

        internal void PerformCreate(VoiceInteractor voiceInteractor)
        {
            if (voiceInteractor != null)
            {
                VoiceInteractor = voiceInteractor;
                voiceInteractor.Activity = this;
            }
            OnCreate(null);
        }

        internal void PerformResume() => OnResume();
    }

    /// <summary>
    /// The voice interaction session's side of an activity: requests submitted to it stay active
    /// until the session (a test) answers or cancels them.
    /// </summary>
    public class VoiceInteractor
    {
        readonly List<Request> _activeRequests = new List<Request>();

        internal Activity Activity { get; set; }

        /// <summary>
        /// Always returns true and never sends the request anywhere; unlike Android, it stays in
        /// the active list until OnCancel or OnConfirmationResult removes it.
        /// </summary>
        public bool SubmitRequest(Request request)
        {
            request.Interactor = this;
            _activeRequests.Add(request);
            Log.Info("VoiceInteractor", $"{request.GetType().Name}: {request}");
            return true;
        }

        public Request[] GetActiveRequests() => _activeRequests.ToArray();

        public class Prompt
        {
            readonly string _visualPrompt;

            public Prompt(string visualPrompt)
            {
                _visualPrompt = visualPrompt;
            }

            public override string ToString() => _visualPrompt;
        }

        public abstract class Request
        {
            internal VoiceInteractor Interactor { get; set; }

            /// <summary>
            /// The activity the request was submitted through.
            /// </summary>
            public Activity Activity => Interactor?.Activity;

            public virtual void OnCancel() => Interactor._activeRequests.Remove(this);
        }

        public class ConfirmationRequest : Request
        {
            /// <summary>
            /// The extras are ignored in this stub.
            /// </summary>
            public ConfirmationRequest(Prompt prompt, Bundle extras)
            {
                Prompt = prompt;
            }

            public Prompt Prompt { get; }

            public virtual void OnConfirmationResult(bool confirmed, Bundle result) => Interactor._activeRequests.Remove(this);

            public override string ToString() => Prompt?.ToString();
        }

        public class PickOptionRequest : Request
        {
            public class Option
            {
                readonly List<string> _synonyms = new List<string>();

                /// <summary>
                /// The label and index are ignored in this stub, unlike Android, where the option
                /// keeps them for the session to show and report.
                /// </summary>
                public Option(string label, int index)
                {
                }

                public Option AddSynonym(string synonym)
                {
                    _synonyms.Add(synonym);
                    return this;
                }
            }
        }
    }
}
