/*
 * Keeps a map's pins, route lines, center and visible region in step with messages about tracked
 * objects. Each pin in PinsOnMap is tagged with one of two layer names: one for object pins, and
 * one shared by stop markers and the start and finish flags. Object pins are matched back to their
 * objects by Title, which holds the object name. Pin changes run under one static lock, and
 * SetPin, RedrawAllLocalizableObjectPins and RemovePins all take it. Single-pin mode shows only
 * the selected object, and multiple-pin mode shows every object with a last event.
 */
using BririTro.Components;
using BririTro.Messages;
using BririTro.Models;
using BririTro.Models.Map;
using BririTro.Translations;
using BririTro.Views;
using Rg.Plugins.Popup.Services;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using TK.CustomMap;
using Xamarin.Forms;
using Xamarin.Forms.Maps;

namespace BririTro.ViewModels
{
    public class MapViewModel : BaseViewModel
    {
        /// <summary>
        /// Layer names split PinsOnMap so RemovePins can clear one group without touching the
        /// other.
        /// </summary>
        const string LAYER_LOCALIZABLE_OBJECTS = "LocalizableObjects";
        const string LAYER_STOPS = "Stops";

        /// <summary>
        /// When the first object list has more than this many objects, the map switches to
        /// single-pin mode and locks it there.
        /// </summary>
        const int MAX_LOCALIZABLEOBJECT_MULTIPLEPINS = 100;
        private ObservableCollection<MapPin> _pinsOnMap = new ObservableCollection<MapPin>();
        public ObservableCollection<MapPin> PinsOnMap
        {
            get { return _pinsOnMap; }
            set { SetProperty(ref _pinsOnMap, value); }
        }

        private Position _mapCenter;
        public Position MapCenter
        {
            get { return _mapCenter; }
            set { SetProperty(ref _mapCenter, value); }
        }

        private MapSpan _mapRegion;
        public MapSpan MapRegion
        {
            get { return _mapRegion; }
            set { SetProperty(ref _mapRegion, value); }
        }

        /// <summary>
        /// True until the first LocalizableObjectsLoaded message, which is the only one that sets
        /// MapRegion and may lock the pin mode.
        /// </summary>
        bool _localizableObjectsNotReceived = true;

        private MapPin _selectedPin;
        public MapPin SelectedPin
        {
            get { return _selectedPin; }
            set { SetProperty(ref _selectedPin, value); }
        }

        private LocalizableObject _selectedLocalizableObject;
        public LocalizableObject SelectedLocalizableObject
        {
            get { return _selectedLocalizableObject; }
            set { SetProperty(ref _selectedLocalizableObject, value); }
        }

        private Command _pinSelectedCommand;
        public Command PinSelectedCommand
        {
            get
            {
                // Runs ExecutePinSelectedCommand only while IsBusy is false; the third argument
                // passes IsBusy to MyDelegateCommand alongside that predicate.
                return _pinSelectedCommand ?? (_pinSelectedCommand = new MyDelegateCommand<MapViewModel>(this,
                    async () =>
                    {
                        await ExecutePinSelectedCommand();
                    },
                    () => { return !IsBusy; },
                    p => new { p.IsBusy }
                    ));
            }
        }

        private Command _pinClickedCommand;
        public Command PinClickedCommand
        {
            get
            {
                // The execute body checks CanExecute again, so a direct call while IsBusy is true
                // does nothing instead of opening a second popup.
                return _pinClickedCommand ?? (_pinClickedCommand = new Command(
                    async () => { if(PinClickedCommand.CanExecute(null)) await ExecutePinClickedCommand(); },
                    () => { return !IsBusy; }));
            }
        }

        private Command _pinsVisibilityCommand;
        public Command PinsVisibilityCommand
        {
            get
            {
                // The command parameter is ignored; each run toggles or, when locked, re-applies
                // the current mode.
                return _pinsVisibilityCommand ?? (_pinsVisibilityCommand = new Command(
                    async (data) =>
                    {
                        await ExecutePinsVisibilityCommand();
                    }
                    ));
            }
        }

        private PinVisibilityMode _pinsMode = PinVisibilityMode.MultiplePins;
        public PinVisibilityMode PinsMode
        {
            get { return _pinsMode; }
            set { SetProperty(ref _pinsMode, value); }
        }

        /// <summary>
        /// Set once the first load exceeds MAX_LOCALIZABLEOBJECT_MULTIPLEPINS; while true,
        /// ExecutePinsVisibilityCommand redraws but never toggles PinsMode.
        /// </summary>
        private bool _pinsModeLocked = false;
        public bool PinsModeLocked
        {
            get { return _pinsModeLocked; }
            set { SetProperty(ref _pinsModeLocked, value); }
        }

        private ObservableCollection<HistoryLine> _lines = new ObservableCollection<HistoryLine>();
        public ObservableCollection<HistoryLine> Lines
        {
            get { return _lines; }
            set { SetProperty(ref _lines, value); }
        }

        /// <summary>
        /// Static, so every MapViewModel instance shares it. The nested locking from SetPin into
        /// RemovePins works because Monitor locks are re-entrant on the same thread.
        /// </summary>
        static object LOCK_PINS = new object();

        public MapViewModel()
        {
            // A selection from the object list re-pins only objects with a last event. In
            // single-pin mode every other object pin is dropped first; otherwise only this
            // object's pin is replaced.
            MessagingCenterEx.Subscribe<LocalizableObjectListViewModel, LocalizableObjectSelected>(this, (sender, args) =>
            {
                SelectedLocalizableObject = args.LocalizableObject;
                if (args.LocalizableObject?.LastEvent != null)
                {
                    if (PinsMode == PinVisibilityMode.SinglePin)
                    {
                        RemovePins(LAYER_LOCALIZABLE_OBJECTS);
                        SetPin(args.LocalizableObject);
                    }
                    else
                        SetPin(args.LocalizableObject);
                }
            });

            // Handles each new object list. The first one also frames the map and may force
            // single-pin mode. Every one re-binds the selection and redraws the pins.
            MessagingCenterEx.Subscribe<App, LocalizableObjectsLoaded>(this, (sender, args) =>
            {
                if (_localizableObjectsNotReceived)
                {
                    if(args.LocalizableObjects.Count > MAX_LOCALIZABLEOBJECT_MULTIPLEPINS)
                    {
                        PinsMode = PinVisibilityMode.SinglePin;
                        PinsModeLocked = true;
                    }

                    _localizableObjectsNotReceived = false;
                    try
                    {
                        // Folds the last events with valid locations into a bounding box. With no
                        // valid event, the seed extremes stay in place, and any exception this
                        // causes below is swallowed by the empty catch, leaving MapRegion
                        // unchanged.
                        var extent = args.LocalizableObjects.Where(obj => obj.LastEvent?.IsValidLocation == true).Select(obj => obj.LastEvent).Aggregate(
                        new
                        {
                            MinLatitude = double.MaxValue,
                            MaxLatitude = double.MinValue,
                            MinLongitude = double.MaxValue,
                            MaxLongitude = double.MinValue
                        },
                        (accumulator, @event) =>
                        new
                        {
                            MinLatitude = Math.Min(@event.Latitude, accumulator.MinLatitude),
                            MaxLatitude = Math.Max(@event.Latitude, accumulator.MaxLatitude),
                            MinLongitude = Math.Min(@event.Longitude, accumulator.MinLongitude),
                            MaxLongitude = Math.Max(@event.Longitude, accumulator.MaxLongitude)
                        });

                        // These hold the full span of the box, not half of it, and the center is
                        // its midpoint. Example: latitudes 10 and 20 with longitudes 30 and 50
                        // give a center of (15, 40) and spans of 10 and 20, widened by 10% to 11
                        // and 22 degrees.
                        double latitudeRadius = extent.MaxLatitude - extent.MinLatitude;
                        double longitudeRadius = extent.MaxLongitude - extent.MinLongitude;
                        double latitude = extent.MinLatitude + (latitudeRadius / 2d);
                        double longitude = extent.MinLongitude + (longitudeRadius / 2d);

                        MapRegion = new MapSpan(new Position(latitude, longitude), latitudeRadius * 1.1, longitudeRadius * 1.1);
                    }
                    catch
                    {
                    }
                }
                // Replaces the previous selection with the instance from the new list that has the
                // same ServerId, or null when none matches, so later pins use fresh data.
                SelectedLocalizableObject = args.LocalizableObjects.Where(obj => obj.ServerId == SelectedLocalizableObject?.ServerId).FirstOrDefault();
                // Single-pin mode redraws only the selected object. SetPin is called even when the
                // selection is null here, and then removes the object pins.
                if (PinsMode == PinVisibilityMode.MultiplePins)
                    RedrawAllLocalizableObjectPins(args.LocalizableObjects);
                else
                    SetPin(SelectedLocalizableObject);
            });

            // History opened from the pin popup is drawn as a track with two colors. Old lines,
            // stop pins and flags are cleared first, so only one history shows at a time.
            MessagingCenterEx.Subscribe<LocalizableObjectMapPinPopupViewModel, LocalizableObjectHistoryReceived>(this, async (sender, args) =>
            {
                Lines.Clear();
                RemovePins(LAYER_STOPS);
                foreach(var line in args.History.ToHistoryLinesAsTrack(Color.Violet, Color.Blue))
                    Lines.Add(line);

                // Only stops longer than 300 seconds get a marker. A null StopData makes the
                // lifted comparison false, so the movement is skipped.
                var stopLimitInSeconds = TimeSpan.FromMinutes(5).TotalSeconds;
                foreach (var movement in args.History.Movements)
                {
                    if(movement.StopData?.StopTime > stopLimitInSeconds)
                    {
                        var pin = CreateStopPin(movement.Positions.FirstOrDefault(), movement.StopData);
                        if(pin != null)
                            PinsOnMap.Add(pin);
                    }
                }

                // Flattens every movement's positions in order, so First and Last below are the
                // route's start and end.
                var allPositions = args.History.Movements.SelectMany(move => move.Positions, (move, position) => position).ToList();
                // At least two points are needed to fit a region and place two flags. With zero or
                // one point, the user gets an alert naming the selected object, or an empty name.
                if (allPositions.Count > 1)
                {
                    var map = page.FindByName<TKCustomMap>("map");
                    map.FitMapRegionToPositions(allPositions.Select(position => new Position(position.Latitude, position.Longitude)), true);

                    var startFlag = CreateRouteFlag(allPositions.First(), true);
                    PinsOnMap.Add(startFlag);
                    var endFlag = CreateRouteFlag(allPositions.Last(), false);
                    PinsOnMap.Add(endFlag);
                }
                else
                    await page.DisplayAlert(AppResources.ViewHistory, string.Format(AppResources.ViewHistory_NoHistory, SelectedLocalizableObject?.Name ?? ""), AppResources.Ok);
            });

            // Same steps as the popup handler, except the date-range history is drawn with
            // ToHistoryLines in a single color.
            MessagingCenterEx.Subscribe<ViewHistoryDateRangePopupViewModel, LocalizableObjectHistoryReceived>(this, async (sender, args) =>
            {
                Lines.Clear();
                RemovePins(LAYER_STOPS);
                foreach (var line in args.History.ToHistoryLines(Color.Blue))
                    Lines.Add(line);

                var stopLimitInSeconds = TimeSpan.FromMinutes(5).TotalSeconds;
                foreach (var movement in args.History.Movements)
                {
                    if (movement.StopData?.StopTime > stopLimitInSeconds)
                    {
                        var pin = CreateStopPin(movement.Positions.FirstOrDefault(), movement.StopData);
                        if (pin != null)
                            PinsOnMap.Add(pin);
                    }
                }

                var allPositions = args.History.Movements.SelectMany(move => move.Positions, (move, position) => position).ToList();
                if (allPositions.Count > 1)
                {
                    var map = page.FindByName<TKCustomMap>("map");
                    map.FitMapRegionToPositions(allPositions.Select(position => new Position(position.Latitude, position.Longitude)), true);

                    var startFlag = CreateRouteFlag(allPositions.First(), true);
                    PinsOnMap.Add(startFlag);
                    var endFlag = CreateRouteFlag(allPositions.Last(), false);
                    PinsOnMap.Add(endFlag);
                }
                else
                    await page.DisplayAlert(AppResources.ViewHistory, string.Format(AppResources.ViewHistory_NoHistory, SelectedLocalizableObject?.Name ?? ""), AppResources.Ok);
            });
        }
        /// <summary>
        /// Makes the given object the highlighted pin. Pins still tagged "selected" lose the tag
        /// and get their plain icon back, and then a selected pin is added and centered. A null
        /// object or one with no last event gets no new pin, and SelectedPin and MapCenter keep
        /// their old values.
        /// </summary>
        private void SetPin(LocalizableObject localizableObject)
        {
            lock (LOCK_PINS)
            {
                // This drops this object's existing pin before re-adding it. It matches the
                // object-layer pin whose Title is the name; with no object, every object pin goes.
                RemovePins(LAYER_LOCALIZABLE_OBJECTS, p => localizableObject == null || p.Title == localizableObject.Name);
                // ToList copies the matches first, because the loop changes pin tags and images
                // while PinsOnMap would otherwise be enumerated.
                foreach (var pin in PinsOnMap.Where(p => p.Tags.Contains("selected")).ToList())
                {
                    try
                    {
                        pin.Tags.Remove("selected");
                        // Finds the object again by the pin's title and renders its unselected
                        // icon by blocking on the async call. A failed lookup or render is only
                        // logged, so the pin loses its tag but may keep the old icon.
                        pin.Image = GetLocalizableObjectImage(app.GetLocalizationObject(pin.Title), false).ConfigureAwait(false).GetAwaiter().GetResult();
                    }
                    catch
                    {
                        Console.WriteLine("Error on clearing previous SetPin");
                    }
                }
                var mapPin = CreateLocalizableObjectPin(localizableObject, true);
                if (mapPin != null)
                {
                    PinsOnMap.Add(mapPin);
                    SelectedPin = mapPin;
                    MapCenter = mapPin.Position;
                }
            }
        }

        /// <summary>
        /// Renders the pin icon from one of two image templates, rotated by the last event's
        /// Direction and colored by parsing StatusColor as hex. Size.Zero is passed as the size
        /// argument.
        /// </summary>
        private async Task<ImageSource> GetLocalizableObjectImage(LocalizableObject localizableObject, bool selected)
        {
            ImageSource imageTemplate = "map_icon2.png";
            if (selected)
                imageTemplate = "map_icon2sel.png";

            return await new MyImage().Generate(imageTemplate, localizableObject?.LastEvent?.Direction, Color.FromHex(localizableObject.StatusColor), Size.Zero).ConfigureAwait(false);
        }

        /// <summary>
        /// Clears every pin, including stop markers and route flags, then rebuilds the object pins
        /// for the resulting mode. Lines are not cleared, so a drawn route stays without its
        /// markers.
        /// </summary>
        private async Task ExecutePinsVisibilityCommand()
        {
            IsBusy = true;
            PinsOnMap.Clear();

            if(!PinsModeLocked)
                PinsMode = PinsMode == PinVisibilityMode.SinglePin ? PinVisibilityMode.MultiplePins : PinVisibilityMode.SinglePin;

            // Single-pin mode re-adds only the current selection, and a null selection leaves the
            // map with no object pins.
            switch (PinsMode)
            {
                case PinVisibilityMode.SinglePin:
                    {
                        RemovePins(LAYER_LOCALIZABLE_OBJECTS);
                        SetPin(SelectedLocalizableObject);
                        break;
                    }
                case PinVisibilityMode.MultiplePins:
                    {
                        RedrawAllLocalizableObjectPins(app.LocalizableObjects);
                        break;
                    }
            }

            IsBusy = false;
        }

        /// <summary>
        /// Only object-layer pins do anything: the object is looked up by pin title and published
        /// to subscribers. Stop and flag pins fall through.
        /// </summary>
        private async Task ExecutePinSelectedCommand()
        {
            var selectedPinLayer = SelectedPin.LayerName;
            switch (selectedPinLayer)
            {
                case LAYER_LOCALIZABLE_OBJECTS:
                    {
                        var localizableObject = app.GetLocalizationObject(SelectedPin.Title);
                        MessagingCenterEx.Send(this, new LocalizableObjectPinSelected(localizableObject));
                        break;
                    }
                case LAYER_STOPS:
                    {
                        break;
                    }
                default:
                    break;
            }
        }

        /// <summary>
        /// IsBusy stays true from here until the popup push completes, which keeps both pin
        /// commands disabled meanwhile.
        /// </summary>
        private async Task ExecutePinClickedCommand()
        {
            IsBusy = true;

            var selectedPinLayer = SelectedPin.LayerName;
            switch (selectedPinLayer)
            {
                case LAYER_LOCALIZABLE_OBJECTS:
                    {
                        var localizableObject = app.GetLocalizationObject(SelectedPin.Title);
                        // A pin whose title no longer matches a known object opens no popup.
                        if (localizableObject != null)
                        {
                            var popup = new LocalizableObjectMapPinPopup(localizableObject);
                            popup.CloseWhenBackgroundIsClicked = true;
                            await PopupNavigation.Instance.PushAsync(popup, true);
                        }

                        break;
                    }
                case LAYER_STOPS:
                    {
                        break;
                    }
                default:
                    break;
            }

            IsBusy = false;
        }

        /// <summary>
        /// Builds an object pin at its last event position, or returns null when the object or its
        /// last event is missing. Title holds the name, which is the key that other methods use to
        /// find the object again.
        /// </summary>
        private MapPin CreateLocalizableObjectPin(LocalizableObject item, bool selected)
        {
            if (item?.LastEvent != null)
            {
                ImageSource localizableObjectImage = null;
                try
                {
                    // Blocks on the image task. Any failure is rethrown wrapped with the original
                    // as inner exception, so it reaches the caller instead of yielding a pin with
                    // no image.
                    localizableObjectImage = GetLocalizableObjectImage(item, selected).Result;
                }
                catch (Exception ex)
                {
                    throw new Exception("fail to get image", ex);
                }

                var mapPin = new MapPin()
                {
                    Title = item.Name,
                    Subtitle = item.Driver,
                    Position = new Position(item.LastEvent.Latitude, item.LastEvent.Longitude),
                    ShowCallout = false,
                    Anchor = new Point(0.5, 0.5),
                    Image = localizableObjectImage,
                    LayerName = LAYER_LOCALIZABLE_OBJECTS
                };

                // This tag is how SetPin later finds pins to reset to their plain icon.
                if (selected)
                    mapPin.Tags.Add("selected");

                return mapPin;
            }

            return null;
        }

        /// <summary>
        /// Replaces all object pins under the lock. It builds pins from app.LocalizableObjects,
        /// giving the selected icon to the item that == the current selection and skipping objects
        /// without a last event.
        /// </summary>
        private void RedrawAllLocalizableObjectPins(IList<LocalizableObject> localizableObjects)
        {
            lock (LOCK_PINS)
            {
                RemovePins(LAYER_LOCALIZABLE_OBJECTS);
                foreach (var item in app.LocalizableObjects)
                {
                    var mapPin = CreateLocalizableObjectPin(item, item == (this.SelectedLocalizableObject));
                    if (mapPin != null)
                    {
                        PinsOnMap.Add(mapPin);
                    }
                }
            }
        }

        /// <summary>
        /// With no layer, clears every pin. Otherwise it removes the pins of that layer, filtered
        /// further by clause when one is given.
        /// </summary>
        private void RemovePins(string layerName = null, Func<MapPin, bool> clause = null)
        {
            lock (LOCK_PINS)
            {
                if (layerName == null)
                {
                    PinsOnMap.Clear();
                }
                else
                {
                    var pinsToRemove = PinsOnMap.Where(p => p.LayerName == layerName);

                    if (clause != null)
                        pinsToRemove = pinsToRemove.Where(clause);

                    // ToList fixes the set of matches before removing, so PinsOnMap is not changed
                    // while the lazy query still reads it. Failed removals are ignored, and the
                    // loop moves on.
                    foreach (var item in pinsToRemove.ToList())
                    {
                        try
                        {
                            PinsOnMap.Remove(item);
                        }
                        catch (System.Exception)
                        {
                            //Ignore this error
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Returns null for a missing position, and the caller skips the pin. The title shows the
        /// stop length as days.hours:minutes:seconds, so 3725 seconds reads as 00.01:02:05.
        /// </summary>
        private MapPin CreateStopPin(LocalizableObjectHistoricalPosition position, LocalizableObjectHistoricalStopData stopData)
        {
            if (position != null)
            {
                return new MapPin()
                {
                    Title = $"{position.PositionDate} ({TimeSpan.FromSeconds(stopData.StopTime).ToString(@"dd\.hh\:mm\:ss")})",
                    Subtitle = stopData.Address,
                    Position = new Position(position.Latitude, position.Longitude),
                    ShowCallout = true,
                    Anchor = new Point(0.5, 0.5),
                    Image = "rest.png",
                    LayerName = LAYER_STOPS
                };
            }

            return null;
        }

        /// <summary>
        /// Flags share the stop layer, so the next RemovePins on that layer clears them with the
        /// stops. The (0.3, 1) anchor sets the image's bottom edge, 30% in from its left side, on
        /// the position.
        /// </summary>
        private MapPin CreateRouteFlag(LocalizableObjectHistoricalPosition position, bool isStartingPoint)
        {
            if (position != null)
            {
                return new MapPin()
                {
                    Title = $"{position.PositionDate}",
                    Position = new Position(position.Latitude, position.Longitude),
                    ShowCallout = false,
                    Anchor = new Point(0.3, 1),
                    Image = isStartingPoint ? "start.png" : "finish.png",
                    LayerName = LAYER_STOPS
                };
            }

            return null;
        }
    }
}
