namespace PerfectTube.Pages
{
    public sealed partial class TipsPage : BasicPage
    {
        public TipsPage()
        {
            this.InitializeComponent();
        }
    }
}
