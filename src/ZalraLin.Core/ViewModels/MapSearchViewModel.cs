/*
 * Shows campings on a map centred on the user. OnPrepare either rebuilds the list it is given
 * using the current position or, when that list is null, fetches every camping from the client.
 * When no location is available, the centre falls back to the first camping's coordinates. Tapping
 * a pin opens that camping's card by its API id.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using Acr.UserDialogs;
using Amp.Forms.Commands;
using Amp.Forms.Navigation;
using ZalraLin.Client.Extensions;
using ZalraLin.Core.Extensions;
using ZalraLin.Core.ViewModels.ItemsViewModel;
using ZalraLin.Localization;

namespace ZalraLin.Core.ViewModels
{
    public class MapSearchViewModel : BaseViewModel<IList<CampingItemViewModel>>
    {
        private double _userPositionLat;
        private double _userPositionLon;
        private string _title;
        private ObservableCollection<CampingItemViewModel> _campings = new ObservableCollection<CampingItemViewModel>();

        /// <summary>
        /// This is async void, so OnPrepare returns before loading finishes, and the progress
        /// indicator covers the wait.
        /// </summary>
        public override async void OnPrepare(IList<CampingItemViewModel> parameter)
        {
            await ShowNearbyCampings(parameter).WithProgress();
        }

        private async Task ShowNearbyCampings(IList<CampingItemViewModel> campings)
        {
            Position = await GetCurrentLocation();

            if (Position != null)
            {
                UserPositionLat = Position.Latitude;
                UserPositionLon = Position.Longitude;
            }

            if (campings != null)
            {
                // Each item passed in is rebuilt from its Camping with the newly read Position
                // instead of being reused.
                Campings = new ObservableCollection<CampingItemViewModel>(campings.Select(camping => new CampingItemViewModel(camping.Camping, Position)));
            }
            else
            {
                var result = await Client.GetCampings(showAll: true);
                if (!result.IsSuccessful)
                {
                    UserDialogs.Instance.Alert(Master.generic_error_message, Master.generic_error_title);
                    // On failure the method returns early: Campings keeps its previous contents,
                    // and the map centre stays at the user position, or at 0 when there is none.
                    return;
                }
                
                 Campings = new ObservableCollection<CampingItemViewModel>(result.Payload.Campings.Select(camping => new CampingItemViewModel(camping, Position)));
            }

            // With no location and at least one camping, the centre takes the first camping's
            // coordinates. Invariant culture makes "45.5" parse as 45.5 whatever the device
            // locale.
            if (Position == null && Campings.Any())
            {
                var camping = Campings.FirstOrDefault();
                UserPositionLat = double.Parse(camping.Camping.Latitude, System.Globalization.CultureInfo.InvariantCulture);
                UserPositionLon = double.Parse(camping.Camping.Longitude, System.Globalization.CultureInfo.InvariantCulture);
            }

        }

        public ObservableCollection<CampingItemViewModel> Campings
        {
            get => _campings;
            set => SetProperty(ref _campings, value);
        }

        public double UserPositionLat
        {
            get => _userPositionLat;
            set => SetProperty(ref _userPositionLat, value);
        }

        public double UserPositionLon
        {
            get => _userPositionLon;
            set => SetProperty(ref _userPositionLon, value);
        }

        public string Title
        {
            get => _title;
            set => SetProperty(ref _title, value);
        }

        public AsyncCommand<string> PinClickCommand =>
            _pinClickCommand ?? (_pinClickCommand = new AsyncCommand<string>(async campingId =>
        {
                // An id that matches no camping in the list is ignored.
                var camping = Campings.FirstOrDefault(c => c.Camping.ApiId == campingId);
                if (camping == null)
                {
                    return;
                }

                await NavigationHelper.PushAsync<CampingCardViewModel, string>(camping.Camping.ApiId);

        }));
        private AsyncCommand<string> _pinClickCommand;

    }
}
