/*
 * Carries whether search mode was switched on or off as one read-only flag.
 */
namespace ZalraLin.Core.Messages
{
    public class SearchModeChangedMessage
    {
        public SearchModeChangedMessage(bool isSearchMode)
        {
            IsSearchMode = isSearchMode;
        }

        public bool IsSearchMode { get; }
    }
}
