/*
 * Task type record with a name and an enum type.
 */
using SOLVATIA.Mobile.Models.Common;

namespace SOLVATIA.Mobile.Models.Tables
{
    #region -- Using --
    #endregion

    public class TaskType : BaseModel
    {
        #region -- Public properties --

        public string Name { get; set; }

        /// <summary>
        /// Fully qualified because this class's own name, TaskType, hides the enum.
        /// </summary>
        public SOLVATIA.Common.Enums.TaskType Type { get; set; }

        #endregion
    }
}
