// Stands in for LordeVan.Utilities.General.ParsedFormatWithAttachments of the maker's utility library (not published):
// the result of GeneralUtility.ParseOutbound(WithAttachments).
namespace LordeVan.Utilities.General
{
    public class ParsedFormatWithAttachments
    {
        /// <summary>The filled-in message text.</summary>
        public string Text { get; set; }

        /// <summary>The signature image of the record, if it has one.</summary>
        public byte[] Signature { get; set; }
    }
}
