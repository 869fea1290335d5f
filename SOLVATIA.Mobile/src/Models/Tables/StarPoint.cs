/*
 * Star entry for a contact with a name, amount, version, update time and Deleted flag; StarGroup
 * gathers these records.
 */
using SOLVATIA.Mobile.Models.Common;
using System;

namespace SOLVATIA.Mobile.Models.Tables
{
    #region -- Using --
    #endregion

    public class StarPoint : BaseModel
    {
        #region -- Public properties --

        public string Name { get; set; }

        public double Amount { get; set; }

        public string ContactId { get; set; }

        public string Version { get; set; }

        public DateTimeOffset? UpdatedAt { get; set; }

        public bool Deleted { get; set; }
        #endregion
    }
}
