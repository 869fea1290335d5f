using System.Windows.Input;
using Xamarin.Forms;

namespace SOLVATIA.Mobile.Controls
{
    /// <summary>
    /// Picker that runs SelectedCommand each time the selection changes, after SelectedItem has
    /// been updated, so the command reads the new value from its view model.
    /// </summary>
    public class CustomPicker : Picker
    {
        public static readonly BindableProperty SelectedCommandProperty = BindableProperty.Create(
            nameof(SelectedCommand),
            typeof(ICommand),
            typeof(CustomPicker),
            null);

        public ICommand SelectedCommand
        {
            get => (ICommand)GetValue(SelectedCommandProperty);
            set => SetValue(SelectedCommandProperty, value);
        }

        public CustomPicker()
        {
            SelectedIndexChanged += OnSelectedIndexChanged;
        }

        private void OnSelectedIndexChanged(object sender, System.EventArgs e)
        {
            if (SelectedCommand?.CanExecute(null) == true)
            {
                SelectedCommand.Execute(null);
            }
        }
    }
}
