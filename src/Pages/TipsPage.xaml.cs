using PerfectTube.Common;
using Windows.UI.Xaml.Navigation;

namespace PerfectTube.Pages
{
    public sealed partial class TipsPage : BasicPage
    {
        private readonly NavigationHelper navigationHelper;

        public TipsPage()
        {
            this.InitializeComponent();
            this.navigationHelper = new NavigationHelper(this);
        }

        protected override void OnNavigatedTo(NavigationEventArgs e)
        {
            this.navigationHelper.OnNavigatedTo(e);
        }

        protected override void OnNavigatedFrom(NavigationEventArgs e)
        {
            this.navigationHelper.OnNavigatedFrom(e);
        }
    }
}
