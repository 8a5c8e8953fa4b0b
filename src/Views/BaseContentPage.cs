/*
 * Generic base page that creates its own view model, makes it the binding context, gives the view
 * model a reference back to the page, and builds an activity indicator tied to the view model's
 * IsBusy.
 */
using BririTro.Components;
using BririTro.Messages;
using BririTro.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BririTro.Views
{
    public abstract class BaseContentPage<TViewModel> : ContentPage, IViewModelContent<TViewModel> where TViewModel : BaseViewModel, IBaseViewModel, new()
    {
        public TViewModel ViewModel { get; private set; }

        public DataFetcher DataFetcher => ((App)Application.Current).DataFetcher;

        protected ActivityIndicator ActivityIndicator { get; set; }

        public BaseContentPage(bool loadXAML, bool applyDefaultPadding)
        {
            if (loadXAML)
            {
                // Default padding is applied only when no XAML is loaded; with XAML the page's
                // markup decides the padding.
                this.LoadFromXaml(this.GetType());
            } else
            {
                if (applyDefaultPadding)
                {
                    Padding = this.GetDefaultPadding();
                }
            }
            // The view model is created after the XAML loads, so bindings in the markup resolve
            // once this context is set.
            BindingContext = ViewModel = new TViewModel();
            ViewModel.SetPage(this);

            this.ActivityIndicator = new ActivityIndicator
            {
                Color = Color.FromHex("#8BC34A")
            };
            // Running and visible both follow IsBusy, so the spinner shows only while the view
            // model is busy.
            this.ActivityIndicator.BindContextToViewModel(this).BindProperty(ActivityIndicator.IsRunningProperty, nameof(this.ViewModel.IsBusy)).BindProperty(ActivityIndicator.IsVisibleProperty, nameof(this.ViewModel.IsBusy));
        }
    }
}
