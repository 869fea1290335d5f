/*
 * Walks the profile tab of the phone app and checks the Contact records and stored files the
 * backend ends up with. The admin account starts with an empty profile, so its tests go from the
 * onboarding popup through the intro to the edit page. The user account has a filled profile and
 * reaches the tax-number and ID-card photo steps. Camera and gallery return the image that
 * MakePhoto writes and that PHONE_PHOTO names. A refused entry is shown by the page staying where
 * it is and the contact keeping its old value.
 */
using SkiaSharp;
using SOLVATIA.Backend;
using System;
using System.Linq;
using System.Text.Json.Nodes;
using Xunit;

namespace SOLVATIA.Mobile.Tests
{
    /// <summary>
    /// The profile tab: the intro for an empty profile, editing the personal data, the tax-number
    /// and ID-card photos sent for verification.
    /// </summary>
    public class ProfileJobTests : AppTest
    {
        [Fact]
        public void EmptyProfileLeadsFromTheTabToEditing()
        {
            ToHome(AdminPhone, AdminPassword);
            // The first visit to the tab opens an onboarding popup, and Thanks closes it.
            Assert.Contains("--- popup OnboardingPopup", Phone.Tap("Profile"));

            var screen = Phone.Tap("Thanks");
            Assert.Contains("(ProfileIntroPage)", screen);

            screen = Phone.Tap("Complete the profile");
            Assert.Contains("(ProfileEditDataPage)", screen);
            // The empty last-name entry shows that nothing was prefilled.
            Assert.Contains("[entry Last name: ]", screen);
        }

        [Fact]
        public void PersonalDataIsSavedWhenDocumentsAreSentLater()
        {
            ToEditData();
            FillPersonalData("Taras");
            // Save leads to the document choice, and the data must already be stored there, since
            // Send later returns without sending anything more.
            Assert.Contains("(ProfileSelectDocumentMainPage)", Phone.Tap("Save"));

            var screen = Phone.Tap("Send later");

            Assert.Contains("(ProfilePage)", screen);
            Assert.Contains("Shevchenko Taras Hryhorovych", screen);
            var contact = Contact("contact-2");
            Assert.Equal("Taras", Store.Str(contact, "FirstName"));
            Assert.Equal("Shevchenko", Store.Str(contact, "LastName"));
            Assert.Equal("Male", Store.Str(contact, "Gender"));
            // StartsWith allows the stored birthday to carry a time after the date that was typed.
            Assert.StartsWith("1991-03-09", Store.Str(contact, "Birthday"));
        }

        [Fact]
        public void NameWithDigitsIsRefused()
        {
            ToEditData();
            FillPersonalData("Taras1");

            var screen = Phone.Tap("Save");

            Assert.Contains("(ProfileEditDataPage)", screen);
            Assert.Contains("Please check the data you entered.", screen);
            // A null first name means no part of the refused form reached the contact.
            Assert.Null(Store.Str(Contact("contact-2"), "FirstName"));
        }

        [Fact]
        public void TaxNumberPhotoAndNumberGoForVerification()
        {
            ToInnNumber();
            // The entry is found by its placeholder of ten zeros, and the number typed has the
            // required 10 digits.
            Phone.Type("0000000000", "3012345678");
            Assert.Contains("(ProfileSaveDataPage)", Phone.Tap("Send"));
            Phone.Tap("I confirm that the data is correct");

            var screen = Phone.Tap("Save");
            Assert.Contains("Your tax number has been sent for verification.", screen);

            screen = Phone.Tap("Thanks");
            Assert.Contains("(ProfilePage)", screen);
            Assert.Contains("3012345678", screen);
            var contact = Contact("contact-1");
            Assert.Equal("3012345678", Store.Str(contact, "InnNumber"));
            Assert.Equal("NotVerified", Store.Str(contact, "VerificationStatus"));
            // Single expects one stored file, so the photo retaken in ToInnNumber did not add a
            // second one.
            var upload = Backend.Store.Files.Values.Single();
            // The contact's URL is the storage path of that file with its name escaped.
            Assert.Equal($"{Backend.BaseUrl}/.storage/files/{upload.Id}/{Uri.EscapeDataString(upload.Name)}", Store.Str(contact, "InnFileUrl"));
            Assert.EndsWith("_INN.jpg", upload.Name);
            Assert.True(upload.IsPrivate);
        }

        [Fact]
        public void TaxNumberOfNineDigitsIsRefused()
        {
            ToInnNumber();
            // Nine digits is one short of ten, so the page stays and the contact keeps its seeded
            // number.
            Phone.Type("0000000000", "301234567");

            var screen = Phone.Tap("Send");

            Assert.Contains("(ProfileEditInnNumberPage)", screen);
            Assert.Contains("The tax number must have 10 digits", screen);
            Assert.Equal("1234567890", Store.Str(Contact("contact-1"), "InnNumber"));
        }

        [Fact]
        public void IdCardPhotosGoForVerification()
        {
            ToProfile();
            Phone.Tap("Tax number");
            // The front side comes from the camera and the back side from the gallery, and each is
            // confirmed before the next step.
            Assert.Contains("Front side", Phone.Tap("ID card"));
            Assert.Contains("(ProfileViewIdCardPhotoPage)", Phone.Tap("Take a photo"));
            Assert.Contains("Back side", Phone.Tap("ic_confirm"));
            Phone.Tap("Choose from gallery");
            Assert.Contains("(ProfileEditInnNumberPage)", Phone.Tap("ic_confirm"));
            Phone.Tap("Send");
            Phone.Tap("I confirm that the data is correct");

            var screen = Phone.Tap("Save");
            Assert.Contains("Your ID card has been sent for verification.", screen);

            Assert.Contains("(ProfilePage)", Phone.Tap("Thanks"));
            var contact = Contact("contact-1");
            var ids = Backend.Store.Files.Keys.ToList();
            // The two stored files are the two sides of the card, expected in key order as the
            // first and the second passport file.
            Assert.Equal(2, ids.Count);
            Assert.Contains($"/.storage/files/{ids[0]}/", Store.Str(contact, "PassportFile1Url"));
            Assert.Contains($"/.storage/files/{ids[1]}/", Store.Str(contact, "PassportFile2Url"));
            Assert.Equal("NotVerified", Store.Str(contact, "VerificationStatus"));
        }

        private JsonObject Contact(string id) => Backend.Store.Find("Contact", id);

        /// <summary>The admin's empty profile: home, the profile tab, its intro, the edit page.</summary>
        private void ToEditData()
        {
            ToHome(AdminPhone, AdminPassword);
            Phone.Tap("Profile");
            Phone.Tap("Thanks");
            Phone.Tap("Complete the profile");
        }

        private void FillPersonalData(string firstName)
        {
            Phone.Type("Last name", "Shevchenko");
            Phone.Type("First name", firstName);
            Phone.Type("Middle name", "Hryhorovych");
            // The date is typed in year-month-day form, the same prefix the contact's Birthday
            // must start with.
            Phone.Type("date", "1991-03-09");
            Phone.Tap("Male");
        }

        /// <summary>The user's filled profile tab, with a camera that returns a small image.</summary>
        private void ToProfile()
        {
            // The variable is set before the app starts, so every later camera or gallery step
            // returns this image.
            Environment.SetEnvironmentVariable("PHONE_PHOTO", MakePhoto("photo.png", SKColors.Red));
            ToHome();
            Phone.Tap("Profile");
            Phone.Tap("Thanks");
        }

        /// <summary>Tax number: the start page, a photo, another, applied: the number page.</summary>
        private void ToInnNumber()
        {
            ToProfile();
            Phone.Tap("Tax number");
            // Tax number is tapped twice: first the profile row, then the button of the same name
            // on the page it opens.
            Assert.Contains("(ProfileStartInnPhotoPage)", Phone.Tap("Tax number"));
            Assert.Contains("(ProfileViewInnPhotoPage)", Phone.Tap("Take a photo"));
            // Retaking the photo before confirming it still leaves the flow on the number page.
            Phone.Tap("Take again");
            Assert.Contains("(ProfileEditInnNumberPage)", Phone.Tap("ic_confirm"));
        }
    }
}
