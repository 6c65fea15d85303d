/*
 * Shows a dialog for choosing between two localized comment sort orders, remembering the choice in
 * local settings under "CommentOrderBy". The constructor fills the list and preselects the stored
 * index. SelectCommentOrderAsync shows the dialog, then asks GetData for the label, which is
 * returned and saved only when the selection changed. Cancel clears the selection so GetData
 * returns null.
 */
using System;
using System.Threading.Tasks;
using Windows.ApplicationModel.Resources;
using Windows.Media.Playback;
using Windows.Storage;
using Windows.UI.Popups;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Controls;
using Windows.UI.Xaml.Controls.Primitives;
using Windows.UI.Xaml.Data;
using Windows.UI.Xaml.Input;
using Windows.UI.Xaml.Media;
using Windows.UI.Xaml.Navigation;

namespace PerfectTube.Controls
{
    public sealed partial class CommentOrderByControl : UserControl
    {
        /// <summary>
        /// Index read from settings at construction, kept to detect whether the user changed the
        /// selection.
        /// </summary>
        int value = 0;
        private ResourceLoader loader = new ResourceLoader();

        public CommentOrderByControl()
        {
            this.InitializeComponent();
            MainListView.ItemsSource = new string[] { loader.GetString("OrderByTop"), loader.GetString("OrderByNew") };
            // Falls back to 0, the first item, when no setting is stored.
            value = ApplicationData.Current.LocalSettings.Values.ContainsKey("CommentOrderBy") ? (int)ApplicationData.Current.LocalSettings.Values["CommentOrderBy"] : 0;
            MainListView.SelectedIndex = value;
        }

        public static async Task<string> SelectCommentOrderAsync()
        {
            var resource = new ResourceLoader();

            ContentDialog dialog = new ContentDialog()
            {
                Content = new CommentOrderByControl(),
                PrimaryButtonText = resource.GetString("OK"),
                SecondaryButtonText = resource.GetString("Cancel")
            };
            var orderSelector = dialog.Content as CommentOrderByControl;
            dialog.PrimaryButtonClick += (sender, args) => { dialog.Hide(); };
            dialog.SecondaryButtonClick += (sender, args) => { orderSelector.Cancel(); dialog.Hide(); };
            await dialog.ShowAsync();
            // Reached after the dialog closes by either button.
            return orderSelector.GetData();
        }

        private string GetData()
        {
            // Example: stored 0, user picks 1, so 1 is saved and the second label returned;
            // picking 0 again or cancelling (-1) returns null.
            if (value != MainListView.SelectedIndex && MainListView.SelectedIndex != -1)
            {
                ApplicationData.Current.LocalSettings.Values["CommentOrderBy"] = MainListView.SelectedIndex;
                return MainListView.SelectedItem as string;
            }
            else
            {
                return null;
            }
        }

        private void Cancel()
        {
            MainListView.SelectedIndex = -1;
            MainListView.SelectedItem = null;
        }
    }
}
