// Stand-in for Windows.UI.Xaml.Controls.ContentDialog (WinRT): a dialog that waits for a button or Hide.
using System;
using System.Threading.Tasks;
using Windows.Foundation;

namespace Windows.UI.Xaml.Controls
{
    public enum ContentDialogResult
    {
        None,
        Primary,
        Secondary
    }

    public sealed class ContentDialogButtonClickEventArgs
    {
        internal ContentDialogButtonClickEventArgs()
        {
        }

        public bool Cancel { get; set; }
    }

    public class ContentDialog : ContentControl
    {
        private TaskCompletionSource<ContentDialogResult> _showing;

        public static ContentDialog Current { get; private set; }

        public object Title { get; set; }

        public string PrimaryButtonText { get; set; }

        public string SecondaryButtonText { get; set; }

        public event TypedEventHandler<ContentDialog, ContentDialogButtonClickEventArgs> PrimaryButtonClick;

        public event TypedEventHandler<ContentDialog, ContentDialogButtonClickEventArgs> SecondaryButtonClick;

        public IAsyncOperation<ContentDialogResult> ShowAsync()
        {
            var showing = new TaskCompletionSource<ContentDialogResult>(TaskCreationOptions.RunContinuationsAsynchronously);
            _showing = showing;
            Current = this;
            SetLive(true);
            return showing.Task.AsAsyncOperation();
        }

        public void Hide()
        {
            Close(ContentDialogResult.None);
        }

        public void PressPrimary()
        {
            Press(PrimaryButtonClick, ContentDialogResult.Primary);
        }

        private void Press(TypedEventHandler<ContentDialog, ContentDialogButtonClickEventArgs> handler, ContentDialogResult result)
        {
            var args = new ContentDialogButtonClickEventArgs();
            handler?.Invoke(this, args);
            if (!args.Cancel)
            {
                Close(result);
            }
        }

        private void Close(ContentDialogResult result)
        {
            var showing = _showing;
            if (showing == null)
            {
                return;
            }
            _showing = null;
            if (Current == this)
            {
                Current = null;
            }
            showing.TrySetResult(result);
            SetLive(false);
        }
    }
}
