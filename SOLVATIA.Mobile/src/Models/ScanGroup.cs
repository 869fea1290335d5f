/*
 * ObservableCollection of TaskReport records with its own CreatedAt date, so a list view sees
 * reports that are added or removed.
 */
using SOLVATIA.Mobile.Models.Tables;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace SOLVATIA.Mobile.Models
{
    public class ScanGroup : ObservableCollection<TaskReport>
    {
        #region -- Public properties --

        public DateTime CreatedAt { get; set; }

        #endregion


        #region -- Constructors --

        public ScanGroup(DateTime createdAt) 
           : base() 
        {
            CreatedAt = createdAt;
        }

        /// <summary>
        /// The list constructor copies reports into the collection; later changes to the source
        /// list are not seen, and a null list throws.
        /// </summary>
        public ScanGroup(DateTime createdAt, List<TaskReport> reports)
            :base(reports) 
        {
            CreatedAt = createdAt;
        }

        #endregion
    }
}
