/*
 * Stored code string linked to a task by TaskId, with BaseModel's Id and CreatedAt.
 */
namespace SOLVATIA.Mobile.Models.Tables
{
    #region -- Using --

    using SOLVATIA.Mobile.Models.Common;
    #endregion

    public class QrCodeItem : BaseModel
    {
        #region -- Public properties --

        public string Code { get; set; }

        public string TaskId { get; set; }
        #endregion
    }
}
