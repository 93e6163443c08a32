/*
 * Models a service type as an id and a description, with the SyradexList-based ServiceTypes as its
 * collection.
 */
using System.Collections.Generic;

namespace LordeVan.MiddleTier.DataAccess.Models
{
    public class ServiceTypes : SyradexList<ServiceType>
    {
        public ServiceTypes()
        {
        }

        public ServiceTypes(IEnumerable<ServiceType> serviceTypes) : base(serviceTypes)
        {
        }
    }

    public class ServiceType : SyradexBase
    {
        public int id { get; set; }
        public string description { get; set; }

        public byte[] rowVersion { get; set; }
        public ServiceType(int id, string description)
        {
            this.id = id;
            this.description = description;
        }

        /// <summary>
        /// Sets id to 0 and description to an empty string, so a default instance prints as an
        /// empty string.
        /// </summary>
        public ServiceType()
        {
            this.id = 0;
            this.description = string.Empty;
        }
        /// <summary>
        /// Returns description as it is, so ToString returns null if description has been set to
        /// null.
        /// </summary>
        public override string ToString()
        {
            return description;
        }
    }
}
