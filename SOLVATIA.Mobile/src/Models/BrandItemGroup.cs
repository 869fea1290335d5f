/*
 * Named list of BrandItem that takes its Name only once, at construction.
 */
using System.Collections.Generic;

namespace SOLVATIA.Mobile.Models
{
    public class BrandItemGroup : List<BrandItem>
    {
        #region -- Public properties --

        public string Name { get; private set; }

        #endregion


        #region -- Constructors --

        /// <summary>
        /// The List&lt;T&gt; collection constructor copies brands into the new list and throws on a
        /// null argument.
        /// </summary>
        public BrandItemGroup(string name, List<BrandItem> brands)
            :base(brands)
        {
            Name = name;
        }

        #endregion
    }
}
