using System;
using System.Collections.Generic;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Controls;
using Windows.UI.Xaml.Navigation;

namespace PerfectTube.Common
{
    public class NavigationHelper : DependencyObject
    {
        private RelayCommand _goBackCommand;
        private string _pageKey;

        private Page Page { get; set; }

        private Frame Frame
        {
            get { return this.Page.Frame; }
        }

        public NavigationHelper(Page page)
        {
            this.Page = page;
        }

        public RelayCommand GoBackCommand
        {
            get
            {
                if (_goBackCommand == null)
                {
                    _goBackCommand = new RelayCommand(() => this.GoBack(), () => this.CanGoBack());
                }
                return _goBackCommand;
            }
            set { _goBackCommand = value; }
        }

        public virtual bool CanGoBack()
        {
            return this.Frame != null && this.Frame.CanGoBack;
        }

        public virtual void GoBack()
        {
            if (this.CanGoBack())
            {
                this.Frame.GoBack();
            }
        }

        public event LoadStateEventHandler LoadState;

        public event SaveStateEventHandler SaveState;

#if WINDOWS_PHONE_APP
        private void HardwareButtons_BackPressed(object sender, Windows.Phone.UI.Input.BackPressedEventArgs e)
        {
            if (this.GoBackCommand.CanExecute(null))
            {
                e.Handled = true;
                this.GoBackCommand.Execute(null);
            }
        }
#endif

        public void OnNavigatedTo(NavigationEventArgs e)
        {
#if WINDOWS_PHONE_APP
            Windows.Phone.UI.Input.HardwareButtons.BackPressed += HardwareButtons_BackPressed;
#endif
            if (this.Frame == null)
            {
                return;
            }
            var frameState = SuspensionManager.SessionStateForFrame(this.Frame);
            this._pageKey = "Page-" + this.Frame.BackStack.Count;
            Dictionary<string, object> pageState = null;
            if (e.NavigationMode == NavigationMode.New)
            {
                var nextPageKey = this._pageKey;
                int nextPageIndex = this.Frame.BackStack.Count;
                while (frameState.Remove(nextPageKey))
                {
                    nextPageIndex++;
                    nextPageKey = "Page-" + nextPageIndex;
                }
            }
            else
            {
                object state;
                if (frameState.TryGetValue(this._pageKey, out state))
                {
                    pageState = state as Dictionary<string, object>;
                }
            }
            if (this.LoadState != null)
            {
                this.LoadState(this, new LoadStateEventArgs(pageState));
            }
        }

        public void OnNavigatedFrom(NavigationEventArgs e)
        {
#if WINDOWS_PHONE_APP
            Windows.Phone.UI.Input.HardwareButtons.BackPressed -= HardwareButtons_BackPressed;
#endif
            if (this.Frame == null || this._pageKey == null)
            {
                return;
            }
            var frameState = SuspensionManager.SessionStateForFrame(this.Frame);
            var pageState = new Dictionary<string, object>();
            if (this.SaveState != null)
            {
                this.SaveState(this, new SaveStateEventArgs(pageState));
            }
            frameState[_pageKey] = pageState;
        }
    }

    public delegate void LoadStateEventHandler(object sender, LoadStateEventArgs e);

    public delegate void SaveStateEventHandler(object sender, SaveStateEventArgs e);

    public class LoadStateEventArgs : EventArgs
    {
        public Dictionary<string, object> PageState { get; private set; }

        public LoadStateEventArgs(Dictionary<string, object> pageState)
        {
            this.PageState = pageState;
        }
    }

    public class SaveStateEventArgs : EventArgs
    {
        public Dictionary<string, object> PageState { get; private set; }

        public SaveStateEventArgs(Dictionary<string, object> pageState)
        {
            this.PageState = pageState;
        }
    }
}
