using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data.Linq;
using System.Runtime.Serialization;

namespace LordeVan.MiddleTier.DataAccess.DataTransferObjects.XDispatch
{
    /// <summary>
    /// Class that encapsulates a parcel type
    /// </summary>
    [DataContract]
    [Description("Class that encapsulates a parcel type")]
    public class ParcelTypeDTO : INotifyPropertyChanged
    {
        #region private properties

        /// <summary>
        /// Held as a byte, so ids range from 0 to 255, while ParcelTypeTranslationDTO stores the
        /// same id as an int.
        /// </summary>
        private byte _parcelTypeID;
        private string _description;
        /// <summary>
        /// The standard dimensions and weight stay null until assigned, and the setters accept any
        /// value, including zero or negative ones.
        /// </summary>
        private short? _standardLength;
        private short? _standardWidth;
        private short? _standardHeight;
        private int? _standardWeight;
        private int? _dimensionalWeightDenominator;
        private bool _allowXTracking;
        /// <summary>
        /// Not initialised, so Translations is null until a list is assigned.
        /// </summary>
        private List<ParcelTypeTranslationDTO> _translations;

        #endregion

        /// <summary>
        /// id of the parcel type
        /// </summary>
        [Description("The identification number of the parcel type")]
        [DataMember]
        public byte ParcelTypeID
        {
            get { return _parcelTypeID; }
            set
            {
                _parcelTypeID = value;
                // Each setter raises PropertyChanged even when the new value equals the old one.
                // The string passed must match the property name, or bound listeners miss the
                // change.
                this.NotifyPropertyChanged("ParcelTypeID");
            }
        }

        /// <summary>
        /// description of the parcel type
        /// </summary>
        [Description("description of the parcel type")]
        [DataMember]
        public string Description
        {
            get { return _description; }
            set
            {
                _description = value;
                this.NotifyPropertyChanged("Description");
            }
        }

        /// <summary>
        /// standard length of the parcel type
        /// </summary>
        [Description("standard length of the parcel type")]
        [DataMember]
        public short? StandardLength
        {
            get { return _standardLength; }
            set
            {
                _standardLength = value;
                this.NotifyPropertyChanged("StandardLength");
            }
        }

        /// <summary>
        /// standard width of the parcel type
        /// </summary>
        [Description("standard width of the parcel type")]
        [DataMember]
        public short? StandardWidth
        {
            get { return _standardWidth; }
            set
            {
                _standardWidth = value;
                this.NotifyPropertyChanged("StandardWidth");
            }
        }

        /// <summary>
        /// standard height of the parcel type
        /// </summary>
        [Description("standard height of the parcel type")]
        [DataMember]
        public short? StandardHeight
        {
            get { return _standardHeight; }
            set
            {
                _standardHeight = value;
                this.NotifyPropertyChanged("StandardHeight");
            }
        }

        /// <summary>
        /// standard weight of the parcel type
        /// </summary>
        [Description("standard weight of the parcel type")]
        [DataMember]
        public int? StandardWeight
        {
            get { return _standardWeight; }
            set
            {
                _standardWeight = value;
                this.NotifyPropertyChanged("StandardWeight");
            }
        }

        /// <summary>
        /// Date that the parcel type was updated
        /// </summary>
        [Description("Date that the parcel type was updated")]
        [DataMember]
        public DateTime? UpdatedWhen { get; set; }

        /// <summary>
        /// The dimensional weight denominator of the parcel type
        /// </summary>
        [Description("The dimensional weight denominator of the parcel type")]
        [DataMember]
        public int? DimensionalWeightDenominator
        {
            get { return _dimensionalWeightDenominator; }
            set
            {
                _dimensionalWeightDenominator = value;
                this.NotifyPropertyChanged("DimensionalWeightDenominator");
            }
        }

        /// <summary>
        /// Flag to allow x tracking on the parcel type
        /// </summary>
        [Description("Flag to allow x tracking on the parcel type")]
        [DataMember]
        public bool AllowXTracking
        {
            get { return _allowXTracking; }
            set
            {
                _allowXTracking = value;
                this.NotifyPropertyChanged("AllowXTracking");
            }
        }

        /// <summary>
        /// A list of the parcel type translations
        /// </summary>
        [Description("A list of the parcel type translations")]
        [DataMember]
        public List<ParcelTypeTranslationDTO> Translations
        {
            get { return _translations; }
            set
            {
                // Only replacing the list raises a notification. Adding to or removing from the
                // existing list does not.
                _translations = value;
                this.NotifyPropertyChanged("Translations");
            }
        }

        /// <summary>
        /// Time stamp of the parcel type
        /// </summary>
        [Description("Time stamp of the parcel type")]
        [DataMember]
        public Binary Timestamp { get; set; }

        /// <summary>
        /// UpdatedWhen and Timestamp are auto-properties and raise no notification. The event is
        /// not a data member, so subscribers are not carried through serialization.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        private void NotifyPropertyChanged(String info)
        {
            // With no subscribers the event field is null, so raising is skipped.
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(info));
            }
        }
    }
}
