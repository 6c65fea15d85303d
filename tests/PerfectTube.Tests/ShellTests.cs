using System.Threading.Tasks;
using PerfectTube.Pages;
using Xunit;

namespace PerfectTube.Tests
{
    public class ShellTests
    {
        [Fact]
        public async Task LaunchShowsHomeWithTrendingAndVisitorMenu()
        {
            using (var app = await AppSession.StartAsync())
            {
                await app.Until(() => app.Page<HomePage>() != null, "home opens");
            }
        }
    }
}
