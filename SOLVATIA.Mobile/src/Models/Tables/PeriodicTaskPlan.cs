/*
 * Plan record with a name, planned quantity, plan type, SKU and optional fact, over-plan,
 * partial-plan and point figures.
 */
using SOLVATIA.Common.Enums;
using SOLVATIA.Mobile.Models.Common;

namespace SOLVATIA.Mobile.Models.Tables
{
    public class PeriodicTaskPlan : BaseModel
    {
        #region -- Public properties --

        public string Name { get; set; }

        public int PlanQty { get; set; }

        /// <summary>
        /// Only PlanQty is a plain int; the nullable counts let an unknown value stay apart from 0.
        /// </summary>
        public int? FactQty { get; set; }

        public int? OverPlan { get; set; }

        public int? OverPlanPointPerScan { get; set; }

        public PeriodicTaskPlanType Type { get; set; }

        public int? PartPlan { get; set; }

        public int? CompletePlansPoints { get; set; }

        public int? PartialPlansPoints { get; set; }

        public string Sku { get; set; }

        #endregion
    }
}
