/*
 * Holds one value and a list of rules. Setting Value does not validate, so a caller runs Validate
 * when it wants Errors and IsValid refreshed. Each property raises PropertyChanged only when it
 * actually changes.
 */
using SOLVATIA.Mobile.Interfaces;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;

namespace SOLVATIA.Mobile.Validations
{
    /// <summary>
    /// A bindable value with its validation rules. Validate fills Errors with the messages of the
    /// rules that fail and sets IsValid.
    /// </summary>
    public class ValidatableObject<T> : INotifyPropertyChanged
    {
        private T value;
        /// <summary>
        /// Starts true, so a field shows no error before its first Validate.
        /// </summary>
        private bool isValid = true;
        private List<string> errors = new List<string>();

        public event PropertyChangedEventHandler PropertyChanged;

        #region -- Public properties --

        public List<IValidationRule<T>> Validations { get; } = new List<IValidationRule<T>>();

        public List<string> Errors
        {
            get => errors;
            set => SetProperty(ref errors, value);
        }

        public T Value
        {
            get => value;
            set => SetProperty(ref this.value, value);
        }

        /// <summary>
        /// True until a validation fails; callers may also set it directly.
        /// </summary>
        public bool IsValid
        {
            get => isValid;
            set => SetProperty(ref isValid, value);
        }

        #endregion

        #region -- Public methods --

        public bool Validate()
        {
            // Every rule is checked, not just until the first failure, and the messages keep the
            // rules' order.
            Errors = Validations
                .Where(rule => !rule.Check(Value))
                .Select(rule => rule.ValidationMessage)
                .ToList();
            // Errors gets a new list each time, which never equals the old one by reference, so
            // its change event fires on every Validate; IsValid notifies only when it flips.
            IsValid = Errors.Count == 0;

            return IsValid;
        }

        #endregion

        #region -- Private helpers --

        private void SetProperty<TValue>(ref TValue field, TValue newValue, [CallerMemberName] string propertyName = null)
        {
            // Uses default equality: value types and strings compare by value, while lists and
            // other classes compare by reference.
            if (EqualityComparer<TValue>.Default.Equals(field, newValue))
            {
                return;
            }

            field = newValue;
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        #endregion
    }
}
