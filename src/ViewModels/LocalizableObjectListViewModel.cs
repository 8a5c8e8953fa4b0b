/*
 * Keeps the searchable vehicle list and the current selection in step with the App's data and with
 * other screens. The constructor mirrors the App's IsFetchingLocalizableObjects into IsBusy. It
 * refilters the list whenever the App announces LocalizableObjectsLoaded, and moves the selection
 * when a warning or a map pin is chosen elsewhere. Search edits and reloads both go through
 * FilterItems, which rebuilds LocalizableObjects from app.LocalizableObjects and SearchedText.
 * Choosing an item broadcasts LocalizableObjectSelected for the details view.
 */
using System;
using System.Linq;
using System.Collections.ObjectModel;
using BririTro.Models;
using System.Threading.Tasks;
using System.ComponentModel;
using Xamarin.Forms;
using System.Globalization;
using BririTro.Messages;
using BririTro.Components;

namespace BririTro.ViewModels
{
    public class LocalizableObjectListViewModel : BaseViewModel
    {
        public LocalizableObjectListViewModel()
        {

            // Because IsBusy follows the App's fetch flag, a fetch started elsewhere also makes
            // ExecuteRefreshCommand return at once.
            app.PropertyChanged += (object o, PropertyChangedEventArgs e) =>
            {
                if (e.PropertyName == nameof(app.IsFetchingLocalizableObjects))
                {
                    IsBusy = app.IsFetchingLocalizableObjects;
                }
            };

            MessagingCenterEx.Subscribe<App, LocalizableObjectsLoaded>(this, (sender, args) =>
            {
                // Refiltering first keeps the current search applied to the fresh data.
                FilterItems();

                if (SelectedLocalizableObject != null) 
                { 
                    // The selection is matched to its reloaded copy by ServerId; with no match,
                    // newLocalizableObject is null.
                    var newLocalizableObject = args.LocalizableObjects.FirstOrDefault(l => l.ServerId == SelectedLocalizableObject.ServerId);
                    // Missing objects or events count as DateTime.MinValue, so only a strictly
                    // newer event replaces the selection. An event at 10:05 replaces one at 10:00,
                    // while equal dates or a vehicle absent from the reload keep the old object.
                    if ((SelectedLocalizableObject?.LastEvent?.EventDate ?? DateTime.MinValue) < (newLocalizableObject?.LastEvent?.EventDate ?? DateTime.MinValue))
                    {
                        SelectedLocalizableObject = newLocalizableObject;                        
                    }
                }
            });

            MessagingCenterEx.Subscribe<WarningPageViewModel, WarningSelected>(this, (sender, args) =>
            {                
                // The vehicle is looked up by the warning's DeviceName, and whatever
                // GetLocalizationObject returns becomes the selection.
                SelectedLocalizableObject = app.GetLocalizationObject(args.Warning.DeviceName);
            });

            MessagingCenterEx.Subscribe<MapViewModel, LocalizableObjectPinSelected>(this, (sender, args) =>
            {
                SelectedLocalizableObject = args.LocalizableObject;
            });
            
        }


        Command refreshCommand;
        public Command RefreshCommand => refreshCommand
            ?? (refreshCommand = new Command(async () => await ExecuteRefreshCommand()));

        Command selectedCommand;
        public Command SelectedCommand => selectedCommand
            ?? (selectedCommand = new Command<LocalizableObject>(async (selectedItem) => await ExecuteSelectedCommand(selectedItem)));


        LocalizableObject _selectedLocalizableObject;
        public LocalizableObject SelectedLocalizableObject 
        {
            get => _selectedLocalizableObject;          
            set => SetProperty(ref _selectedLocalizableObject, value);
        }

        ObservableCollection<LocalizableObject> _localizableObjects;
        public ObservableCollection<LocalizableObject> LocalizableObjects
        {
            get => _localizableObjects;
            set => SetProperty(ref _localizableObjects, value);
        }

        private string _searchedText;
        public string SearchedText
        {
            get => _searchedText;
            // onChanged runs after the new text is stored, so FilterItems reads the updated
            // SearchedText.
            set => SetProperty(ref _searchedText, value, onChanged: FilterItems);
        }

        private void FilterItems()
        {
            // A null search keeps every object; otherwise a vehicle matches when its Name contains
            // the text, ignoring case under the current culture, so "van" finds "Delivery VAN 3".
            // An empty string also keeps everything, because IndexOf finds an empty value at
            // position 0.
            var result = this.SearchedText == null
                ? this.app.LocalizableObjects
                : this.app.LocalizableObjects.Where(l => CultureInfo.CurrentCulture.CompareInfo.IndexOf(l.Name, this.SearchedText, CompareOptions.IgnoreCase) > -1);

            // Assigning a new collection rather than editing the old one makes bindings refresh
            // through PropertyChanged on LocalizableObjects.
            LocalizableObjects = new ObservableCollection<LocalizableObject>(result);

        }

        /// <summary>
        /// Only ServerResponseErrorException becomes an alert. Any other exception still passes
        /// through the finally, which clears IsBusy and re-queries the command.
        /// </summary>
        async Task ExecuteRefreshCommand()
        {
            if (IsBusy)
                return;

            IsBusy = true;
            refreshCommand.ChangeCanExecute();

            try
            {
                try
                {
                    await ((App)Application.Current).FetchLocalizableObjects();
                }
                catch (ServerResponseErrorException e)
                {
                    await page.DisplayAlert("Refresh Error", e.Message, "Ok");
                }

            }
            finally
            {
                IsBusy = false;
                refreshCommand.ChangeCanExecute();
            }

        }

        async Task ExecuteSelectedCommand(LocalizableObject selectedItem)
        {
            // LocalizableObjectInfoViewModel rebuilds its detail dictionary from this message, and
            // a null item clears it.
            MessagingCenterEx.Send(this, new LocalizableObjectSelected(selectedItem));
        }
    }
}
