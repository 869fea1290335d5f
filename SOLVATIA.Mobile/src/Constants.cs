/*
 * Holds compile-time values shared across the app: service base addresses, relative API paths,
 * name parts for uploaded photos, numeric limits for input and paging, the local database file
 * name and default Ukrainian texts. Because they are const, each value is copied into calling code
 * when that code is compiled, so changing one needs the callers rebuilt as well.
 */
namespace SOLVATIA.Mobile
{
    public class Constants
    {
        public const string AppName = "SOLVATIA.Mobile";

        /// <summary>
        /// The standard JSON media type and the HTTP authorization scheme name for token headers.
        /// </summary>
        public const string ApplicationJsonContentType = "application/json";
        public const string BearerSchemeType = "Bearer";

        public const string AppServiceUrl = "https://app-service.example/";
        public const string RulesUrl = "https://rules.example/";

        /// <summary>
        /// Unlike its neighbours this is a static field, not const, so it is read at run time and
        /// can be reassigned while the app runs.
        /// </summary>
        public static string NHRegisterApi = "/api/notificationhub/register";

        public const string AuhLoginEndpoint = @"/.auth/login/jwtbearer";
        public const string AuhRefreshEndpoint = @"/.auth/refresh";
        public const string OurPhoneNumber = "0800123456";
        public const string RecoveryPhoneNumber = "3100";
        public const string RecoveryMessage = "2222";
        /// <summary>
        /// Ten characters long, the same as TinLength.
        /// </summary>
        public const string TinMask = "0000000000";
        public const string GetNearestPosApiEndpoint = @"/api/pos/nearest";
        public const string GetContactPosApiEndpoint = @"/api/contact/posV2";
        public const string GetPosContactsApiEndpoint = @"/api/pos/contacts";
        public const string UploadBlobApiEndpoint = @"/.storage/upload";
        public const string GetOutputPointURLApiEndpoint = @"/api/webview/pointsurl";
        public const string GetSurveyURLApiEndpoint = @"/api/webview/surveyurl";
        public const string CreateQrCodeReportApiEndpoint = @"/api/activity/qrcode";
        public const string CreatePhotoReportApiEndpoint = @"/api/activity/photo";
        public const string CreateOOSCheckReportApiEndpoint = @"/api/activity/ooscheck";
        public const string CheckRestrictedRegionApiEndpoint = @"/api/geo/check-restricted-region";
        /// <summary>
        /// The extension starts with a dot and the three suffixes start with an underscore, so each
        /// can be appended to a base name with no extra separator.
        /// </summary>
        public const string DefaultPhotoExtension = ".jpg";
        public const string InnPrefix = "_INN";
        public const string IdCardFrontPrefix = "_IdCard_Front";
        public const string IdCardBackPrefix = "_IdCard_Back";

        /// <summary>
        /// Plain counts and sizes: the PIN has 4 digits and MaxWrongPinNumber allows 3 wrong
        /// entries.
        /// </summary>
        public const int PinCodeLength = 4;
        public const int FindNearestPosDefaultRadius = 200;
        public const int TinLength = 10;
        public const int NumberLength = 9;
        public const int MaxWrongPinNumber = 3;
        /// <summary>
        /// 5000 ms is five seconds. The next value is in seconds, not milliseconds, so convert
        /// before mixing the two.
        /// </summary>
        public const int PointsUpdateTimeoutInMs = 5000;
        public const int AutoFocusTimerInSec = 2;
        public const int PageCount = 50;

        public const string LocalDBName = "local_solvatia_db.db3";

        public const string AppCenteriOSKey = "";
        public const string AppCenterAndroidKey = "<APPCENTER_ANDROID_KEY>";

        /// <summary>
        /// These default texts begin and end with CRLF pairs, so shown as is they have blank lines
        /// before and after the message.
        /// </summary>
        public const string DefaultOOSCheckInstruction = "\r\nДопоможи Споживачеві інформацією про наявну продукцію у твоїй торговельній точці.\r\n\r\nВідмічай марки SOLVATIA, згідно зі списком, які відсутні на момент виконання завдання. Або тисни «Всі SKU є у наявності».\r\n\r\nБільше виконаних завдань – більше балів, більш обізнаний споживач.\r\n";

        public const string DefaultUnsuccessInnVerificationPopupMessage = "\r\nНам не вдалось перевірити твої анкетні дані. Інформація на фото не збігається з заповненою інформацією в анкеті або фото поганої якості.\r\n\r\nНе хвилюйся, спробуй ще раз і переконайся, що інформація заповнена правильно.\r\n";

        public const string DefaultSuccessInnVerificationPopupMessage = "\r\nТвої анкетні дані успішно перевірено. А головне, тепер ти вже можеш обмінювати бали на гроші.\r\n";
    }
}
