using SOLVATIA.Backend;
using Xunit;

namespace SOLVATIA.Mobile.Tests
{
    /// <summary>
    /// The menu tab's jobs: change the PIN, read the rules, refuse to take part and log out.
    /// </summary>
    public class MenuJobTests : AppTest
    {
        [Fact]
        public void ChangePinAsksOldNewAndRepeatThenSavesIt()
        {
            ToMenu();
            Phone.Tap("Change PIN");
            // Field #1 first takes the current PIN, which is checked against the stored one; only
            // a match moves on to asking for the new PIN.
            Assert.Contains("Enter a new PIN", Phone.Type("#1", Pin));
            Assert.Contains("Confirm the new PIN", Phone.Type("#1", "5678"));
            // After the mismatch, field #1 takes the confirmation again, so the next 5678
            // completes the change.
            Assert.Contains("The PINs do not match", Phone.Type("#1", "5679"));

            var screen = Phone.Type("#1", "5678");
            Assert.Contains("(FullPagePopup)", screen);
            Assert.Contains("Your PIN has been changed.", screen);
            // Account() reads secure storage, so this proves the new PIN was saved and not only
            // shown.
            Assert.Equal("5678", Account().PinCode);

            Assert.Contains("(MenuPage)", Phone.Tap("Done"));
        }

        [Fact]
        public void WrongOldPinKeepsTheStoredPin()
        {
            ToMenu();
            Phone.Tap("Change PIN");

            var screen = Phone.Type("#1", "9999");

            Assert.Contains("Wrong PIN", screen);
            // The stored account still holds the PIN set during sign-in.
            Assert.Equal(Pin, Account().PinCode);
        }

        [Fact]
        public void TermsAndRulesOpenInTheBrowserBesideTheVersion()
        {
            var screen = ToMenu();
            Assert.Contains("v.1.0.0 (1)", screen);

            Phone.Tap("Terms and conditions");
            Phone.Tap("Program rules");

            Assert.Contains("[browser] https://rewards-admin.example/ApplicationUsageRules", Printed.ToString());
            Assert.Contains("[browser] https://rewards-admin.example/ParticipationRules", Printed.ToString());
        }

        [Fact]
        public void RefusingToTakePartSendsTheReason()
        {
            ToMenu();
            Assert.Contains("--- popup QuestionsAboutParticipationProgramPopupPage", Phone.Tap("Leave the program"));
            Assert.Contains("--- popup ReasonPopupPage", Phone.Tap("Yes"));
            Phone.Tap("The rewards are too small");

            var screen = Phone.Tap("Confirm");

            Assert.Contains("--- popup ConfirmPopupPage", screen);
            var contact = Backend.Store.Find("Contact", "contact-1");
            Assert.Equal("SmallRewardAmount", Store.Str(contact, "DeclineParticipationReasoncode"));
            Assert.Equal("true", Store.Str(contact, "DeclinedParticipationProgram"));
            Assert.Null(contact["Item1"]);
        }

        [Fact]
        public void LogOutClearsTheAccountAndRestartsAtLogin()
        {
            ToMenu();
            Assert.Contains("--- popup BottomPopup", Phone.Tap("Log out"));

            var screen = Phone.Tap("Confirm");

            Assert.Contains("(LoginPage)", screen);
            Assert.Null(Account());
            // Logging out also resets the stored acceptance of the participation rules.
            Assert.False(IntroLaunchSettings.IsParticipationRulesConfirmed);
            // A restart without a new install keeps the local database and storage, so landing on
            // the login page shows that the logout persisted.
            Assert.Contains("(LoginPage)", StartApp(newInstall: false));
        }

        private string ToMenu()
        {
            ToHome();
            return TapPastTip("Menu");
        }
    }
}
