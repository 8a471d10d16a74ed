using System.Threading.Tasks;
using Amp.Logging;

namespace Amp.Forms.ViewModels
{
    public abstract class AmpViewModel : AmpNotifyPropertyChanged
    {
        protected AmpViewModel()
        {
            // Named after the runtime subclass, so log lines show the concrete view model.
            Logger = LoggerFactory.GetLogger(GetType().Name);
        }

        protected ILogger Logger { get; }

        // Called by the page on each appearance; firstTime only on the first one of that page.
        public virtual Task OnAppearing(bool firstTime) => Task.CompletedTask;

        /// <summary>
        /// Called by the page on every disappearance, including before a push covers it.
        /// </summary>
        public virtual Task OnDisappearing() => Task.CompletedTask;

        // Called by NavigationHelper once the page has been shown.
        public virtual Task OnStart() => Task.CompletedTask;

        // Called once when the page leaves navigation for good.
        public virtual void OnDestroy()
        {
        }
    }
}
