using Windows.UI.Xaml.Controls;

namespace PerfectTube.MyApps
{
    public class MoreApps
    {
        public class AppInfo
        {
            public string AppId { get; set; }
            public string Name { get; set; }
            public string Description { get; set; }
            public string Icon { get; set; }
        }
    }

    public sealed class promote_icon : UserControl
    {
    }

    public sealed class promote_close : UserControl
    {
    }
}
