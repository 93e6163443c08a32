/*
 * Holds one parcel type's translated text, optionally tied to a customer ID, as a serializable
 * data contract; each setter stores the value and then raises PropertyChanged with the property's
 * name, so a change-tracking container such as SyradexList can mark the object as updated.
 */
using System;
using System.ComponentModel;
using System.Runtime.Serialization;

namespace LordeVan.MiddleTier.DataAccess.DataTransferObjects.XDispatch
{
    /// <summary>
    /// Class that encapsulates a parcel type translation
    /// </summary>
    [DataContract]
    [Description("Class that encapsulates a parcel type translation")]
    public class ParcelTypeTranslationDTO : INotifyPropertyChanged
    {
        #region private properties

        private int _parcelTypeId;
        private string _translation;
        private int? _custId;

        #endregion

        /// <summary>
        /// id of the parcel type
        /// </summary>
        [DataMember]
        [Description("The identification number of the parcel type")]
        public int ParcelTypeID
        {
            get { return _parcelTypeId; }
            set
            {
                // The event fires after every assignment, even when the new value equals the old
                // one, so a tracker will mark the item as updated on a write that changes nothing.
                _parcelTypeId = value;
                this.NotifyPropertyChanged("ParcelTypeID");
            }
        }

        /// <summary>
        /// The translation of the parcel type
        /// </summary>
        [DataMember]
        [Description("The translation for the parcel type translation")]
        public string Translation
        {
            get { return _translation; }
            set
            {
                _translation = value;
                this.NotifyPropertyChanged("Translation");
            }
        }

        /// <summary>
        /// customer id of the parcel type.
        /// </summary>
        [DataMember]
        [Description("The customer identification number associated with the parcel type translation")]
        public int? CustID
        {
            get { return _custId; }
            set
            {
                _custId = value;
                this.NotifyPropertyChanged("CustID");
            }
        }

        /// <summary>
        /// The event is not a DataMember, so handlers are not carried through serialization; a
        /// deserialized copy starts with none attached.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        private void NotifyPropertyChanged(String info)
        {
            // With no handlers attached, the notification is skipped.
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(info));
            }
        }
    }
}
