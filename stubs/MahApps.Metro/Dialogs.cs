// Stand-in for MahApps.Metro 1.x dialogs (DialogCoordinator and its progress, message and input dialogs), as owned WPF windows.
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;

namespace MahApps.Metro.Controls.Dialogs
{
    public enum MessageDialogStyle
    {
        Affirmative = 0,
        AffirmativeAndNegative = 1
    }

    public enum MessageDialogResult
    {
        Negative = 0,
        Affirmative = 1
    }

    public class MetroDialogSettings
    {
        public string AffirmativeButtonText { get; set; } = "OK";

        public string NegativeButtonText { get; set; } = "Cancel";

        public string DefaultText { get; set; } = string.Empty;
    }

    public interface IDialogCoordinator
    {
        Task<ProgressDialogController> ShowProgressAsync(object context, string title, string message, bool isCancelable = false, MetroDialogSettings settings = null);

        Task<MessageDialogResult> ShowMessageAsync(object context, string title, string message, MessageDialogStyle style = MessageDialogStyle.Affirmative, MetroDialogSettings settings = null);

        Task<string> ShowInputAsync(object context, string title, string message, MetroDialogSettings settings = null);
    }

    public class ProgressDialogController
    {
        private readonly Window _window;
        private readonly TextBlock _message;
        private readonly ProgressBar _progress;
        private bool _closing;

        internal ProgressDialogController(Window window, TextBlock message, ProgressBar progress, bool isCancelable)
        {
            _window = window;
            _message = message;
            _progress = progress;
            // Only the Cancel button or CloseAsync ends the dialog.
            _window.Closing += (s, e) =>
            {
                e.Cancel = !_closing;
                IsCanceled |= isCancelable && !_closing;
            };
        }

        public bool IsCanceled { get; private set; }

        public void SetIndeterminate()
        {
            _progress.IsIndeterminate = true;
        }

        public void SetTitle(string title)
        {
            _window.Title = title;
        }

        public void SetMessage(string message)
        {
            _message.Text = message;
        }

        public Task CloseAsync()
        {
            _closing = true;
            _window.Close();
            return Task.CompletedTask;
        }
    }

    public class DialogCoordinator : IDialogCoordinator
    {
        public static readonly IDialogCoordinator Instance = new DialogCoordinator();

        public Task<ProgressDialogController> ShowProgressAsync(object context, string title, string message, bool isCancelable = false, MetroDialogSettings settings = null)
        {
            var text = new TextBlock { Text = message, TextWrapping = TextWrapping.Wrap };
            var cancel = new Button { Content = (settings ?? new MetroDialogSettings()).NegativeButtonText, Visibility = isCancelable ? Visibility.Visible : Visibility.Collapsed };
            var progress = new ProgressBar { Height = 8, Margin = new Thickness(0, 12, 0, 0) };
            var window = Open(context, title, text, progress, cancel);
            cancel.Click += (s, e) => window.Close();
            return Task.FromResult(new ProgressDialogController(window, text, progress, isCancelable));
        }

        public Task<MessageDialogResult> ShowMessageAsync(object context, string title, string message, MessageDialogStyle style = MessageDialogStyle.Affirmative, MetroDialogSettings settings = null)
        {
            settings = settings ?? new MetroDialogSettings();
            var result = new TaskCompletionSource<MessageDialogResult>();
            var ok = new Button { Content = settings.AffirmativeButtonText, IsDefault = true };
            var cancel = new Button { Content = settings.NegativeButtonText, IsCancel = true, Visibility = style == MessageDialogStyle.AffirmativeAndNegative ? Visibility.Visible : Visibility.Collapsed };
            var window = Open(context, title, new TextBlock { Text = message, TextWrapping = TextWrapping.Wrap }, null, ok, cancel);
            ok.Click += (s, e) => { result.TrySetResult(MessageDialogResult.Affirmative); window.Close(); };
            cancel.Click += (s, e) => window.Close();
            window.Closed += (s, e) => result.TrySetResult(MessageDialogResult.Negative);
            return result.Task;
        }

        public Task<string> ShowInputAsync(object context, string title, string message, MetroDialogSettings settings = null)
        {
            settings = settings ?? new MetroDialogSettings();
            var result = new TaskCompletionSource<string>();
            var input = new TextBox { Text = settings.DefaultText, Margin = new Thickness(0, 12, 0, 0) };
            var ok = new Button { Content = settings.AffirmativeButtonText, IsDefault = true };
            var cancel = new Button { Content = settings.NegativeButtonText, IsCancel = true };
            var window = Open(context, title, new TextBlock { Text = message, TextWrapping = TextWrapping.Wrap }, input, ok, cancel);
            ok.Click += (s, e) => { result.TrySetResult(input.Text); window.Close(); };
            cancel.Click += (s, e) => window.Close();
            window.Closed += (s, e) => result.TrySetResult(null);
            input.Focus();
            return result.Task;
        }

        // Shows a small window owned by the window whose DataContext is the context, keeping that window disabled while it is open.
        private static Window Open(object context, string title, TextBlock message, UIElement body, params Button[] buttons)
        {
            var owner = Application.Current.Windows.OfType<Window>().FirstOrDefault(w => w.DataContext == context && w.IsVisible) ?? Application.Current.MainWindow;
            if (owner != null && !owner.IsVisible)
            {
                owner = null;
            }
            var panel = new StackPanel { Margin = new Thickness(16) };
            panel.Children.Add(message);
            if (body != null)
            {
                panel.Children.Add(body);
            }
            var row = new StackPanel { Orientation = Orientation.Horizontal, HorizontalAlignment = HorizontalAlignment.Right, Margin = new Thickness(0, 16, 0, 0) };
            foreach (var button in buttons)
            {
                button.MinWidth = 80;
                button.Margin = new Thickness(8, 0, 0, 0);
                row.Children.Add(button);
            }
            panel.Children.Add(row);
            var window = new Window
            {
                Title = title,
                Content = panel,
                Width = 420,
                SizeToContent = SizeToContent.Height,
                ResizeMode = ResizeMode.NoResize,
                ShowInTaskbar = false,
                WindowStartupLocation = owner != null ? WindowStartupLocation.CenterOwner : WindowStartupLocation.CenterScreen
            };
            if (owner != null)
            {
                window.Owner = owner;
                owner.IsEnabled = false;
                window.Closed += (s, e) =>
                {
                    owner.IsEnabled = true;
                    owner.Activate();
                };
            }
            window.Show();
            return window;
        }
    }
}
