/*
 * Provides the shared base for the app's view models: bindable Title, Subtitle, Icon, IsBusy and
 * CanLoadMore properties, change notification, and access to the running App and its DataFetcher.
 * Each property setter here goes through SetProperty, which raises PropertyChanging before storing
 * and PropertyChanged after, and skips both when the value is unchanged. The page field is filled
 * through the explicit IBaseViewModel.SetPage, and derived view models show their alerts on it.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using PropertyChangingEventArgs = Xamarin.Forms.PropertyChangingEventArgs;
using PropertyChangingEventHandler = Xamarin.Forms.PropertyChangingEventHandler;
using Xamarin.Forms;
using BririTro.Components;

namespace BririTro.ViewModels
{
	public class BaseViewModel : IBaseViewModel, INotifyPropertyChanged
	{

        /// <summary>
        /// Derived commands call page.DisplayAlert on their error paths, so SetPage must have run
        /// before those commands execute, or the call throws a NullReferenceException.
        /// </summary>
        protected Page page;
        protected App app;

        private string title = string.Empty;
        public string Title
        {
            get { return title; }
            set { SetProperty(ref title, value); }
        }

        private string subTitle = string.Empty;
        public string Subtitle
        {
            get { return subTitle; }
            set { SetProperty(ref subTitle, value); }
        }

        private string icon;
        public string Icon
        {
            get { return icon; }
            set { SetProperty(ref icon, value); }
        }

        private bool isBusy;
        public bool IsBusy
        {
            get { return isBusy; }
            set { SetProperty(ref isBusy, value); }
        }

        private bool canLoadMore = true;
        public bool CanLoadMore
        {
            get { return canLoadMore; }
            set { SetProperty(ref canLoadMore, value); }
        }
        
        /// <summary>
        /// Reads Application.Current on every access instead of the cached app field, so it returns
        /// whatever DataFetcher the App holds at call time.
        /// </summary>
        public DataFetcher DataFetcher {  get { return ((App)Application.Current).DataFetcher; } }

        protected BaseViewModel()
        {
            
            app = (App)Application.Current;
            
        }        

        #region INotifyPropertyChanged

        /// <summary>
        /// Listeners see a fixed order: onChanging gets the incoming value while the field still
        /// holds the old one, and PropertyChanging fires before the store. onChanged and
        /// PropertyChanged run after it. Equal values by EqualityComparer&lt;T&gt;.Default return
        /// early, so no callback or event fires. The compiler fills propertyName with the caller's
        /// name, so the Title setter passes "Title".
        /// </summary>
        protected void SetProperty<T>(
            ref T backingStore, T value,
            [CallerMemberName]string propertyName = "",
            System.Action onChanged = null, System.Action<T> onChanging = null)
        {
            if (EqualityComparer<T>.Default.Equals(backingStore, value))
                return;

            onChanging?.Invoke(value);

            OnPropertyChanging(propertyName);

            backingStore = value;
            onChanged?.Invoke();

            OnPropertyChanged(propertyName);

        }

        #region INotifyPropertyChanging

        public event PropertyChangingEventHandler PropertyChanging;

        public void OnPropertyChanging(string propertyName)
        {
            PropertyChanging?.Invoke(this, new PropertyChangingEventArgs(propertyName));
        }

        #endregion

        public event PropertyChangedEventHandler PropertyChanged;

        public void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        #endregion

        /// <summary>
        /// Being an explicit interface member, it can only be called through an IBaseViewModel
        /// reference.
        /// </summary>
        void IBaseViewModel.SetPage(Page page) => this.page = page;
    }
}
