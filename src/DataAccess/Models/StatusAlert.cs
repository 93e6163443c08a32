/*
 * Describes an alert that an action happened on an entity: the entity and action types, the
 * entity's id as a string, an email address and extra key-value data. Dispose does nothing, so the
 * using block around an alert releases nothing. The two obsolete methods convert the alert to and
 * from JSON with DataContractJsonSerializer.
 */
using LordeVan.MiddleTier.Enums;
using LordeVan.MiddleTier.Utilities;
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.IO;
using System.Linq;
using System.Runtime.Serialization.Json;
using System.Text;
using System.Web;

namespace LordeVan.MiddleTier.DataAccess.Models
{
    public class StatusAlert : IStatusAlert, IDisposable
    {
        public void Dispose() { }

        public StatusAlert() { }

        public QueueEnums.ENTITY_TYPES entityType { get; set; }
        public QueueEnums.ACTION_TYPES actionType { get; set; }
        public string emailAddress { get; set; }
        public string entityId { get; set; }
        public Dictionary<string, string> additionalData { get; set; }

        #region Message Queue to Rabbit

        [Obsolete]
        public string ToJSON()
        {
            DataContractJsonSerializer ser = new DataContractJsonSerializer(typeof(StatusAlert));
            using (MemoryStream stream = new MemoryStream())
            {
                ser.WriteObject(stream, this);
                // The serializer writes UTF-8 bytes into the stream, and those bytes are decoded
                // into the returned string.
                return Encoding.UTF8.GetString(stream.ToArray());
            }
        }

        [Obsolete]
        public StatusAlert FromJSON(string json)
        {
            // The input is encoded as UTF-16 before it is read. The method returns a new instance
            // and does not change the alert it is called on.
            using (var stream = new MemoryStream(Encoding.Unicode.GetBytes(json)))
            {
                DataContractJsonSerializer ser = new DataContractJsonSerializer(typeof(StatusAlert));
                var dynamicObject = ser.ReadObject(stream) as StatusAlert;
                return dynamicObject;
            }
        }

        #endregion
    }
}
