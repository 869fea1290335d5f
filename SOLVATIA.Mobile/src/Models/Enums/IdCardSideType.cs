namespace SOLVATIA.Mobile.Models.Enums
{
    /// <summary>
    /// Side of the ID card being photographed.
    /// </summary>
    public enum IdCardSideType
    {
        Front,
        Back
    }
}
