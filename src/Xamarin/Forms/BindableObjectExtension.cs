/*
 * Fluent helpers that set a bindable object's context or bindings and return the same object, so
 * calls can be chained.
 */
using BririTro.ViewModels;

namespace Xamarin.Forms
{
    public static class BindableObjectExtension
    {
        public static T BindContext<T>(this T self, object context) where T : BindableObject
        {
            self.BindingContext = context;
            return self;
        }

        public static T BindContextToViewModel<TViewModel, T>(this T self, BririTro.Views.IViewModelContent<TViewModel> contentPage) where TViewModel : BaseViewModel, IBaseViewModel, new() where T : BindableObject
        {
            // Copies the page's current ViewModel once; replacing it on the page later does not
            // update this context.
            self.BindingContext = contentPage.ViewModel;
            return self;
        }

        public static T BindProperty<T>(this T self, BindableProperty targetProperty, string path, BindingMode mode = BindingMode.Default, IValueConverter converter = null, string stringFormat = null) where T : BindableObject
        {
            // The binding path is resolved against the object's BindingContext, so the context is
            // usually set earlier in the chain.
            self.SetBinding(targetProperty, path, mode, converter, stringFormat);
            return self;
        }
    }
}
