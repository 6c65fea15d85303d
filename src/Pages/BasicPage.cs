using Windows.UI.Xaml.Controls;

namespace PerfectTube.Pages
{
    public class BasicPage : Page
    {
    }
}
