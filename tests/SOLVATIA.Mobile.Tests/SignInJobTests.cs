/*
 * Drives the sign-in flows of the phone app from a fresh start and checks the stored account, the
 * backend Contact and RefreshToken records, and the printed phone output. ToLogin and SignIn bring
 * the app to the login and PIN pages, and Account gives the stored account, which is null after a
 * log-out. ExpireAccessToken prepares the token cases by issuing a token that has already expired
 * and saving it in the app's secure store. When the refresh should succeed, that token is also
 * saved beside the account's refresh token. The remaining tests check which page follows the
 * agreement, a PIN, a restricted area or a return to the app.
 */
using SOLVATIA.Mobile.Services.Auth;
using System;
using Xunit;

namespace SOLVATIA.Mobile.Tests
{
    /// <summary>
    /// The sign-in jobs from a new install: onboarding, login, the user agreement, a new PIN and
    /// the unlock, forgot PIN, the silent token refresh and the lock when the user comes back.
    /// </summary>
    public class SignInJobTests : AppTest
    {
        [Fact]
        public void FirstRunShowsThreeSlidesThenLogin()
        {
            var screen = StartApp();
            Assert.Contains("[slide 1/3]", screen);

            // Got it is tapped once for each slide, and the third tap leads to login.
            Assert.Contains("[slide 2/3]", Phone.Tap("Got it"));
            Assert.Contains("[slide 3/3]", Phone.Tap("Got it"));
            Assert.Contains("(LoginPage)", Phone.Tap("Got it"));
        }

        [Fact]
        public void LoginChecksTheFieldsThenSignsInWithTheFullNumber()
        {
            ToLogin();

            // Each incomplete or wrong entry is refused by the app itself, so no refresh token is
            // issued until both fields are right.
            Assert.Contains("Please fill in all the fields.", Phone.Tap("Sign in"));
            Phone.Type("LoginField", "50123");
            Assert.Contains("Please check the data you entered.", Phone.Tap("Sign in"));
            Phone.Type("LoginField", UserPhone);
            Assert.Contains("Please fill in all the fields.", Phone.Tap("Sign in"));
            Assert.Empty(Backend.Store["RefreshToken"]);

            // Typing the password into a valid form signs in without a tap on Sign in.
            var screen = Phone.Type("PasswordField", UserPassword);

            // contact-1 confirmed the rules on the server, so the agreement is skipped.
            Assert.Contains("(NewPinCodePage)", screen);
            // The stored username is the typed number with the +380 prefix added.
            Assert.Equal("+380" + UserPhone, Account().Username);
        }

        [Fact]
        public void LoginPageSendsTheRecoverySmsAndCallsSupport()
        {
            ToLogin();

            Phone.Tap("Tap here");
            Phone.Tap("CallButton");

            // The SMS and dialer calls show only in the printed output of the test phone.
            Assert.Contains("[sms] 3100: 2222", Printed.ToString());
            Assert.Contains("[dialer] 0800123456", Printed.ToString());
        }

        [Fact]
        public void WrongPasswordShowsTheErrorAndStays()
        {
            ToLogin();
            Phone.Type("LoginField", UserPhone);

            var screen = Phone.Type("PasswordField", "wrong");

            Assert.Contains("(LoginPage)", screen);
            Assert.Contains("Please check the data you entered.", screen);
            // A refused login stores no account.
            Assert.Null(Account());
        }

        [Fact]
        public void AcceptingTheAgreementUpdatesTheContactThenAsksForAPin()
        {
            ToLogin();
            Phone.Type("LoginField", AdminPhone);
            var screen = Phone.Type("PasswordField", AdminPassword);
            Assert.Contains("(UserAgreementPage)", screen);
            Assert.Contains("Personal data", screen);

            screen = Phone.Tap("Accept");

            Assert.Contains("(NewPinCodePage)", screen);
            var contact = Backend.Store.Find("Contact", "contact-2");
            // ToJsonString gives the JSON text, so both flags must be the boolean true and not a
            // string.
            Assert.Equal("true", contact["IsParticipationRulesConfirmed"]?.ToJsonString());
            Assert.Equal("true", contact["IsPersonalUsageDataConfirmed"]?.ToJsonString());
            Assert.StartsWith("v.", (string)contact["MobAppVersion"]);
            // No Item1 field may be written to the contact.
            Assert.Null(contact["Item1"]);
        }

        [Fact]
        public void NewPinUnlocksAndOpensTheChoiceOfPointOfSale()
        {
            var screen = SignIn();
            Assert.Contains("(PinCodePage)", screen);
            // The new PIN is stored on the account before the first unlock.
            Assert.Equal(Pin, Account().PinCode);

            screen = Phone.Type("EnterPinField", Pin);

            Assert.Contains("(PosSelectionPage)", screen);
            var contact = Backend.Store.Find("Contact", "contact-1");
            // The unlock sets LastLoginDate, and that time, read as UTC, must lie within the last
            // minute.
            Assert.True(DateTime.UtcNow - DateTime.Parse((string)contact["LastLoginDate"]).ToUniversalTime() < TimeSpan.FromMinutes(1));
        }

        [Fact]
        public void WrongPinThreeTimesLogsOut()
        {
            SignIn();

            Assert.Contains("(PinCodePage)", Phone.Type("EnterPinField", "1111"));
            Assert.Contains("(PinCodePage)", Phone.Type("EnterPinField", "2222"));
            // Two wrong PINs keep the PIN page, and the third logs out and removes the account.
            var screen = Phone.Type("EnterPinField", "3333");

            Assert.Contains("(LoginPage)", screen);
            Assert.Null(Account());
        }

        [Fact]
        public void UnlockInsideARestrictedAreaShowsAccessDenied()
        {
            SignIn();
            // The location changes after sign-in, so only the unlock happens inside the restricted
            // area.
            Environment.SetEnvironmentVariable("PHONE_LOCATION", "49.9935,36.2304");

            var screen = Phone.Type("EnterPinField", Pin);

            Assert.Contains("(PinCodePage)", screen);
            Assert.Contains("--- popup BottomPopup", screen);
            Assert.Contains("Access denied", screen);
        }

        [Fact]
        public void ForgotPinLogsOutToLogin()
        {
            SignIn();

            // On the PIN page this link is the forgot-PIN action.
            var screen = Phone.Tap("Tap here");

            Assert.Contains("(LoginPage)", screen);
            Assert.Null(Account());
            // A restart without a new install still lands on login, so the log-out was kept.
            Assert.Contains("(LoginPage)", StartApp(newInstall: false));
        }

        [Fact]
        public void ExpiredTokenIsRefreshedForEachCallOfHomeAndTheCallsRetried()
        {
            ToHome();
            // The expired token is kept so the test can show below that the app replaced it.
            var expired = ExpireAccessToken(refuseRefresh: false);
            Backend.Store.Find("Contact", "contact-1")["StarsAmountCurrentQuarter"] = 42;

            // Home's two calls each get a 401 and each refresh with the same refresh token.
            var screen = Phone.Pull();

            Assert.Contains("(MainPage)", screen);
            Assert.Contains("42\nSilver league\n", screen);
            var account = Account();
            // The account now holds a different token, and the backend accepts it.
            Assert.NotEqual(expired, account.AccessToken);
            Assert.NotNull(Backend.Tokens.Validate(account.AccessToken));
        }

        [Fact]
        public void RefusedRefreshLogsOut()
        {
            SignIn();
            ExpireAccessToken(refuseRefresh: true);

            var screen = Phone.Type("EnterPinField", Pin);

            // The log-out must finish within this step, with no "[not idle" mark on the screen.
            Assert.DoesNotContain("[not idle", screen);
            Assert.Contains("(LoginPage)", screen);
            Assert.Null(Account());
        }

        [Fact]
        public void ComingBackToTheAppAsksForThePinButTheReturnFromTheCameraDoesNot()
        {
            Environment.SetEnvironmentVariable("PHONE_PHOTO", MakePhoto("red.png", SkiaSharp.SKColors.Red));
            ToTasks();
            Phone.Tap("Photo of the display");

            // The return from the camera lands on the photo view, not on the PIN page.
            var screen = Phone.Tap("Thanks");
            Assert.Contains("(PhotoViewTaskPage)", screen);

            // Leaving the app and coming back, unlike the camera return, asks for the PIN.
            screen = Phone.Away();
            Assert.Contains("(PinCodePage)", screen);
            screen = Phone.Type("EnterPinField", Pin);
            Assert.Contains("(PosSelectionPage)", screen);
        }

        private void ToLogin()
        {
            StartApp();
            Phone.Tap("Got it");
            Phone.Tap("Got it");
            Phone.Tap("Got it");
        }

        /// <summary>
        /// Gives the stored account an access token that expired a minute ago (the backend keeps it
        /// as the pair of the account's refresh token), or drops the refresh token so that the
        /// backend refuses the refresh. Returns the expired token.
        /// </summary>
        private string ExpireAccessToken(bool refuseRefresh)
        {
            var account = Account();
            string expired;
            // A lifetime of -60 s makes Issue create a token that expired a minute ago. The
            // finally removes the variable so tokens issued later are valid again.
            Environment.SetEnvironmentVariable("BACKEND_TOKEN_SECONDS", "-60");
            try
            {
                expired = Backend.Tokens.Issue(account.Id, account.Username, "User");
            }
            finally
            {
                Environment.SetEnvironmentVariable("BACKEND_TOKEN_SECONDS", null);
            }

            var pair = Backend.Store.Find("RefreshToken", account.RefreshToken);
            if (refuseRefresh)
            {
                Backend.Store["RefreshToken"].Remove(pair);
            }
            else
            {
                // The paired record gets the expired token, so the backend sees a matching pair
                // when the app asks for a refresh.
                pair["AccessToken"] = expired;
            }

            account.AccessToken = expired;
            // Writing the account back makes the app send the expired token on its next call, and
            // the wait keeps the test from going on before the store is updated.
            AccountProvider.StoreAccountInSecureStoreAsync(account).GetAwaiter().GetResult();
            return expired;
        }
    }
}
