/*
 * Keeps the app's guest-mode flag in memory and broadcasts "GuestModeChangedMessage" through
 * MessagingCenter whenever it actually changes.
 */
using Amp.Caching;
using Xamarin.Forms;

namespace ZalraLin.Core.Services.Impl
{
    public class GuestModeService : IGuestModeService
    {
        private readonly ICacheService _cacheService;

        public bool IsGuestMode { get; private set; }
        private bool _isGuestMode;

        public GuestModeService(ICacheService cacheService)
        {
            _cacheService = cacheService;
        }

        public void SetGuestMode(bool isGuestMode)
        {
            // Setting the same value again is ignored, so subscribers only hear about real
            // changes.
            if (_isGuestMode == isGuestMode)
                return;
            
            _isGuestMode = isGuestMode;
            IsGuestMode = _isGuestMode;

            // Listeners read IsGuestMode from the sender; it is updated before the send.
            MessagingCenter.Send(this, "GuestModeChangedMessage");
        }

    }
}
