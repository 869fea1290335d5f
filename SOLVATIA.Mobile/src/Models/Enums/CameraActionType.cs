namespace SOLVATIA.Mobile.Models.Enums
{
    /// <summary>
    /// Where a photo comes from: a new picture from the camera, or one picked from the gallery.
    /// </summary>
    public enum CameraActionType
    {
        Capture,
        Pick
    }
}
