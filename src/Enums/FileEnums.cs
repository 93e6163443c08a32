namespace LordeVan.MiddleTier.Enums
{
    public static class FileEnums
    {
        /// <summary>
        /// All types that are allowed to be uploaded with certain file extensions
        /// </summary>
        public enum ATTACHMENT_FILE_TYPE
        {
            /// <summary>
            /// Intended for images and other file types that do not need to be converted
            /// </summary>
            NO_CONVERSION,
            /// <summary>
            /// The formats start at 1. NO_CONVERSION is 0 and is therefore the value of an unset
            /// field.
            /// </summary>
            JPG,
            PDF,
            PNG,
            TIF,
            BMP,
        }

        public enum FILE_CATEGORY
        {
            UNCATEGORIZED,
            POD_IMAGE,
        }

        public enum PARENT_DOC_TYPE
        {
            ORDER,
            CUSTOMER,
            HUMAN_RESOURCE,
            CUSTOMER_CONTRACT,
            ROUTE_STOP,
            /// <summary>
            /// X_STREAM belongs to the X_IMAGE table instead of X_FILE, don't bother atempting to move into a PARENT_DOC or Use it to create an xFile
            /// </summary>
            X_STREAM,
        }

        /// <summary>
        /// PNG is 0 here but 3 in ATTACHMENT_FILE_TYPE, so convert between the two by name, not by
        /// number.
        /// </summary>
        public enum SIGNATURE_FILE_TYPE
        {
            PNG,
            SVG,
        }
    }
}
