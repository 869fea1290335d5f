// Stands in for the phone (the Android/iOS platform and renderer): runs the app in PhoneHost and
// takes one command per line on standard input, printing the screen after each.
using System;
using System.Globalization;
using System.IO;
using Xamarin.Forms;

namespace PhoneHost
{
    public static class Program
    {
        static int Main(string[] args)
        {
            using (var phone = Phone.Start(() => new SOLVATIA.Mobile.App(new PhonePlatformInitializer())))
            {
                Run(phone, Console.In, Console.Out);
            }
            return 0;
        }

        /// <summary>The command loop: prints the screen, then reads one command per line and prints the screen after each.</summary>
        public static void Run(Phone phone, TextReader input, TextWriter output)
        {
            output.Write(phone.Screen());
            string line;
            while ((line = input.ReadLine()) != null)
            {
                line = line.Trim();
                if (line.Length == 0 || line.StartsWith("#"))
                {
                    continue;
                }
                var space = line.IndexOf(' ');
                var command = space < 0 ? line : line.Substring(0, space);
                var rest = space < 0 ? "" : line.Substring(space + 1).Trim();
                string screen;
                switch (command)
                {
                    case "quit":
                        return;
                    case "screen":
                        screen = phone.Screen();
                        break;
                    case "tap":
                        screen = phone.Tap(rest);
                        break;
                    case "type":
                        screen = phone.TypeLine(rest);
                        break;
                    case "pick":
                        screen = int.TryParse(rest, out var n) ? phone.Pick(n) : "pick N: N is a number\n";
                        break;
                    case "scroll":
                        screen = phone.Scroll();
                        break;
                    case "scan":
                        screen = phone.Scan(rest);
                        break;
                    case "back":
                        screen = phone.Back();
                        break;
                    case "pull":
                        screen = phone.Pull();
                        break;
                    case "outside":
                        screen = phone.TapOutside();
                        break;
                    case "away":
                        screen = phone.Away();
                        break;
                    case "wait":
                        screen = double.TryParse(rest, NumberStyles.Float, CultureInfo.InvariantCulture, out var s) ? phone.Wait(s) : "wait S: S is seconds\n";
                        break;
                    default:
                        screen = "commands: screen, tap TEXT, type FIELD TEXT, pick N, scroll, scan CODE, back, pull, outside, away, wait S, quit\n";
                        break;
                }
                output.Write(screen);
                output.Flush();
            }
        }
    }
}
