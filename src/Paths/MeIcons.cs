using Windows.UI.Xaml.Controls;

namespace PerfectTube.Paths
{
    public sealed class me_channel : UserControl
    {
    }

    public sealed class me_playlist : UserControl
    {
    }

    public sealed class me_favorite : UserControl
    {
    }

    public sealed class me_history : UserControl
    {
    }

    public sealed class me_liked : UserControl
    {
    }

    public sealed class me_subscribe : UserControl
    {
    }

    public sealed class me_watchlater : UserControl
    {
    }

    public sealed class me_login : UserControl
    {
    }

    public sealed class me_logout : UserControl
    {
    }

    public sealed class me_uploaded : UserControl
    {
    }
}
