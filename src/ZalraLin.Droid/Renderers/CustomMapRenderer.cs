/*
 * Renders CustomMap on Android with tent icons, a custom info window and a tap command per pin.
 * OnElementChanged captures the pin list, and OnMapReady attaches the click handler, the
 * info-window adapter and the map-click listener. Opening a marker's info window swaps its icon to
 * the selected one, and tapping empty map restores it. Markers are matched back to CustomPin
 * entries by exact position, and taps on the info window run the map's PinClickCommand with that
 * pin's camping id.
 */
using System.Collections.Generic;
using System.Linq;
using Android.Content;
using Android.Gms.Maps;
using Android.Gms.Maps.Model;
using ZalraLin.Core.Controls;
using Xamarin.Forms;
using Xamarin.Forms.Maps;
using Xamarin.Forms.Platform.Android;
using View = Android.Views.View;
using MapRenderer = Xamarin.Forms.Maps.Android.MapRenderer;
using Android.Views;
using Android.Widget;
using ZalraLin.Droid.Renderers;

[assembly: ExportRenderer(typeof(CustomMap), typeof(CustomMapRenderer))]

namespace ZalraLin.Droid.Renderers
{
    public class CustomMapRenderer : MapRenderer, GoogleMap.IInfoWindowAdapter, GoogleMap.IOnMapClickListener
    {
        /// <summary>
        /// One descriptor is shared by every new marker and reused to restore deselected markers.
        /// </summary>
        private BitmapDescriptor _greenTentDescriptor =
            BitmapDescriptorFactory.FromResource(Resource.Drawable.pin_campsite_unselected);

        private List<CustomPin> _customPins;
        /// <summary>
        /// Marker currently showing the selected icon, or null when none is selected.
        /// </summary>
        private Marker _selectedMarker;

        public CustomMapRenderer(Context context) : base(context)
        {

        }

        protected override void OnElementChanged(ElementChangedEventArgs<Map> e)
        {
            base.OnElementChanged(e);

            if (e.OldElement != null)
            {
                // Detaches the handler added in OnMapReady so a replaced element does not leave a
                // second subscription.
                NativeMap.InfoWindowClick -= OnInfoWindowClick;
            }

            if (e.NewElement != null)
            {
                var formsMap = (CustomMap)e.NewElement;
                // Pin lookups in GetCustomPin search this list, so it must be set before any
                // marker is tapped.
                _customPins = formsMap.CustomPins;
            }
        }

        protected override void OnMapReady(GoogleMap map)
        {
            base.OnMapReady(map);

            NativeMap.InfoWindowClick += OnInfoWindowClick;
            NativeMap.SetInfoWindowAdapter(this);
            NativeMap.SetOnMapClickListener(this);
        }

        protected override MarkerOptions CreateMarker(Pin pin)
        {
            var marker = new MarkerOptions();
            marker.SetPosition(new LatLng(pin.Position.Latitude, pin.Position.Longitude));
            marker.SetTitle(pin.Label);
            marker.SetSnippet(pin.Address);
            // Every marker starts with the unselected icon, whatever its pin.
            marker.SetIcon(_greenTentDescriptor);

            return marker;
        }

        void OnInfoWindowClick(object sender, GoogleMap.InfoWindowClickEventArgs e)
        {
            var customPin = GetCustomPin(e.Marker);
            if (customPin == null)
            {
                throw new System.Exception("Custom pin not found");
            }

            var customMap = (CustomMap)Element;
            // A null command or CanExecute returning false means the tap does nothing.
            if (customMap.PinClickCommand?.CanExecute(customPin.CampingId) ?? false)
            {
                customMap.PinClickCommand.Execute(customPin.CampingId);
            }
        }

        public void OnMapClick(LatLng point)
        {
            // Tapping empty map clears the selection and restores the previous marker's icon.
            _selectedMarker?.SetIcon(_greenTentDescriptor);
            _selectedMarker = null;
        }

        public View GetInfoContents(Marker marker)
        {
            // Reached only when GetInfoWindow returns null, and then null makes the map use its
            // default contents.
            return null;
        }

        public View GetInfoWindow(Marker marker)
        {
            // The previous marker is reset before the new one is highlighted; reopening the same
            // marker resets and then highlights it again.
            _selectedMarker?.SetIcon(_greenTentDescriptor);
            marker.SetIcon(BitmapDescriptorFactory.FromResource(Resource.Drawable.pin_campsite_selected));
            _selectedMarker = marker;

            var inflater = Android.App.Application.Context.GetSystemService(Context.LayoutInflaterService) as Android.Views.LayoutInflater;
            if(inflater == null)
            {
                return null;
            }

            var customPin = GetCustomPin(marker);
            if (customPin == null)
            {
                throw new System.Exception("Custom pin not found");
            }

            var view = inflater.Inflate(Resource.Layout.marker, null);

            var infoTitle = view.FindViewById<TextView>(Resource.Id.MarkerTitle);
            var infoSubtitle = view.FindViewById<TextView>(Resource.Id.MarkerSubtitle);
            var fromImageView = view.FindViewById<ImageView>(Resource.Id.iv_marker_from);
            var fromTextView = view.FindViewById<TextView>(Resource.Id.tv_marker_from);
            var couponsTextView = view.FindViewById<TextView>(Resource.Id.tv_coupons);
            var couponsImageView = view.FindViewById<ImageView>(Resource.Id.ImgCoupon);

            infoTitle.Text = customPin.CampingName;
            fromTextView.Text = customPin.Distance;
            // A null or empty distance hides both the text and its icon.
            fromTextView.Visibility = string.IsNullOrEmpty(customPin.Distance) ? ViewStates.Gone : ViewStates.Visible;
            fromImageView.Visibility = string.IsNullOrEmpty(customPin.Distance) ? ViewStates.Gone : ViewStates.Visible;
            couponsTextView.Text = customPin.CouponsCount.ToString();
            infoSubtitle.Text = customPin.City;
            // The count text is always set; only the icon is hidden below one, so 0 hides it and 2
            // shows it.
            couponsImageView.Visibility = customPin.CouponsCount < 1 ? ViewStates.Gone : ViewStates.Visible;

            return view;
        }

        private CustomPin GetCustomPin(Marker marker)
        {
            // Compares the marker's coordinates exactly with each pin's position; with two pins at
            // the same spot the first wins, and no match gives null.
            return _customPins.FirstOrDefault(m => m.Position == new Position(marker.Position.Latitude, marker.Position.Longitude));
        }
    }
}
