/*
 * Tests the app start through Session. The test checks the screen size, that the login page is
 * bound to its view model, the converters, color and style in the application resources, and the
 * host output line that reports the page.
 */
using System.Linq;
using BririTro.Converters;
using BririTro.ViewModels;
using BririTro.Views;
using Xamarin.Forms;
using Xunit;

namespace BririTro.Tests
{
    public class StartTests
    {
        [Fact]
        public void MainActivity_sets_up_the_environment_and_shows_the_login_page_with_the_app_resources()
        {
            var metrics = Android.Content.Res.Resources.System.DisplayMetrics;
            // Density is 4 while the session starts and 3 afterwards; the expected 270 by 480 is
            // the size computed with density 4.
            metrics.Density = 4f;
            using var session = new Session();
            metrics.Density = 3f;
            Assert.Equal(new Size(270, 480), BririTro.Components.CommonEnvironment.ScreenSize);
            session.Main(() =>
            {
                var page = Assert.IsType<LoginPage>(Application.Current.MainPage);
                Assert.Same(page.ViewModel, Assert.IsType<LoginViewModel>(page.BindingContext));
                var resources = Application.Current.Resources;
                Assert.IsType<InvertedBoolean>(resources["cnvInvert"]);
                Assert.IsType<ItemSelectedEventArgsConverter>(resources["cnvItemSelected"]);
                Assert.Equal(Color.FromHex("#256BB0"), resources["blueWay"]);
                // The first Entry uses the same style instance that the resources hold as
                // "suggestedText".
                Assert.Same(resources["suggestedText"], Session.Find<Entry>(page).First().Style);
            });
            Assert.Contains("Platform: LoginPage shown", session.Host.Output);
        }
    }
}
