/*
 * Pairs a success flag with the value a view model returns when a result navigation closes.
 */
namespace Amp.Forms.Navigation
{
    public class NavigationResult<T>
    {
        public NavigationResult(bool succeeded, T result)
        {
            Succeeded = succeeded;
            Result = result;
        }

        public bool Succeeded { get; }

        public T Result { get; }
    }
}
