/*
 * Carries one vehicle record's description, weight and capacity limits, registration, insurance
 * and audit fields as plain settable properties, plus a list type that holds several vehicles. No
 * property validates or converts its value, so any checking happens wherever these objects are
 * filled or saved.
 */
using System;
using System.Collections.Generic;

namespace LordeVan.MiddleTier.DataAccess.Models
{
    public class VehiclesDeprecated : List<VehicleDeprecated>
    {
        public VehiclesDeprecated()
        {
        }

        /// <summary>
        /// Copies the supplied vehicles into the new list. A null sequence throws
        /// ArgumentNullException, as List&lt;T&gt; does.
        /// </summary>
        public VehiclesDeprecated(IEnumerable<VehicleDeprecated> vehicles)
            : base(vehicles)
        {
        }
    }

    public class VehicleDeprecated : SyradexBase
    {
        #region Constructor

        public VehicleDeprecated()
        {
        }

        #endregion

        #region Table Generated Properties

        /// <summary>
        /// Non-nullable, so a new object starts with id 0, as does vehicleOwner. The nullable
        /// fields below start as null to show that no value is set.
        /// </summary>
        public Int32 id { get; set; }

        public String description { get; set; }

        public String vehicleClass { get; set; }

        public Int32? minWeight { get; set; }

        public Int32? maxWeight { get; set; }

        public Int32? capacity { get; set; }

        public Byte? parking { get; set; }

        public Byte? relSpeed { get; set; }

        public Int32? hazmatClasses { get; set; }

        public String licensePlate { get; set; }

        public String registration { get; set; }

        public DateTime? regExpires { get; set; }

        public String insCompany { get; set; }

        public String insAgent { get; set; }

        public String insPhone { get; set; }

        public DateTime? insExpires { get; set; }

        public String createdBy { get; set; }

        public DateTime? createdWhen { get; set; }

        public String updatedBy { get; set; }

        public DateTime? updatedWhen { get; set; }

        public String vin { get; set; }

        public String insPolicy { get; set; }

        public String licenseState { get; set; }

        public String userData1 { get; set; }

        public String userData2 { get; set; }

        public String userData3 { get; set; }

        public String userData4 { get; set; }

        public Int32 vehicleOwner { get; set; }

        #endregion
    }
}
