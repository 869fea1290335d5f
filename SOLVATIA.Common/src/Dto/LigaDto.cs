/*
 * League description with its type, reward ratio, star amount and a deleted flag.
 */
using SOLVATIA.Common.Enums;

namespace SOLVATIA.Common.Dto
{
    public class LigaDto
    {
        public string Name { get; set; }

        /// <summary>
        /// Serialized by name through LigaType's converter.
        /// </summary>
        public LigaType Type { get; set; }

        public double RewardRatio { get; set; }

        public double StarsAmount { get; set; }
        public bool Deleted { get; set; }
    }
}
