/*
 * Settings record that holds three HTML rule texts, the achievements title, subtitle and text, and
 * a poster category description, all as strings.
 */
using SOLVATIA.Mobile.Models.Common;

namespace SOLVATIA.Mobile.Models.Tables
{
    #region -- Using --
    #endregion

    public class Setting : BaseModel
    {
        #region -- Public properties --

        public string PersonalUsageDataRulesHtml { get; set; }

        public string ParticipationRulesHtml { get; set; }

        public string ApplicationUsageRulesHtml { get; set; }

        public string AchievementsTitle { get; set; }

        public string AchievementsSubtitle { get; set; }

        public string AchievementsText { get; set; }

        public string PosterCategoryDescription { get; set; }

        #endregion
    }
}
