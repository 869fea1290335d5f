/*
 * Plain user data held as strings: id, username, PIN code and both tokens; its Id, unlike
 * BaseModel's, has no primary-key attribute.
 */
namespace SOLVATIA.Mobile.Models
{
    #region -- Using --

    #endregion

    public class MobileUser
    {
        #region -- Public properties --

        public string Id { get; set; }

        public string Username { get; set; }

        public string PinCode { get; set; }

        public string AccessToken { get; set; }

        public string RefreshToken { get; set; }

        #endregion
    }
}
