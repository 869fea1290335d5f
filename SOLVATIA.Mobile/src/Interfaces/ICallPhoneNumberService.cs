namespace SOLVATIA.Mobile.Interfaces
{
    /// <summary>
    /// Starts a phone call to the given number.
    /// </summary>
    public interface ICallPhoneNumberService
    {
        void CallPhoneNumber(string phoneNumber);
    }
}
