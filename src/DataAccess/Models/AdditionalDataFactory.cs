/*
 * Builds AdditionalData payloads for two uses: a read-only create that fills miscData, and an
 * upsert that fills miscDataEditable and an optional rowVersion. Both start from the default
 * constructor, so the dictionary each one does not fill stays null.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Linq;

namespace LordeVan.MiddleTier.DataAccess.Models
{
    public static class AdditionalDataFactory
    {

        [Obsolete("Order/parcel consolidation functionality is not being called from any service and is not verified in terms of VB6 parity.")]
        public static AdditionalData ConstructAdditionalDataForReadOnlyCreate(Decimal pkid, AdditionalData.Type type, Dictionary<String, String> miscData)
        {
            var output = new AdditionalData();
            output.id = pkid;
            output.type = type;
            output.miscData = miscData;
            return output;
        }

        /// <summary>
        /// The dictionary and the byte array are assigned by reference, so later changes by the
        /// caller show in the returned object.
        /// </summary>
        public static AdditionalData ConstructAdditionalDataForUpsert(Decimal pkid, AdditionalData.Type type, Dictionary<String, String> miscDataEditable, byte[] rowVersion = null)
        {
            var output = new AdditionalData();
            output.id = pkid;
            output.type = type;
            output.miscDataEditable = miscDataEditable;
            output.rowVersion = rowVersion;
            return output;
        }
    }
}
