/*
 * Removes the four cached user keys one after another, each awaited before the next starts, when
 * user info is cleared.
 */
using System.Threading.Tasks;
using Amp.Caching;

namespace ZalraLin.Core.Extensions
{
    public static class CacheServiceExtensions
    {
        public static async Task ClearUserInfo(this ICacheService cacheService)
        {
            await cacheService.Remove("AppleUserIdentifier");
            await cacheService.Remove("sc_auth");
            await cacheService.Remove("UserEmail");
            await cacheService.Remove("DownloadedCoupon");
        }
    }
}
