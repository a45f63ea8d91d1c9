using Xunit;

namespace VinMobile.Tests
{
    /// <summary>J1-J3: start, requirements check, login to the VinDash.</summary>
    [Collection("LibraryGlobals")]
    public class StartTests : IClassFixture<AppFixture>
    {
        readonly AppFixture app;

        public StartTests(AppFixture app)
        {
            this.app = app;
        }

        [Fact]
        public void FirstStart_ShowsLogin_ThenSeededUserReachesVinDash()
        {
            var screen = app.Boot();
            Assert.Contains("== MainActivity", screen);
            Assert.Contains("-- Dialog \"Login\"", screen);
            Assert.Contains("RadioButton #stage [x]", screen);

            screen = app.LogIn("jsmith", "Sales#2024");
            Assert.DoesNotContain("\"Login\"", screen);
            Assert.Contains("TextView #txt_dealer_name \" Lakeside Motors\"", screen);
            Assert.Contains("TextView #dadv_new \"1 New Leads\"", screen);
            Assert.Contains("TextView #dadv_scheduled \"2 Scheduled\"", screen);
            Assert.Contains("\"Emily Carter\"", screen);
        }

        [Fact]
        public void WrongPassword_KeepsLoginWithServerMessage()
        {
            app.Boot();
            var screen = app.LogIn("jsmith", "wrong");
            Assert.Contains("-- Dialog \"Login\"", screen);
            Assert.True(screen.Contains("-- toast: The user name or password is incorrect."), screen);
            Assert.DoesNotContain("#txt_dealer_name", screen);
        }
    }
}
