/*
 * Popup counterpart of BaseContentPage: creates and binds its view model, links the view model
 * back to the page, and ties an activity indicator to IsBusy.
 */
using BririTro.ViewModels;
using Xamarin.Forms;

namespace BririTro.Views
{
    public abstract class BasePopupPage<TViewModel> : Rg.Plugins.Popup.Pages.PopupPage, IViewModelContent<TViewModel> where TViewModel : BaseViewModel, IBaseViewModel, new()
    {
        public TViewModel ViewModel { get; private set; }

        public Components.DataFetcher DataFetcher => ((App)Application.Current).DataFetcher;

        protected ActivityIndicator ActivityIndicator { get; set; }

        public BasePopupPage()
        {
            // The view model must exist before the indicator below binds to it.
            BindingContext = ViewModel = new TViewModel();
            ViewModel.SetPage(this);

            this.ActivityIndicator = new ActivityIndicator {
                Color = Color.FromHex("#8BC34A")
            };
            this.ActivityIndicator.BindContextToViewModel(this).BindProperty(ActivityIndicator.IsRunningProperty, nameof(this.ViewModel.IsBusy)).BindProperty(ActivityIndicator.IsVisibleProperty, nameof(this.ViewModel.IsBusy));
        }
    }
}
