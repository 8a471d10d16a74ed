/*
 * Declares an asynchronous check of whether an update prompt should show.
 */
using System.Threading.Tasks;

namespace ZalraLin.Core.Services
{
    public interface IVersionService
    {
        Task<bool> ShouldShowUpdate();
    }
}
