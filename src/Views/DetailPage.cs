/*
 * A tabbed page that holds a map, a warnings and an object info tab, and reacts when the object
 * list view model publishes a selected object. The three tabs are created on the first appearance
 * and then reused. Each appearance adds them to the tabs and each disappearance removes them.
 */
using BririTro.Messages;
using BririTro.ViewModels;
using Plugin.Settings;
using Plugin.Settings.Abstractions;
using Xamarin.Forms;

namespace BririTro.Views
{
    public class DetailPage : TabbedPage
    {

        private Page _mapPage;
        private WarningsPage _warningsPage;
        private LocalizableObjectInfoPage _localizableObjectInfoPage;

        public DetailPage()
        {

            Title = "BririTro";

            MessagingCenterEx.Subscribe<LocalizableObjectListViewModel, LocalizableObjectSelected>(this, (s, o) =>
            {
                // Only a selected object that has a last event moves to the map tab; a null object
                // or a missing event leaves the current tab.
                if (o.LocalizableObject?.LastEvent != null)
                {
                    CurrentPage = _mapPage;
                }
            });


            MessagingCenterEx.Subscribe<LocalizableObjectListViewModel, LocalizableObjectSelected>(this,
                (sender, args) =>
                {
                    // A null object or name falls back to the starting title.
                    Title = args.LocalizableObject?.Name ?? "BririTro";
                });
        }

        
        protected override void OnAppearing()
        {
            base.OnAppearing();

            if (_mapPage == null)
            {
                _mapPage = new MapPage();
            }

            if (_warningsPage == null)
            {
                _warningsPage = new WarningsPage();
            }

            if (_localizableObjectInfoPage == null)
            {
                _localizableObjectInfoPage = new LocalizableObjectInfoPage();
            }



            // This runs on every appearance, so clearing Children in OnDisappearing keeps the tabs
            // from being added twice.
            Children.Add(_mapPage);
            Children.Add(_warningsPage);
            Children.Add(_localizableObjectInfoPage);
        }

        protected override void OnDisappearing()
        {
            Children.Clear();
        }
    }
}
