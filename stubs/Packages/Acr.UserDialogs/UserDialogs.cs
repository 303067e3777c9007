// Stand-in for Acr.UserDialogs (not served here): records what would be shown, for tests to read; written from the app's callers.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Acr.UserDialogs
{
    public interface IUserDialogs
    {
        IDisposable Alert(string message, string title = null, string okText = null);
        void ShowLoading(string title = null);
        void HideLoading();
        void ShowError(string message, int timeoutMillis = 2000);
        void ShowInfo(string message, int timeoutMillis = 2000);
        IDisposable Toast(string message, TimeSpan? dismissTimer = null);
    }

    public sealed class ShownDialog
    {
        public ShownDialog(string kind, string message, string title)
        {
            Kind = kind;
            Message = message;
            Title = title;
        }

        public string Kind { get; }
        public string Message { get; }
        public string Title { get; }
        public bool IsDismissed { get; internal set; }

        public override string ToString() => $"{Kind}: {Title} {Message}".Trim();
    }

    public class UserDialogs : IUserDialogs
    {
        private static readonly List<ShownDialog> _shown = new List<ShownDialog>();

        public static IUserDialogs Instance { get; set; } = new UserDialogs();

        /// <summary>Everything shown so far, oldest first (Kind: Alert, Loading, Error, Info, Toast).</summary>
        public static IReadOnlyList<ShownDialog> Shown
        {
            get { lock (_shown) return _shown.ToList(); }
        }

        private static ShownDialog Show(string kind, string message, string title = null)
        {
            var dialog = new ShownDialog(kind, message, title);
            lock (_shown) _shown.Add(dialog);
            return dialog;
        }

        private static IDisposable Dismissable(ShownDialog dialog) => System.Reactive.Disposables.Disposable.Create(() => dialog.IsDismissed = true);

        public IDisposable Alert(string message, string title = null, string okText = null) => Dismissable(Show("Alert", message, title));

        public void ShowLoading(string title = null) => Show("Loading", null, title);

        /// <summary>
        /// Does nothing here, unlike the library, which hides the loading dialog; the Loading entry
        /// is never marked dismissed.
        /// </summary>
        public void HideLoading()
        {
        }

        /// <summary>
        /// The timeout is ignored here; in the library the message hides itself after it, but this
        /// entry is never marked dismissed.
        /// </summary>
        public void ShowError(string message, int timeoutMillis = 2000) => Show("Error", message);

        public void ShowInfo(string message, int timeoutMillis = 2000) => Show("Info", message);

        public IDisposable Toast(string message, TimeSpan? dismissTimer = null) => Dismissable(Show("Toast", message));
    }
}
