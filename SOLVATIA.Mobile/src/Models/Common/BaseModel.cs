/*
 * Base for stored records; sqlite-net uses Id as the primary key, and CreatedAt is optional.
 */
using SQLite;
using System;

namespace SOLVATIA.Mobile.Models.Common
{
    public class BaseModel
    {
        #region -- Public properties --

        [PrimaryKey]
        public string Id { get; set; }

        public DateTimeOffset? CreatedAt { get; set; }

        #endregion
    }
}
