/*
 * Turns a CampingActivity model into display values that can be bound: its title, its image source
 * resolved through GetUrlWithBaseAddress, and the titles of its nested activities. All three are
 * set once in the constructor through setters that raise change notifications via SetProperty.
 */
using System.Collections.Generic;
using System.Linq;
using Amp.Forms.ViewModels;
using ZalraLin.Client.Models;
using ZalraLin.Core.Extensions;

namespace ZalraLin.Core.ViewModels.ItemsViewModel
{
    public class ActivityItemViewModel : AmpNotifyPropertyChanged
    {
        private string _name;
        private string _url;
        private List<string> _subActivities;

        public ActivityItemViewModel(CampingActivity activity)
        {
            Name = activity.Title;
            Url = activity.Image.Src.GetUrlWithBaseAddress();
            // ToList makes a new list, so later changes to activity.Activities do not show up in
            // SubActivities.
            SubActivities = activity.Activities.Select(a => a.Title).ToList();
        }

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
        public List<string> SubActivities
        {
            get => _subActivities;
            set => SetProperty(ref _subActivities, value);
        }
    }
}
