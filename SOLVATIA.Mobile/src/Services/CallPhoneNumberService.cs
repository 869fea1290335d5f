using SOLVATIA.Mobile.Interfaces;
using Xamarin.Essentials;

namespace SOLVATIA.Mobile.Services
{
    /// <summary>
    /// Hands the number to the phone's dialer. Callers catch the failure of a phone that has no
    /// dialer and copy the number instead.
    /// </summary>
    public class CallPhoneNumberService : ICallPhoneNumberService
    {
        public void CallPhoneNumber(string phoneNumber)
        {
            PhoneDialer.Open(phoneNumber);
        }
    }
}
