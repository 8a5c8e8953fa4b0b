/*
 * Base for list pages: asks the subclass for its ListView and sends item selection and item taps
 * to bindable commands. A command runs only when it is set, the item is not null and CanExecute
 * allows it.
 */
using BririTro.Messages;
using BririTro.ViewModels;
using System.Windows.Input;
using Xamarin.Forms;

namespace BririTro.Views
{
    public abstract class BaseListViewContentPage<TViewModel> : BaseContentPage<TViewModel> where TViewModel : BaseViewModel, new()
    {
        /// <summary>
        /// Called from the base constructor, after the view model exists but before the derived
        /// class's own constructor body has run.
        /// </summary>
        protected abstract ListView OnCreateListView();

        public static BindableProperty ItemSelectedCommandProperty = BindableProperty.Create(nameof(ItemSelectedCommand), typeof(ICommand), typeof(BaseListViewContentPage<TViewModel>), null);

        public ICommand ItemSelectedCommand
        {
            get => (ICommand)GetValue(ItemSelectedCommandProperty);
            set => SetValue(ItemSelectedCommandProperty, value);
        }

        public static BindableProperty ItemTappedCommandProperty = BindableProperty.Create(nameof(ItemTappedCommand), typeof(ICommand), typeof(BaseListViewContentPage<TViewModel>), null);

        public ICommand ItemTappedCommand
        {
            get => (ICommand)GetValue(ItemTappedCommandProperty);
            set => SetValue(ItemTappedCommandProperty, value);
        }

        protected ListView _listView { get; set; }

        public BaseListViewContentPage(bool loadXAML, bool applyDefaultPadding) : base(loadXAML, applyDefaultPadding)
        {
            _listView = OnCreateListView();
            _listView.ItemSelected += (o, e) =>
            {
                // Clearing the selection raises ItemSelected with a null item, and the null check
                // skips it.
                if (e.SelectedItem != null && ItemSelectedCommand != null && ItemSelectedCommand.CanExecute(e.SelectedItem))
                {
                    ItemSelectedCommand.Execute(e.SelectedItem);
                }
            };
            _listView.ItemTapped += (o, e) =>
            {
                if (e.Item != null && ItemTappedCommand != null && ItemTappedCommand.CanExecute(e.Item))
                {
                    ItemTappedCommand.Execute(e.Item);
                }
            };
        }
    }
}
