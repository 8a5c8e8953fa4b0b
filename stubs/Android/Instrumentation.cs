// Stand-in for what Android itself does around the app, used by the launcher and the tests: a new
// process with its main thread, starting activities, Back, assist requests, and waiting on the
// main thread.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Reflection;
using System.Threading;
using Android.App.Assist;
using Android.OS;
using Android.Util;
using Xamarin.Forms;

namespace Android.App
{
    public class Instrumentation : IDisposable
    {
        readonly List<Activity> _activities = new List<Activity>();

        public Instrumentation()
        {
            // A new process: no subscriber of an earlier one hears its messages.
            typeof(MessagingCenter).GetMethod("ClearSubscribers", BindingFlags.NonPublic | BindingFlags.Static).Invoke(null, null);
            Looper = Looper.PrepareMainLooper();
            Log.Written += OnLog;
        }

        public Looper Looper { get; }

        /// <summary>
        /// Every line logged since this process started.
        /// </summary>
        public List<string> Output { get; } = new List<string>();

        void OnLog(string line)
        {
            lock (Output)
                Output.Add(line);
        }

        /// <summary>
        /// Creates the activity on the main thread and runs OnCreate and OnResume; with a voice
        /// interactor it is started as a voice interaction.
        /// </summary>
        public TActivity StartActivity<TActivity>(VoiceInteractor voiceInteractor = null) where TActivity : Activity, new() =>
            RunOnMainSync(() =>
            {
                var activity = new TActivity();
                _activities.Add(activity);
                activity.PerformCreate(voiceInteractor);
                activity.PerformResume();
                return activity;
            });

        public T RunOnMainSync<T>(Func<T> func) => Looper.Run(func);

        public void RunOnMainSync(Action action) => Looper.Run(() => { action(); return 0; });

        /// <summary>
        /// Waits until the condition, checked on the main thread, holds.
        /// </summary>
        public void WaitFor(Func<bool> condition, int timeoutMilliseconds = 15000)
        {
            var watch = Stopwatch.StartNew();
            while (!RunOnMainSync(condition))
            {
                if (watch.ElapsedMilliseconds > timeoutMilliseconds)
                    throw new TimeoutException("The condition did not hold in time.");
                Thread.Sleep(20);
            }
        }

        public void PressBack(Activity activity) => RunOnMainSync(activity.OnBackPressed);

        public AssistContent RequestAssistContent(Activity activity) => RunOnMainSync(() =>
        {
            var content = new AssistContent();
            activity.OnProvideAssistContent(content);
            return content;
        });

        public void Dispose()
        {
            RunOnMainSync(() => _activities.ForEach(activity => activity.Finish()));
            Log.Written -= OnLog;
            Looper.Quit();
        }
    }
}
