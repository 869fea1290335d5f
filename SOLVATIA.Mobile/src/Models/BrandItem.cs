/*
 * Plain brand entry with an id, number, name and an IsUnvailable flag; it does not extend
 * BaseModel.
 */
namespace SOLVATIA.Mobile.Models
{
    public class BrandItem
    {
        #region -- Public properties --

        public string Id { get; set; }

        public string Number { get; set; }

        public string Name { get; set; }

        public bool IsUnvailable { get; set; }

        #endregion
    }
}
