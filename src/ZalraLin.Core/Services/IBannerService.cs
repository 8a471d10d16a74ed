/*
 * Declares fetching, asynchronously, the banner text for a given coupon mode.
 */
using System.Threading.Tasks;
using ZalraLin.Core.ViewModels.ItemsViewModel;

namespace ZalraLin.Core.Services
{
    public interface IBannerService
    {
        Task<string> GetBanner(CouponMode couponMode);
    }
}
