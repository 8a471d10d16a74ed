/*
 * Declares reading and setting whether the app runs in guest mode.
 */
namespace ZalraLin.Core.Services
{
    public interface IGuestModeService
    {
        bool IsGuestMode { get; }

        void SetGuestMode(bool isGuestMode);
    }
}
