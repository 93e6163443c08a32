using System.Collections.Generic;
using System.Runtime.Serialization;
using Newtonsoft.Json;

namespace LordeVan.MiddleTier.NextstopServices.Proxies.Requests
{
    /// <summary>
    /// Encapsulates a list of <see cref="ApiUsageDetail"/> instances
    /// </summary>
    [CollectionDataContract]
    public class ApiUsageDetails : List<ApiUsageDetail>
    {
        /// <summary>
        /// Default constructor
        /// </summary>
        public ApiUsageDetails()
        {
        }

        /// <summary>
        /// Constructs an instance using an existing list of details
        /// </summary>
        /// <param name="list">The existing list of details</param>
        public ApiUsageDetails(IList<ApiUsageDetail> list) : base(list)
        {
        }

        /// <summary>
        /// Constructs an instance using an existing list of details
        /// </summary>
        /// <param name="enumerable">The existing list of details</param>
        public ApiUsageDetails(IEnumerable<ApiUsageDetail> enumerable) : base(enumerable)
        {
        }

        /// <summary>
        /// Constructs an instance using an existing list of details
        /// </summary>
        /// <param name="detail">The existing list of details</param>
        public ApiUsageDetails(ApiUsageDetail detail) : base(new List<ApiUsageDetail> {detail})
        {
        }

        /// <summary>
        /// Overridden to provide a JSON depiction of the object
        /// </summary>
        /// <returns></returns>
        public override string ToString()
        {
            // The list serializes as a JSON array of its details. An empty list yields "[]", and a
            // null entry, as from the single-detail constructor given null, yields null in the
            // array.
            return JsonConvert.SerializeObject(this);
        }
    }
}
