/*
 * Row view model for a service, holding its title and image URL taken from the service at
 * construction.
 */
using Amp.Forms.ViewModels;
using ZalraLin.Client.Models;
using ZalraLin.Core.Extensions;

namespace ZalraLin.Core.ViewModels.ItemsViewModel
{
    public class ServiceItemViewModel : AmpNotifyPropertyChanged
    {
        
        #region Fields

        private string _name;
        private string _url;

        #endregion

        #region Constructor

        public ServiceItemViewModel(Service service)
        {
            Name = service.Title;
            // Reads service.Image.Src without null checks, so the service must include an image
            // with a source path.
            Url = service.Image.Src.GetUrlWithBaseAddress();
        }

        #endregion

        #region Properties

        public string Name
        {
            get => _name;
            set => SetProperty(ref _name, value);
        }

        public string Url
        {
            get => _url;
            set => SetProperty(ref _url, value);
        }

        #endregion

    }
}
