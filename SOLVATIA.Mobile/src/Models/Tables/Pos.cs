/*
 * POS record with a name, number, street and coordinates on top of BaseModel.
 */
#region -- Using --
using SOLVATIA.Common.Enums;
using SOLVATIA.Mobile.Models.Common;
using SQLite;
#endregion

namespace SOLVATIA.Mobile.Models.Tables
{
    public class Pos : BaseModel
    {
        #region -- Public properties --
        public string Name { get; set; }

        public string Number { get; set; }

        public string Street { get; set; }

        /// <summary>
        /// Latitude and Longitude are not nullable, so an unset position reads as 0, 0.
        /// </summary>
        public double Latitude { get; set; }
       
        public double Longitude { get; set; }

        #endregion
    }
}
