/*
 * Holds the details shown for the selected vehicle as a dictionary from localized label to value.
 * The constructor subscribes to LocalizableObjectSelected messages from
 * LocalizableObjectListViewModel. Each message rebuilds the dictionary from the object it carries,
 * or sets it to null when that object is null. NavigateToLocation hands the vehicle's last
 * coordinates to the device as a geo URI.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Threading.Tasks;
using BririTro.Translations;
using BririTro.Models;
using BririTro.Messages;
using Xamarin.Forms;

namespace BririTro.ViewModels
{
    public class LocalizableObjectInfoViewModel : BaseViewModel
    {

        Dictionary<string, object> _localizableObjectDictionary;
        public Dictionary<string, object> LocalizableObjectDictionary
        {
            get => this._localizableObjectDictionary;
            set => SetProperty(ref this._localizableObjectDictionary, value);
        }

        public LocalizableObjectInfoViewModel()
        {
            // Each message replaces the whole dictionary instead of editing it, so a binding sees
            // a single PropertyChanged per selection.
            MessagingCenterEx.Subscribe<LocalizableObjectListViewModel, LocalizableObjectSelected>(this, (sender, args) =>
            {
                // The labels must all differ, because the collection initializer calls Add, which
                // throws ArgumentException on a duplicate key. Entries that depend on a null
                // LastEvent stay null. Speed uses the 0 placeholder, so it shows as a whole number
                // followed by Km/h. Temperature keeps two decimals, so 21.456 becomes "21.46 °C";
                // with # as the integer digit, 0.5 becomes ".50 °C".
                this.LocalizableObjectDictionary = args.LocalizableObject == null
                    ? null
                    : new Dictionary<string, object>
                        {
                            { AppResources.Info_Name, args.LocalizableObject?.Name },
                            { AppResources.Info_Plate, args.LocalizableObject?.Plate},
                            { AppResources.Info_Driver, args.LocalizableObject?.Driver},
                            { AppResources.Info_EventDate, args.LocalizableObject?.LastEvent?.EventDate },
                            { AppResources.Info_PositionDate, args.LocalizableObject?.LastEvent?.PositionDate },
                            { AppResources.Info_Address, args.LocalizableObject?.LastEvent?.Address },
                            { AppResources.Info_Speed, args.LocalizableObject?.LastEvent?.Speed.ToString("0 Km/h")},
                            { AppResources.Info_Status, args.LocalizableObject?.StatusName},
                            { AppResources.Info_Temperature, args.LocalizableObject?.LastEvent?.Temperature?.ToString("#.00 °C")}
                        };

            });

        }

        
        Command _navigateToLocation;
        /// <summary>
        /// Created on first read and reused afterwards; the binding supplies the LocalizableObject
        /// as the command parameter.
        /// </summary>
        public Command NavigateToLocation => this._navigateToLocation 
            ?? (this._navigateToLocation = new Command<LocalizableObject>(async (parameter) => await this.ExecuteNavigateToLocation(parameter)));

        /// <summary>
        /// Opens the device's navigation to the vehicle's last position; a vehicle without a valid
        /// location opens nothing.
        /// </summary>
        async Task ExecuteNavigateToLocation(LocalizableObject localizableObject)
        {
            // The comparison with true treats a missing object or LastEvent like an invalid
            // location. InvariantCulture keeps a dot as the decimal separator, so 45.5 and 9.2
            // give "geo:45.5,9.2" even where the culture would write "45,5", which would blur the
            // comma between the two numbers.
            if (localizableObject?.LastEvent?.IsValidLocation == true)
                Device.OpenUri(new Uri(string.Format(CultureInfo.InvariantCulture, "geo:{0},{1}", localizableObject.LastEvent.Latitude, localizableObject.LastEvent.Longitude)));
        }


    }
}
