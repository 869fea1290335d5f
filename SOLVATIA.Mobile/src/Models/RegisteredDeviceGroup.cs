using System;
using System.Collections.ObjectModel;

namespace SOLVATIA.Mobile.Models
{
    /// <summary>
    /// Registered devices that share one creation date, observable so a bound list updates on
    /// change.
    /// </summary>
    public class RegisteredDeviceGroup : ObservableCollection<RegisteredDevice>
    {
        #region -- Public properties --

        public DateTime CreatedAt { get; set; }

        #endregion


        #region -- Constructors --

        public RegisteredDeviceGroup(DateTime createdAt)
           : base()
        {
            CreatedAt = createdAt;
        }

        #endregion
    }
}
