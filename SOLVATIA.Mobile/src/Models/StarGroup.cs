/*
 * ObservableCollection of StarPoint records with its own CreatedAt date; adding or removing items
 * raises change events.
 */
using SOLVATIA.Mobile.Models.Tables;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace SOLVATIA.Mobile.Models
{
    public class StarGroup : ObservableCollection<StarPoint>
    {
        #region -- Public properties --

        public DateTime CreatedAt { get; set; }

        #endregion


        #region -- Constructors --

        public StarGroup(DateTime createdAt) 
           : base() 
        {
            CreatedAt = createdAt;
        }

        /// <summary>
        /// The list constructor copies stars, so later changes to that list are not seen; a null
        /// list throws.
        /// </summary>
        public StarGroup(DateTime createdAt, List<StarPoint> stars)
            :base(stars) 
        {
            CreatedAt = createdAt;
        }

        #endregion
    }
}
