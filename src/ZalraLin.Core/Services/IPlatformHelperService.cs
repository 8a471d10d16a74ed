/*
 * Declares a platform line count for a label and opening the store page.
 */
namespace ZalraLin.Core.Services
{
    public interface IPlatformHelperService : IService
    {
        int GetNumberOfLinesForLabel(string text, float width, bool isHeadline);

        void OpenInAppStore();
    }
}
