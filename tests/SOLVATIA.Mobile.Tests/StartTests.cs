using Xunit;

namespace SOLVATIA.Mobile.Tests
{
    public class StartTests : AppTest
    {
        [Fact]
        public void NewUserReachesTheHomeTabs()
        {
            var screen = ToHome();

            Assert.Contains("(MainPage)", screen);
            Assert.Contains("[*Home*]", screen);
        }
    }
}
