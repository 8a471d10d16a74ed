// Stands in for Xamarin.Forms.Maps.Android and Google Play services (Android.Gms.Common, Android.Gms.Maps) (not served here): a map that keeps its markers.
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using Android.App;
using Android.Content;
using Android.Gms.Maps;
using Android.Gms.Maps.Model;
using Android.OS;
using Xamarin.Forms.Platform.Android;
using AView = Android.Views.View;

namespace Xamarin
{
    public static class FormsMaps
    {
        internal static bool IsInitialized { get; set; }

        /// <summary>
        /// Only sets the flag and ignores the activity and bundle, unlike Xamarin.Forms.Maps, whose
        /// Init also initializes the Google Maps SDK with them.
        /// </summary>
        public static void Init(Activity activity, Bundle bundle) => IsInitialized = true;
    }
}

namespace Xamarin.Forms.Maps.Android
{
    // Creates the GoogleMap when the element is set, then adds a marker (CreateMarker) for each pin, following the Pins collection.
    public class MapRenderer : ViewRenderer<Map, AView>
    {
        readonly Dictionary<Pin, Marker> _markers = new Dictionary<Pin, Marker>(ReferenceEqualityComparer.Instance);

        public MapRenderer(Context context) : base(context)
        {
        }

        public GoogleMap NativeMap { get; private set; }

        protected override void OnElementChanged(ElementChangedEventArgs<Map> e)
        {
            base.OnElementChanged(e);
            if (e.OldElement != null)
            {
                ((INotifyCollectionChanged)e.OldElement.Pins).CollectionChanged -= OnPinsChanged;
                RemoveMarkers(_markers.Keys.ToList());
            }
            if (e.NewElement == null)
            {
                return;
            }
            if (Control == null)
            {
                // A plain View stands in for the native control, where the real renderer shows a
                // MapView.
                SetNativeControl(new AView(Context));
            }
            ((INotifyCollectionChanged)e.NewElement.Pins).CollectionChanged += OnPinsChanged;
            if (NativeMap == null)
            {
                // The map is built at once and OnMapReady runs synchronously, before
                // OnElementChanged returns; the real renderer gets its GoogleMap later through the
                // MapView's GetMapAsync callback.
                NativeMap = new GoogleMap();
                OnMapReady(NativeMap);
            }
            else
            {
                AddMarkers(e.NewElement.Pins);
            }
        }

        protected virtual void OnMapReady(GoogleMap map) => AddMarkers(Element.Pins);

        protected virtual MarkerOptions CreateMarker(Pin pin)
        {
            return new MarkerOptions().SetPosition(new LatLng(pin.Position.Latitude, pin.Position.Longitude)).SetTitle(pin.Label).SetSnippet(pin.Address);
        }

        void AddMarkers(IEnumerable<Pin> pins)
        {
            foreach (var pin in pins)
            {
                _markers[pin] = NativeMap.AddMarker(CreateMarker(pin));
            }
        }

        void RemoveMarkers(IEnumerable<Pin> pins)
        {
            foreach (var pin in pins)
            {
                if (_markers.Remove(pin, out var marker))
                {
                    marker.Remove();
                }
            }
        }

        void OnPinsChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (e.Action == NotifyCollectionChangedAction.Reset)
            {
                RemoveMarkers(_markers.Keys.ToList());
                AddMarkers(Element.Pins);
                return;
            }
            RemoveMarkers(e.OldItems?.Cast<Pin>() ?? Enumerable.Empty<Pin>());
            AddMarkers(e.NewItems?.Cast<Pin>() ?? Enumerable.Empty<Pin>());
        }
    }
}

namespace Android.Gms.Common
{
    public static class ConnectionResult
    {
        public const int Success = 0;
        public const int ServiceMissing = 1;
        public const int ServiceVersionUpdateRequired = 2;
        public const int ServiceDisabled = 3;
    }

    // This phone has Google Play services, up to date.
    public sealed class GoogleApiAvailability : Java.Lang.Object
    {
        public static GoogleApiAvailability Instance { get; } = new GoogleApiAvailability();

        public int IsGooglePlayServicesAvailable(Context context) => ConnectionResult.Success;

        public bool IsUserResolvableError(int errorCode) => errorCode >= ConnectionResult.ServiceMissing && errorCode <= ConnectionResult.ServiceDisabled;

        public string GetErrorString(int errorCode) => errorCode switch
        {
            ConnectionResult.Success => "SUCCESS",
            ConnectionResult.ServiceMissing => "SERVICE_MISSING",
            ConnectionResult.ServiceVersionUpdateRequired => "SERVICE_VERSION_UPDATE_REQUIRED",
            ConnectionResult.ServiceDisabled => "SERVICE_DISABLED",
            _ => $"UNKNOWN_ERROR_CODE({errorCode})"
        };
    }
}

namespace Android.Gms.Maps
{
    // The markers it holds; Tap* are the user's touches (call them on the main thread, through Phone.Run).
    public sealed class GoogleMap : Java.Lang.Object
    {
        readonly List<Marker> _markers = new List<Marker>();
        IInfoWindowAdapter _infoWindowAdapter;
        IOnMapClickListener _mapClickListener;

        public event EventHandler<InfoWindowClickEventArgs> InfoWindowClick;

        public interface IInfoWindowAdapter
        {
            AView GetInfoContents(Marker marker);

            AView GetInfoWindow(Marker marker);
        }

        public interface IOnMapClickListener
        {
            void OnMapClick(LatLng point);
        }

        public IReadOnlyList<Marker> Markers => _markers.ToArray();

        public Marker AddMarker(MarkerOptions options)
        {
            var marker = new Marker(this, options);
            _markers.Add(marker);
            return marker;
        }

        public void SetInfoWindowAdapter(IInfoWindowAdapter adapter) => _infoWindowAdapter = adapter;

        public void SetOnMapClickListener(IOnMapClickListener listener) => _mapClickListener = listener;

        // A tap on a marker shows its info window: the adapter's window, else its contents (null: the map's default window).
        public AView TapMarker(Marker marker)
        {
            OnThisMap(marker);
            return _infoWindowAdapter?.GetInfoWindow(marker) ?? _infoWindowAdapter?.GetInfoContents(marker);
        }

        public void TapInfoWindow(Marker marker)
        {
            OnThisMap(marker);
            InfoWindowClick?.Invoke(this, new InfoWindowClickEventArgs(marker));
        }

        public void TapMap(LatLng point) => _mapClickListener?.OnMapClick(point);

        internal void Remove(Marker marker) => _markers.Remove(marker);

        void OnThisMap(Marker marker)
        {
            if (!_markers.Contains(marker))
            {
                throw new ArgumentException("The marker is not on this map.", nameof(marker));
            }
        }

        public class InfoWindowClickEventArgs : EventArgs
        {
            public InfoWindowClickEventArgs(Marker marker) => Marker = marker;

            public Marker Marker { get; }
        }
    }
}

namespace Android.Gms.Maps.Model
{
    public sealed class LatLng : Java.Lang.Object
    {
        public LatLng(double latitude, double longitude)
        {
            Latitude = latitude;
            Longitude = longitude;
        }

        public double Latitude { get; }
        public double Longitude { get; }

        public override string ToString() => $"lat/lng: ({Latitude},{Longitude})";
    }

    public sealed class BitmapDescriptor : Java.Lang.Object
    {
        internal BitmapDescriptor(int resourceId) => ResourceId = resourceId;

        public int ResourceId { get; }
    }

    public static class BitmapDescriptorFactory
    {
        public static BitmapDescriptor FromResource(int resourceId)
        {
            if (!Xamarin.FormsMaps.IsInitialized)
            {
                throw new InvalidOperationException("IBitmapDescriptorFactory is not initialized: call Xamarin.FormsMaps.Init first.");
            }
            return new BitmapDescriptor(resourceId);
        }
    }

    public sealed class MarkerOptions : Java.Lang.Object
    {
        internal LatLng Position { get; private set; }
        internal string Title { get; private set; }
        internal string Snippet { get; private set; }
        internal BitmapDescriptor Icon { get; private set; }

        public MarkerOptions SetPosition(LatLng position)
        {
            Position = position;
            return this;
        }

        public MarkerOptions SetTitle(string title)
        {
            Title = title;
            return this;
        }

        public MarkerOptions SetSnippet(string snippet)
        {
            Snippet = snippet;
            return this;
        }

        public MarkerOptions SetIcon(BitmapDescriptor icon)
        {
            Icon = icon;
            return this;
        }
    }

    public sealed class Marker : Java.Lang.Object
    {
        readonly GoogleMap _map;

        internal Marker(GoogleMap map, MarkerOptions options)
        {
            _map = map;
            Position = options.Position ?? throw new ArgumentException("The marker options have no position.");
            Title = options.Title;
            Snippet = options.Snippet;
            Icon = options.Icon;
        }

        public LatLng Position { get; set; }
        public string Title { get; set; }
        public string Snippet { get; set; }
        public BitmapDescriptor Icon { get; private set; }

        public void SetIcon(BitmapDescriptor icon) => Icon = icon;

        public void Remove() => _map.Remove(this);
    }
}
