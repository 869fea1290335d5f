/*
 * Brand table row that adds a Name to BaseModel's Id primary key and CreatedAt.
 */
#region -- Using --
using SOLVATIA.Mobile.Models.Common;
using SQLite;
#endregion

namespace SOLVATIA.Mobile.Models.Tables
{
    public class Brand : BaseModel
    {
        #region -- Public properties --
        public string Name { get; set; }
        #endregion
    }
}
