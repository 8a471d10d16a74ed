/*
 * Defines a Xamarin.Forms map that keeps its pins in step with a bound collection of camping view
 * models and recenters on a bound user position. When Campings changes, the new collection is
 * diffed against the old one by camping name. Pins are removed for campings that have left the
 * collection, and CustomPin objects are added for newcomers that carry coordinates. Latitude and
 * longitude arrive as two separate bindable properties. Each change handler moves the map only
 * once both values are non-zero.
 */
using ZalraLin.Core.ViewModels.ItemsViewModel;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Windows.Input;
using Xamarin.Forms;
using Xamarin.Forms.Maps;

namespace ZalraLin.Core.Controls
{
    public class CustomMap : Map
    {
        /// <summary>
        /// Holds the same CustomPin objects that CampingsChanged adds to Pins, typed as CustomPin.
        /// Entries are always added to and removed from both lists together.
        /// </summary>
        public List<CustomPin> CustomPins = new List<CustomPin>();

        public CustomMap() : base()
        {
            // Turns on display of the device user's own location for every instance.
            IsShowingUser = true;
        }


        /// <summary>
        /// Each change runs CampingsChanged, which updates only the differences instead of
        /// rebuilding every pin.
        /// </summary>
        public static readonly BindableProperty CampingsProperty = BindableProperty.Create(               
            propertyName: "Campings",
            returnType: typeof(IEnumerable<CampingItemViewModel>),
            declaringType: typeof(CustomMap),
            defaultValue: new List<CampingItemViewModel>(),
            defaultBindingMode: BindingMode.OneWay,
            propertyChanged: CampingsChanged);


        public System.Action SelectPinAgain { get; set; }

        /// <summary>
        /// A value of zero counts as unset here. The map moves only when this and UserPositionLon
        /// are both non-zero.
        /// </summary>
        public static readonly BindableProperty UserPositionLatProperty = BindableProperty.Create(
            propertyName: "UserPositionLat",
            returnType: typeof(double),
            declaringType: typeof(CustomMap),
            defaultValue: default(double),
            defaultBindingMode: BindingMode.OneWay,
            propertyChanged: UserPositionLatChanged);

        public double UserPositionLat
        {
            get { return (double)GetValue(UserPositionLatProperty); }
            set { SetValue(UserPositionLatProperty, value); }
        }

        public static readonly BindableProperty UserPositionLonProperty = BindableProperty.Create(
            propertyName: "UserPositionLon",
            returnType: typeof(double),
            declaringType: typeof(CustomMap),
            defaultValue: default(double),
            defaultBindingMode: BindingMode.OneWay,
            propertyChanged: UserPositionLonChanged);

        public double UserPositionLon
        {
            get { return (double)GetValue(UserPositionLonProperty); }
            set { SetValue(UserPositionLonProperty, value); }
        }

        public IList<CampingItemViewModel> Campings
        {
            get { return (IList<CampingItemViewModel>)GetValue(CampingsProperty); }
            set { SetValue(CampingsProperty, value); }
        }

        public static readonly BindableProperty PinClickCommandProperty = BindableProperty.Create(
            propertyName: "PinClickCommand",
            returnType: typeof(ICommand),
            declaringType: typeof(CustomMap),
            defaultValue: default(ICommand),
            defaultBindingMode: BindingMode.OneWay,
            propertyChanged: PinClickCommandChanged);

        public ICommand PinClickCommand
        {
            get { return (ICommand)GetValue(PinClickCommandProperty); }
            set { SetValue(PinClickCommandProperty, value); }
        }

        /// <summary>
        /// Compares by Name through CampingItemViewModelComparer. For example, old {A, B} and new
        /// {B, C} give toBeAdded {C} and toBeRemoved {A}, so B's pin stays untouched. A null new
        /// value leaves all pins as they are, and a null old value is treated as an empty list.
        /// </summary>
        private static void CampingsChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var control = (CustomMap)bindable;
            if (newValue != null)
            {
                var newList = ((IEnumerable<CampingItemViewModel>)newValue).ToList();
                var oldList = ((IEnumerable<CampingItemViewModel>)oldValue)?.ToList() ?? new List<CampingItemViewModel>();

                var comparer = new CampingItemViewModelComparer();
                var toBeAdded = newList.Except(oldList, comparer).ToList();
                var toBeRemoved = oldList.Except(newList, comparer).ToList();

                foreach (var campingToRemove in toBeRemoved)
                {
                    // Pins are matched by Label, which was set from the camping name. CustomPins
                    // are matched by the camping's ApiId.
                    var pinToRemove = control.Pins.FirstOrDefault(p => p.Label == campingToRemove.Name);
                    control.Pins.Remove(pinToRemove);
                    var customPinToRemove = control.CustomPins.FirstOrDefault(p => p.CampingId == campingToRemove.Camping.ApiId);
                    control.CustomPins.Remove(customPinToRemove);
                }

                foreach (var camping in toBeAdded)
                {
                    // Campings missing either coordinate get no pin. Coordinates are strings
                    // parsed with the invariant culture, so "48.85" reads as 48.85 on any device
                    // locale. A non-numeric string makes double.Parse throw.
                    if (camping.Camping.Latitude != null && camping.Camping.Longitude != null)
                    {
                        var pin = new CustomPin()
                        {
                            Position = new Position(double.Parse(camping.Camping.Latitude, CultureInfo.InvariantCulture), double.Parse(camping.Camping.Longitude, CultureInfo.InvariantCulture)),
                            CampingName = camping.Name,
                            Label = camping.Name,
                            City = camping.City,
                            Distance = camping.Distance,
                            CouponsCount = camping.CouponsCount,
                            CampingId = camping.Camping.ApiId,
                        };
                        // The same object goes into both lists, so a later removal can find it in
                        // Pins by label and in CustomPins by id.
                        control.Pins.Add(pin);
                        control.CustomPins.Add(pin);
                    }
                }
            }
        }      

        /// <summary>
        /// Moves the map to a 50-mile radius around the stored latitude and the new longitude. A
        /// coordinate of exactly 0 never triggers a move.
        /// </summary>
        private static void UserPositionLonChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var control = (CustomMap)bindable;
            var lon = (double)newValue;

            if (control.UserPositionLat != default(double) && lon != default(double))
            {

                control.MoveToRegion(MapSpan.FromCenterAndRadius(new Position(control.UserPositionLat, lon), Distance.FromMiles(50)));
            }

        }

        /// <summary>
        /// Mirrors UserPositionLonChanged, so whichever value arrives second performs the move. For
        /// example, setting lat 45 and then lon 7 gives a single move centered on (45, 7).
        /// </summary>
        private static void UserPositionLatChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var control = (CustomMap)bindable;
            var lat = (double)newValue;

            if (control.UserPositionLon != default(double) && lat != default(double))
            {

                control.MoveToRegion(MapSpan.FromCenterAndRadius(new Position(lat, control.UserPositionLon), Distance.FromMiles(50)));
            }

        }

        private static void PinClickCommandChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var control = (CustomMap)bindable;
            if (newValue != null)
            {
                control.PinClickCommand = (ICommand)newValue;
            }
        }
    }
    /// <summary>
    /// Treats two campings as equal when their Name strings match. Except relies on GetHashCode
    /// agreeing with Equals, which holds because both methods use Name.
    /// </summary>
    public class CampingItemViewModelComparer : IEqualityComparer<CampingItemViewModel>
    {
        public bool Equals(CampingItemViewModel x, CampingItemViewModel y)
        {
            // A null on either side compares as unequal, even when both are null.
            if (x is null || y is null)
                return false;

            return x.Name == y.Name;
        }

        public int GetHashCode(CampingItemViewModel obj)
        {
            if (obj != null)
            {
                return obj.Name.GetHashCode();
            }

            // A null object hashes to 0.
            return 0;
        }
    }

    /// <summary>
    /// A Pin that carries camping fields copied from the view model when the pin is created.
    /// CampingId is the key used to find the pin in CustomPins.
    /// </summary>
    public class CustomPin : Pin
    {
        public string CampingId { get; set; }
        public string CampingName { get; set; }
        public string City { get; set; }
        public string Distance { get; set; }
        public int CouponsCount { get; set; }
    }
}
