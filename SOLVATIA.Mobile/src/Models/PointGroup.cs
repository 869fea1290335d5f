/*
 * ObservableCollection of Point records with its own CreatedAt date; Point resolves to
 * Models.Tables.Point through the using.
 */
using SOLVATIA.Mobile.Models.Tables;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace SOLVATIA.Mobile.Models
{
    public class PointGroup : ObservableCollection<Point>
    {
        #region -- Public properties --

        public DateTime CreatedAt { get; set; }

        #endregion


        #region -- Constructors --

        public PointGroup(DateTime createdAt) 
           : base() 
        {
            CreatedAt = createdAt;
        }

        /// <summary>
        /// The ObservableCollection list constructor copies points, so later changes to that list
        /// are not seen here; a null list throws.
        /// </summary>
        public PointGroup(DateTime createdAt, List<Point> points)
            :base(points) 
        {
            CreatedAt = createdAt;
        }

        #endregion
    }
}
