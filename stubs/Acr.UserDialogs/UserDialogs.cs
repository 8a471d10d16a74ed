// Stands in for Acr.UserDialogs (not served here): the phone's dialogs, printed and recorded instead of shown.
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace Acr.UserDialogs
{
    public interface IUserDialogs
    {
        void Alert(string message, string title = null);

        Task AlertAsync(string message, string title = null);

        Task<bool> ConfirmAsync(string message, string title = null, string okText = null, string cancelText = null);

        Task<PromptResult> PromptAsync(string message, string title = null, string okText = null, string cancelText = null, string placeholder = "");

        void ShowLoading(string title = null);

        void HideLoading();
    }

    public class PromptResult
    {
        public PromptResult(bool ok, string text)
        {
            Ok = ok;
            Text = text;
        }

        public bool Ok { get; }

        public string Text { get; }
    }

    public record ShownDialog(string Kind, string Title, string Message);

    public class UserDialogs : IUserDialogs
    {
        private readonly List<ShownDialog> _shown = new List<ShownDialog>();
        private int _loadingDepth;

        public static UserDialogs Instance { get; } = new UserDialogs();

        public bool ConfirmAnswer { get; set; } = true;

        public string PromptAnswer { get; set; }

        public Action<string> Printer { get; set; } = Console.WriteLine;

        public int LoadingDepth => _loadingDepth;

        public bool IsLoading => _loadingDepth > 0;

        public IReadOnlyList<ShownDialog> Shown
        {
            get
            {
                lock (_shown)
                {
                    return _shown.ToArray();
                }
            }
        }

        public void Clear()
        {
            lock (_shown)
            {
                _shown.Clear();
            }
        }

        public void Alert(string message, string title = null) => Show("Alert", title, message);

        public Task AlertAsync(string message, string title = null)
        {
            Show("Alert", title, message);
            return Task.CompletedTask;
        }

        /// <summary>
        /// No dialog waits for a tap here: the result is ConfirmAnswer at once, where the library
        /// completes the task only when the user picks a button.
        /// </summary>
        public Task<bool> ConfirmAsync(string message, string title = null, string okText = null, string cancelText = null)
        {
            var answer = ConfirmAnswer;
            Show("Confirm", title, message, answer ? okText ?? "OK" : cancelText ?? "Cancel");
            return Task.FromResult(answer);
        }

        /// <summary>
        /// The result comes at once from PromptAnswer, and null counts as Cancel, giving Ok false
        /// with empty text, where the library waits for the user's input.
        /// </summary>
        public Task<PromptResult> PromptAsync(string message, string title = null, string okText = null, string cancelText = null, string placeholder = "")
        {
            var answer = PromptAnswer;
            Show("Prompt", title, message, answer ?? cancelText ?? "Cancel");
            return Task.FromResult(new PromptResult(answer != null, answer ?? string.Empty));
        }

        public void ShowLoading(string title = null)
        {
            Interlocked.Increment(ref _loadingDepth);
            Show("Loading", title, null);
        }

        public void HideLoading()
        {
            if (Interlocked.Decrement(ref _loadingDepth) < 0)
            {
                Interlocked.Exchange(ref _loadingDepth, 0);
            }
        }

        private void Show(string kind, string title, string message, string answer = null)
        {
            lock (_shown)
            {
                _shown.Add(new ShownDialog(kind, title, message));
            }
            Printer?.Invoke($"[{kind}] {title}{(title != null && message != null ? ": " : string.Empty)}{message}{(answer != null ? " -> " + answer : string.Empty)}");
        }
    }
}
