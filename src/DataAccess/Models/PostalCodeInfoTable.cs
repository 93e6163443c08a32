/*
 * PostalCodeInfoTable loads every row from the spWS_GetPostalCodeInfo stored procedure once and
 * keeps them in a dictionary keyed by postal code. Each value holds the city, state or province,
 * offset, DST flag and coordinates. The first read of Instance builds and fills the table under a
 * lock, and later reads reuse it without touching the database. Alongside it are
 * PostalCodeWithDate, TimeRateInterval with its data-annotation required members, and
 * CustomerLogin, which is built from an InetUser.
 */
using System.Collections.Generic;
using System.Data;
using LordeVan.MiddleTier.BusinessLogic;
using LordeVan.Utilities.Database;
using LordeVan.Utilities.General;
using LordeVan.Utilities.General.Extensions;
using LordeVan.Utilities.General.Interfaces;


namespace LordeVan.MiddleTier.DataAccess.Models
{
    public class PostalCodeInfo : SyradexBase
    {
        public string postalCode { get; set; }
        public string city { get; set; }
        public string stateProvince { get; set; }
        public short offset { get; set; }
        public bool isDst { get; set; }
        public decimal lat { get; set; }
        public decimal lon { get; set; }

        public PostalCodeInfo()
        {
        }

        public PostalCodeInfo(string postalCode, string city, string stateProvince, short offset, bool isDst, decimal lat, decimal lon)
        {
            this.postalCode = postalCode;
            this.city = city;
            this.stateProvince = stateProvince;
            this.offset = offset;
            this.isDst = isDst;
            this.lat = lat;
            this.lon = lon;
        }
    }

    public sealed class PostalCodeInfoTable
    {
        public const string SP_GET_POSTAL_CODE_INFO = "spWS_GetPostalCodeInfo";

        /// <summary>
        /// The field is volatile, so a thread that reads a non-null instance also sees the fully
        /// populated table written before the instance was published.
        /// </summary>
        private static volatile PostalCodeInfoTable instance;
        private static object syncRoot = new object();
        private IdbUtility db;

        private PostalCodeInfoTable()
        {
        }

        public static PostalCodeInfoTable Instance
        {
            get
            {
                // Double-checked locking: the outer check skips the lock once the table is built,
                // and the inner check stops a thread that waited on the lock from loading again.
                // The instance is populated before it is assigned, so no caller ever sees an
                // unfilled table. If Populate throws, instance stays null and the next read
                // retries.
                if (instance == null)
                    lock (syncRoot)
                        if (instance == null)
                        {
                            var newInstance = new PostalCodeInfoTable();
                            newInstance.Populate();
                            instance = newInstance;
                        }

                return instance;
            }
        }

        public Dictionary<string, PostalCodeInfo> table { get; set; }

        private void Populate()
        {
            // Skips loading when a table is already set; on a fresh instance it is null, so the
            // load runs.
            if (table == null)
            {
                db = new dbUtility(BusinessLogicHelperMethods.GetConnectionString());
                table = new StringKeyDictionary<PostalCodeInfo>(true);
                // A null dataset or an empty first table leaves table as an empty dictionary
                // rather than null, so lookups simply miss.
                using (var ds = db.FetchSP(SP_GET_POSTAL_CODE_INFO))
                {
                    var dt = ds?.GetFirstTable();
                    if (dt != null && dt.Rows != null && dt.Rows.Count > 0)
                    {
                        foreach (DataRow dr in dt.Rows)
                        {
                            var info = new PostalCodeInfo();
                            info.postalCode = dr.GetFromDB("PostalCode");
                            info.city = dr.GetFromDB("City");
                            info.stateProvince = dr.GetFromDB("StateProvince");
                            // Offset and DST are read with .Value, so a row with no value in
                            // either column throws InvalidOperationException and no table is kept.
                            info.offset = dr.GetFromDB<short>("Offset").Value;
                            info.isDst = dr.GetFromDB<bool>("DST").Value;
                            // A missing Lat or Lon leaves that coordinate at decimal's default of
                            // 0.
                            if (dr.GetFromDB<decimal>("Lat").HasValue)
                                info.lat = info.lat = dr.GetFromDB<decimal>("Lat").Value;
                            if (dr.GetFromDB<decimal>("Lon").HasValue)
                                info.lon = dr.GetFromDB<decimal>("Lon").Value;

                            // Dictionary.Add throws on a duplicate or null postal code, which
                            // aborts the whole load.
                            table.Add(info.postalCode, info);
                        }
                    }
                }
            }
        }
    }

    public class PostalCodeWithDate : SyradexBase
    {
        public PostalCodeWithDate()
        {
        }

        public PostalCodeWithDate(string postalCode, System.DateTime postDate)
        {
            this.postalCode = postalCode;
            this.postDate = postDate;
        }

        public string postalCode { get; set; }
        public System.DateTime postDate { get; set; }
    }


    public class TimeRateInterval : SyradexBase
    {
        public TimeRateInterval()
        {
        }

        [System.ComponentModel.DataAnnotations.Required]
        public Address originAddress { get; set; }

        [System.ComponentModel.DataAnnotations.Required]
        public Address destinationAddress { get; set; }

        [System.ComponentModel.DataAnnotations.Required]
        public int custId { get; set; }

        /// <summary>
        /// chartId is internal, so only code in this assembly can read or set it.
        /// </summary>
        internal int chartId { get; set; }
        public System.Collections.Generic.List<int> orderTypes { get; set; }
        public System.DateTime? datePlaced { get; set; }
        public System.DateTime? dueTimeFrom { get; set; }

        [System.ComponentModel.DataAnnotations.Required]
        public System.DateTime readyTimeFrom { get; set; }

        public int? weight { get; set; }
        public int? pieces { get; set; }
        public int? serviceType { get; set; }
        public Parcels parcels { get; set; }
        public decimal? parentOrderId { get; set; }
    }

    public class CustomerLogin : SyradexBase
    {
        public CustomerLogin()
        {
        }

        /// <summary>
        /// inetUser must not be null, because its custId and id are read directly. The short
        /// syradexId widens into the int property.
        /// </summary>
        public CustomerLogin(short syradexId, InetUser inetUser, string serverIp, string clientIp)
        {
            this.syradexId = syradexId;
            custId = inetUser.custId;
            userId = inetUser.id;
            serverIP = serverIp;
            clientIP = clientIp;
        }

        public int syradexId { get; set; }
        public int custId { get; set; }
        public string userId { get; set; }
        public string serverIP { get; set; }
        public string clientIP { get; set; }
    }
}
