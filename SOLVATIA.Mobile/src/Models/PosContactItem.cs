/*
 * Contact row with an int Index, the three name parts and ParticipantProgramCode; it does not
 * extend BaseModel.
 */
namespace SOLVATIA.Mobile.Models
{
    public class PosContactItem
    {
        #region -- Public properties --

        public int Index { get; set; }

        public string FirstName { get; set; }

        public string LastName { get; set; }

        public string MiddleName { get; set; }

        public string ParticipantProgramCode { get; set; }

        #endregion
    }
}
