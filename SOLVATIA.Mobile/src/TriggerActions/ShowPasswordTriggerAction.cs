/*
 * Toggles a password field's visibility from an image button. Each tap swaps the button's icon and
 * flips HidePassword, raising PropertyChanged so that bound views can follow.
 */
using System.ComponentModel;
using Xamarin.Forms;

namespace SOLVATIA.Mobile.TriggerActions
{
    public class ShowPasswordTriggerAction : TriggerAction<ImageButton>, INotifyPropertyChanged
    {
        public string ShowIcon { get; set; }
        public string HideIcon { get; set; }


        bool _hidePassword = true;
        public bool HidePassword {
            get { return _hidePassword; }
            set {
                if (_hidePassword != value)
                {
                    _hidePassword = value;
                    PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(HidePassword)));
                }
            }
        }

        protected override void Invoke(ImageButton sender)
        {
            // The icon is chosen from the state before the flip: a tap while HidePassword is true
            // sets ShowIcon and leaves HidePassword false.
            sender.Source = HidePassword ? ShowIcon : HideIcon;
            HidePassword = !HidePassword;
        }

        public event PropertyChangedEventHandler PropertyChanged;
    }
}
