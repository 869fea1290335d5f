// Stand-in for Xamarin.Essentials (Sms): the message the phone's SMS app would open with is printed
// as one line ("[sms] RECIPIENT: BODY").
using System.Threading.Tasks;

namespace Xamarin.Essentials
{
    public class SmsMessage
    {
        public SmsMessage(string body, string recipient)
        {
            Body = body;
            Recipient = recipient;
        }

        public string Body { get; }

        public string Recipient { get; }
    }

    public static class Sms
    {
        public static Task ComposeAsync(SmsMessage message)
        {
            PhoneSettings.Announce("sms", $"{message.Recipient}: {message.Body}");
            return Task.CompletedTask;
        }
    }
}
