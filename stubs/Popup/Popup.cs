// Stand-in for the Rg.Plugins.Popup plug-in: popup pages, their scale animation's settings, and
// the popup stack. Drawing and animating popups is the plug-in's renderer and is not rebuilt.
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Android.Content;
using Android.OS;
using Android.Util;
using Rg.Plugins.Popup.Animations;
using Rg.Plugins.Popup.Pages;
using Xamarin.Forms;

namespace Rg.Plugins.Popup
{
    public static class Popup
    {
        /// <summary>
        /// Init does nothing here, where the plug-in sets up its Android platform.
        /// </summary>
        public static void Init(Context context, Bundle bundle)
        {
        }
    }
}

namespace Rg.Plugins.Popup.Animations
{
    public interface IPopupAnimation
    {
    }

    public enum MoveAnimationOptions
    {
        Center,
        Left,
        Right,
        Top,
        Bottom
    }

    public class ScaleAnimation : IPopupAnimation
    {
        public MoveAnimationOptions PositionIn { get; set; }
        public MoveAnimationOptions PositionOut { get; set; }
        public double ScaleIn { get; set; }
        public double ScaleOut { get; set; }
        public uint DurationIn { get; set; }
        public uint DurationOut { get; set; }
        public Easing EasingIn { get; set; }
        public Easing EasingOut { get; set; }
        public bool HasBackgroundAnimation { get; set; }
    }
}

namespace Rg.Plugins.Popup.Pages
{
    public class PopupPage : ContentPage
    {
        public bool CloseWhenBackgroundIsClicked { get; set; }

        public IPopupAnimation Animation { get; set; }
    }
}

namespace Rg.Plugins.Popup.Services
{
    public interface IPopupNavigation
    {
        IReadOnlyList<PopupPage> PopupStack { get; }

        Task PushAsync(PopupPage page, bool animate = true);

        Task PopAsync(bool animate = true);
    }

    public static class PopupNavigation
    {
        public static IPopupNavigation Instance { get; } = new PopupStackNavigation();
    }

    class PopupStackNavigation : IPopupNavigation
    {
        readonly List<PopupPage> _stack = new List<PopupPage>();

        public IReadOnlyList<PopupPage> PopupStack => _stack;

        /// <summary>
        /// This stub ignores animate and completes at once, where the plug-in runs the page's
        /// animation first. The plug-in also throws on a page already on the stack, which this stub
        /// does not check.
        /// </summary>
        public Task PushAsync(PopupPage page, bool animate = true)
        {
            _stack.Add(page);
            page.IsPlatformEnabled = true;
            Log.Info("Popup", $"{page.GetType().Name} pushed");
            page.SendAppearing();
            return Task.CompletedTask;
        }

        public Task PopAsync(bool animate = true)
        {
            if (_stack.Count == 0)
                throw new IndexOutOfRangeException("No Page in PopupStack");
            var page = _stack[_stack.Count - 1];
            _stack.RemoveAt(_stack.Count - 1);
            Log.Info("Popup", $"{page.GetType().Name} popped");
            page.SendDisappearing();
            return Task.CompletedTask;
        }
    }
}
