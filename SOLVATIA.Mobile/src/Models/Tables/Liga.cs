/*
 * Liga record with a name, LigaType, reward ratio, star amount and Deleted flag, on top of
 * BaseModel's Id and CreatedAt.
 */
using SOLVATIA.Common.Enums;
using SOLVATIA.Mobile.Models.Common;
using SQLite;

namespace SOLVATIA.Mobile.Models.Tables
{
    public class Liga : BaseModel
    {
        #region -- Public properties --
        public string Name { get; set; }

        public LigaType Type { get; set; }

        public double RewardRatio { get; set; }

        public double StarsAmount { get; set; }

        public bool Deleted { get; set; }

        #endregion
    }
}
