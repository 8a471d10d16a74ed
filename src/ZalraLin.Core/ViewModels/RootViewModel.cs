/*
 * Relays search mode changes from HomeViewModel to whatever handler is assigned to
 * OnSearchModeChanged. It also keeps the partner list passed in on navigation and exposes the
 * current guest flag. The subscription is removed in OnDestroy.
 */
using System;
using System.Collections.Generic;
using ZalraLin.Client.Models;
using ZalraLin.Core.Messages;
using Xamarin.Forms;

namespace ZalraLin.Core.ViewModels
{
    public class RootViewModel : BaseViewModel<List<Partner>>
    {
        public RootViewModel()
        {
            MessagingCenter.Subscribe<HomeViewModel, SearchModeChangedMessage>(this, "SearchModeChangedMessage", (sender, message) =>
            {
                // The null-conditional call drops any message that arrives before a handler is
                // assigned.
                OnSearchModeChanged?.Invoke(message);
            });
        }

        public override void OnDestroy()
        {
            base.OnDestroy();
            MessagingCenter.Unsubscribe<HomeViewModel, SearchModeChangedMessage>(this, "SearchModeChangedMessage");
        }

        public Action<SearchModeChangedMessage> OnSearchModeChanged;
        public List<Partner> Partners { get; set; }
        public override void OnPrepare(List<Partner> parameter)
        {
            Partners = parameter;
        }
        public bool IsGuestMode()
        {
            return GuestModeService.IsGuestMode;
        }
    }
}
