/*
 * Contracts NavigationHelper uses to pass a navigation parameter into a view model and, for result
 * navigations, the task the view model completes to answer.
 */
using System.Threading.Tasks;
using Amp.Forms.Navigation;

namespace Amp.Forms.ViewModels
{
    public interface IAmpViewModel<TParameter>
    {
        void OnPrepare(TParameter parameter);
    }

    public interface IAmpViewModelResult<TResult>
    {
        TaskCompletionSource<NavigationResult<TResult>> CloseTask { get; set; }
    }

    public interface IAmpViewModel<TParameter, TResult> : IAmpViewModel<TParameter>, IAmpViewModelResult<TResult>
    {
    }
}
