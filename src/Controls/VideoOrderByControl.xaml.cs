/*
 * Shows a modal dialog for picking one of three localized video sort orders and keeps the choice
 * in local settings under "VideoOrderBy". SelectVideoOrderAsync builds the control, shows it in a
 * ContentDialog and, after the dialog closes, asks GetData for the result. The constructor records
 * the saved index in value, so GetData can tell whether the user changed it.
 */
using System;
using System.Threading.Tasks;
using Windows.ApplicationModel.Resources;
using Windows.Storage;
using Windows.UI;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Controls;
using Windows.UI.Xaml.Shapes;

namespace PerfectTube.Controls
{
    public sealed partial class VideoOrderByControl : UserControl
    {
        private ResourceLoader loader = new ResourceLoader();

        public VideoOrderByControl()
        {
            this.InitializeComponent();
            // Item order matters, because the stored setting is the index into this array, not the
            // text.
            this.MainListView.ItemsSource = new[] {
                loader.GetString("searchsort1/Text"),
                loader.GetString("searchsort2/Text"),
                loader.GetString("searchsort3/Text")
                    };
            if (ApplicationData.Current.LocalSettings.Values.ContainsKey("VideoOrderBy"))
            {
                // Settings hold a boxed int, so this direct cast relies on the key having been
                // written by GetData as an int.
                value = (int)ApplicationData.Current.LocalSettings.Values["VideoOrderBy"];
                this.MainListView.SelectedIndex = value;
            }
            else
            {
                // With nothing saved, the second entry (index 1) is preselected as the default.
                value = 1;
                this.MainListView.SelectedIndex = value;
            }
        }
        private int value;

        public async static Task<string> SelectVideoOrderAsync()
        {
            var dialog = new ContentDialog();
            ResourceLoader loader = new ResourceLoader();
            var orderSelector = new VideoOrderByControl();
            dialog.Content = orderSelector;
            dialog.PrimaryButtonText = loader.GetString("OK");
            dialog.SecondaryButtonText = loader.GetString("Cancel");
            dialog.PrimaryButtonClick += (sender, args) => dialog.Hide();
            // Cancel clears the selection before hiding, which makes GetData return null
            // afterward.
            dialog.SecondaryButtonClick += delegate { orderSelector.Cancel(); dialog.Hide(); };
            await dialog.ShowAsync();
            return orderSelector.GetData();
        }

        private string GetData()
        {
            // Returns the chosen text only when the selection differs from the index at open and
            // is not empty. For example, with saved index 1, picking index 2 then OK gives 1 != 2,
            // so 2 is stored and the third string returned. Picking the same entry or cancelling
            // yields null and leaves the setting as is.
            if (value != this.MainListView.SelectedIndex && this.MainListView.SelectedIndex != -1)
            {
                ApplicationData.Current.LocalSettings.Values["VideoOrderBy"] = this.MainListView.SelectedIndex;
                return (string)this.MainListView.SelectedItem;
            }
            return null;
        }
        private void Cancel()
        {
            this.MainListView.SelectedIndex = -1;
            this.MainListView.SelectedItem = null;
        }
    }
}
