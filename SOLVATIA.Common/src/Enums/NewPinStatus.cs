/*
 * Steps of a PIN change, numbered 0 to 3 in declared order.
 */
namespace SOLVATIA.Common.Enums
{
    public enum NewPinStatus
    {
        EnterOldPin,
        EnterNewPin,
        RepeatNewPin,
        ConfirmNewPin
    }
}
