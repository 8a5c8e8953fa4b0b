// Stand-in for the TK.CustomMap map control and the Xamarin.Forms.Maps types it uses: the map's
// bindable state, its pins and lines, and fitting its region to positions. Drawing the map is the
// renderer's and is not rebuilt.
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using Xamarin.Forms;
using Xamarin.Forms.Maps;

namespace Xamarin.Forms.Maps
{
    public struct Position
    {
        /// <summary>
        /// The Xamarin.Forms.Maps Position clamps latitude to -90..90 and longitude to -180..180 in
        /// its constructor; this stub stores both values as given.
        /// </summary>
        public Position(double latitude, double longitude)
        {
            Latitude = latitude;
            Longitude = longitude;
        }

        public double Latitude { get; }
        public double Longitude { get; }
    }

    public class MapSpan
    {
        /// <summary>
        /// The Xamarin.Forms.Maps MapSpan clamps its spans to at most 90 degrees of latitude and
        /// 180 of longitude, with a small lower bound. This stub keeps the spans as given, so
        /// FitMapRegionToPositions on positions that are all at one place gives a span of 0 by 0.
        /// </summary>
        public MapSpan(Position center, double latitudeDegrees, double longitudeDegrees)
        {
            Center = center;
            LatitudeDegrees = latitudeDegrees;
            LongitudeDegrees = longitudeDegrees;
        }

        public Position Center { get; }
        public double LatitudeDegrees { get; }
        public double LongitudeDegrees { get; }
    }

    public enum MapType
    {
        Street,
        Satellite,
        Hybrid
    }
}

namespace TK.CustomMap
{
    public class TKCustomMapPin
    {
        public string Title { get; set; }
        public string Subtitle { get; set; }
        public Position Position { get; set; }
        public bool ShowCallout { get; set; }
        public Point Anchor { get; set; }
        public ImageSource Image { get; set; }
    }

    /// <summary>
    /// A tap on a pin is the renderer's: it sets SelectedPin, then runs PinSelectedCommand (tap)
    /// or PinClickedCommand (callout click).
    /// </summary>
    public class TKCustomMap : View
    {
        public static readonly BindableProperty IsShowingUserProperty = BindableProperty.Create(nameof(IsShowingUser), typeof(bool), typeof(TKCustomMap), false);
        public static readonly BindableProperty MapTypeProperty = BindableProperty.Create(nameof(MapType), typeof(MapType), typeof(TKCustomMap), MapType.Street);
        public static readonly BindableProperty IsRegionChangeAnimatedProperty = BindableProperty.Create(nameof(IsRegionChangeAnimated), typeof(bool), typeof(TKCustomMap), false);
        public static readonly BindableProperty CustomPinsProperty = BindableProperty.Create(nameof(CustomPins), typeof(IEnumerable<TKCustomMapPin>), typeof(TKCustomMap), null);
        public static readonly BindableProperty SelectedPinProperty = BindableProperty.Create(nameof(SelectedPin), typeof(TKCustomMapPin), typeof(TKCustomMap), null, BindingMode.TwoWay);
        public static readonly BindableProperty MapCenterProperty = BindableProperty.Create(nameof(MapCenter), typeof(Position), typeof(TKCustomMap), default(Position), BindingMode.TwoWay);
        public static readonly BindableProperty MapRegionProperty = BindableProperty.Create(nameof(MapRegion), typeof(MapSpan), typeof(TKCustomMap), null, BindingMode.TwoWay);
        public static readonly BindableProperty PinSelectedCommandProperty = BindableProperty.Create(nameof(PinSelectedCommand), typeof(ICommand), typeof(TKCustomMap), null);
        public static readonly BindableProperty PinClickedCommandProperty = BindableProperty.Create(nameof(PinClickedCommand), typeof(ICommand), typeof(TKCustomMap), null);
        public static readonly BindableProperty PolylinesProperty = BindableProperty.Create(nameof(Polylines), typeof(IEnumerable<Overlays.TKPolyline>), typeof(TKCustomMap), null);

        public bool IsShowingUser { get => (bool)GetValue(IsShowingUserProperty); set => SetValue(IsShowingUserProperty, value); }
        public MapType MapType { get => (MapType)GetValue(MapTypeProperty); set => SetValue(MapTypeProperty, value); }
        public bool IsRegionChangeAnimated { get => (bool)GetValue(IsRegionChangeAnimatedProperty); set => SetValue(IsRegionChangeAnimatedProperty, value); }
        public IEnumerable<TKCustomMapPin> CustomPins { get => (IEnumerable<TKCustomMapPin>)GetValue(CustomPinsProperty); set => SetValue(CustomPinsProperty, value); }
        public TKCustomMapPin SelectedPin { get => (TKCustomMapPin)GetValue(SelectedPinProperty); set => SetValue(SelectedPinProperty, value); }
        public Position MapCenter { get => (Position)GetValue(MapCenterProperty); set => SetValue(MapCenterProperty, value); }
        public MapSpan MapRegion { get => (MapSpan)GetValue(MapRegionProperty); set => SetValue(MapRegionProperty, value); }
        public ICommand PinSelectedCommand { get => (ICommand)GetValue(PinSelectedCommandProperty); set => SetValue(PinSelectedCommandProperty, value); }
        public ICommand PinClickedCommand { get => (ICommand)GetValue(PinClickedCommandProperty); set => SetValue(PinClickedCommandProperty, value); }
        public IEnumerable<Overlays.TKPolyline> Polylines { get => (IEnumerable<Overlays.TKPolyline>)GetValue(PolylinesProperty); set => SetValue(PolylinesProperty, value); }

        /// <summary>
        /// Sets MapRegion to the box around the positions: its centre, and its height and width
        /// in degrees.
        /// </summary>
        public void FitMapRegionToPositions(IEnumerable<Position> positions, bool animate = false)
        {
            var list = positions.ToList();
            double minLatitude = list.Min(p => p.Latitude), maxLatitude = list.Max(p => p.Latitude);
            double minLongitude = list.Min(p => p.Longitude), maxLongitude = list.Max(p => p.Longitude);
            MapRegion = new MapSpan(new Position((minLatitude + maxLatitude) / 2, (minLongitude + maxLongitude) / 2), maxLatitude - minLatitude, maxLongitude - minLongitude);
        }
    }
}

namespace TK.CustomMap.Overlays
{
    public class TKPolyline
    {
        public Color Color { get; set; }
        public int LineWidth { get; set; }
        public List<Position> LineCoordinates { get; set; } = new List<Position>();
    }
}
