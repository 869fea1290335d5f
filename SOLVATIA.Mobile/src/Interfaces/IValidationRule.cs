namespace SOLVATIA.Mobile.Interfaces
{
    /// <summary>
    /// A check on a value, with the message to show when it fails.
    /// </summary>
    public interface IValidationRule<T>
    {
        string ValidationMessage { get; set; }

        bool Check(T value);
    }
}
