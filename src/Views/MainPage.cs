/*
 * Root page with the object list as the master pane and a detail page wrapped in a navigation
 * page. On landscape the two panes show side by side. The back button asks for confirmation before
 * quitting.
 */
using System;
using Rg.Plugins.Popup.Pages;
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration;
using BririTro.Behaviours;
using BririTro.Translations;

namespace BririTro.Views
{
    public class MainPage : MasterDetailPage
    {
        LocalizableObjectsPage _masterPage;
        DetailPage _detailPage;
        /// <summary>
        /// Set only by the answer to the quit dialog: true on Yes, false on No.
        /// </summary>
        bool bExit;

        public MainPage()
        {
            this.Title = "BririTro";
            Padding = this.GetDefaultPadding();
            _detailPage = new DetailPage();
            _masterPage = new LocalizableObjectsPage();
            MasterBehavior = MasterBehavior.SplitOnLandscape;
            this.Detail = new NavigationPage(_detailPage);
            this.Master = _masterPage;
        }

        protected override bool OnBackButtonPressed()
          {
            if (bExit)
            {
              return base.OnBackButtonPressed();
            }
            // The dialog is awaited on the main thread after this method has already returned true
            // and consumed the press. So a Yes does not close the app now; the next back press
            // reaches the base handling.
            Device.BeginInvokeOnMainThread(async () => bExit = await this.DisplayAlert(
                AppResources.Alert,
                AppResources.ConfirmQuit,
                AppResources.Yes,
                AppResources.No));
            return true;
          }
    }
}
