/*
 * Wraps a caller-supplied predicate as a validation rule; Check returns whatever Condition gives
 * for the value.
 */
using System;

namespace SOLVATIA.Mobile.Validations.Rules
{
    public class ConditionRule<T> : Interfaces.IValidationRule<T>
    {
        public string ValidationMessage { get; set; }

        public Predicate<T> Condition { get; set; }

        public bool Check(T value)
        {
            return Condition.Invoke(value);
        }
    }
}
