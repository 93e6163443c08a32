/*
 * Carries a signature for a parent record as a base64 string, with an optional file type and
 * selector type, both marked with the Enum attribute.
 */
using LordeVan.MiddleTier.Enums;
using LordeVan.MiddleTier.Utilities;
using LordeVan.MiddleTier.Utilities.Attributes;
using System;
using System.Web;

namespace LordeVan.MiddleTier.DataAccess.Models
{
    public class Signature : SyradexBase
    {
        public Signature() { }

        public decimal parentId { get; set; }
        public string base64EncodedSignature { get; set; }
        [Enum]
        public FileEnums.SIGNATURE_FILE_TYPE? fileType { get; set; }
        [Enum]
        public TopLevelEnums.TYPE_SELECTOR? type { get; set; }
    }
}
