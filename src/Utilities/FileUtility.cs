using System;
using System.Collections.Generic;
using System.IO;
using System.Text.RegularExpressions;

using log4net;

using LordeVan.Utilities.General.Exceptions;

using LordeVan.MiddleTier.DataAccess.Models;
using LordeVan.MiddleTier.Enums;

using LordeVan.Utilities;
using LordeVan.Utilities.General.Extensions;

namespace LordeVan.MiddleTier.Utilities {
    /// <summary>
    /// Validates base-64 attachments and converts image attachments between the file types in
    /// ATTACHMENT_FILE_TYPE.
    /// </summary>
    public class FileUtility {
        private static readonly ILog _log = LogManager.GetLogger( typeof( FileUtility ) );
        public const string UNSUPPORTED_CONVERTION_TYPE = "Unsupported conversion type {0}.";
        public const string FILE_NOT_BASE64_LENGTH = "{0} of Id {1} has an invalid length for a Base-64 char array or string.";
        public const string NOT_BASE64_LENGTH = "data has an invalid length for a Base-64 char array or string.";
        public const string NOT_BASE64 = "The data of id {1}, {0} is not able to be parsed as Base-64.";
        public const string DATA_NOT_BASE64 = "The data is not able to be parsed as Base-64.";

        public const string JPEG = "jpeg";
        public const string EXT_JPG = ".jpg";

        public const string BAD_FILE_TYPE = "The file extension '.{0}' is not allowed.";
        public const string BAD_FILE_NAME = "The file name '{0}' contains invalid characters";
        /// <summary>
        /// The regex character class matches &lt; &gt; : " / \ | ? *. The doubled backslash escapes
        /// to a single literal backslash.
        /// </summary>
        private const string FORBIDDEN_CHARS_REGEX = "[<>:\"/\\\\|?*]";

        /// <summary>
        /// Lookups upper-case the extension first, so entries must stay upper-case and have no
        /// leading dot.
        /// </summary>
        private static List<string> disabledFileTypes = new List<string>() {
            "ADE", // Microsoft Access Project Extension
            "ADP", // Access Project
            "BAT", // Batch File
            "CHM", // Compiled HTML Help File
            "CMD", // DOS CMD File
            "COM", // Command File
            "CPL", // Control Panel File
            "EXE", // Executable
            "HTA", // HTML Application
            "INS", // Internet Settings File
            "ISP", // Internet Communication Settings File
            "JAR", // Java Archive File
            "JS", // Javascript File
            "JSE", // Jscript Encoded Script File
            "LIB", // Windows Library File
            "LNK", // File Shortcut
            "MDE", // Microsoft Access Database
            "MSC", // Microsoft Common Console File
            "MSI", // Microsoft Windows Installer Package
            "MSP", // Windows Installer Patch
            "MST", // Windows Installer Setup Transform File
            "NSH", // Shell scripting language
            "PIF", // Program Information File (on Windows 9x/Me)
            "SCR", // Windows Screen Saver file
            "SCT", // Scriptlet File
            "SHB", // Windows Shell Binary File. A document shortcut which provides instant access to a hidden executable program.
            "SYS", // Windows 95/98/Me System File
            "VB", // Visual Basic Script File
            "VBE", // Visual Basic Script Encoded File
            "VBS", // Visual Basic Script File
            "VXD", // Windows 9.x Virtual Device Driver
            "WSC", // Windows Script Component (alias for SCT)
            "WSF", // Windows Script File
            "WSH" // Windows Script Host
        };

        /// <summary>
        /// The length check ignores spaces. It only picks the error message: a length that is not a
        /// multiple of 4 gets the length message, and any other decode failure gets the generic
        /// one.
        /// </summary>
        public static void ValidateImageIsBase64( string image ) {
            try {
                Convert.FromBase64String( image );
            }
            catch( Exception ex ) {
                _log.Debug( ex.Message, ex );
                if( (image.Replace( " ", string.Empty ).Length % 4) != 0 )
                    throw new DataValidationException( NOT_BASE64_LENGTH, ex );
                else
                    throw new DataValidationException( DATA_NOT_BASE64, ex );
            }
        }

        /// <summary>
        /// The checks run in this order: nulls and empties, forbidden name characters, blocked
        /// extension, then base-64 decoding.
        /// </summary>
        public static void ValidateAttachmentIsConvertible( Attachment attach ) {
            ValidationUtility.ValidateArgumentNonNull( attach, "attach" );
            ValidationUtility.ValidateStringNonNullNonEmpty( attach.fileName, "fileName" );
            ValidationUtility.ValidateStringNonNullNonEmpty( attach.base64EncodedData, "base64EncodedData" );


            if( Regex.IsMatch( attach.fileName, FORBIDDEN_CHARS_REGEX ) ) {
                throw new DataValidationException( string.Format(BAD_FILE_NAME, attach.fileName ) );
            }

            // The extension is the text after the last dot. A name with no dot is checked as a
            // whole, so a file named "exe" is blocked. For "report.tar.exe" the extension is
            // "exe", which is blocked.
            var split = attach.fileName.Split( '.' );
            var fileType = split[split.Length - 1];

            if( disabledFileTypes.Contains( fileType.ToUpper() ) ) {
                throw new DataValidationException( string.Format(BAD_FILE_TYPE, fileType ) );
            }

            try {
                Convert.FromBase64String( attach.base64EncodedData );
            }
            catch( Exception ex ) {
                _log.Debug( ex.Message, ex );
                if( (attach.base64EncodedData.Replace( " ", string.Empty ).Length % 4) != 0 )
                    throw new DataValidationException( string.Format( FILE_NOT_BASE64_LENGTH, attach.fileName, attach.id ), ex );
                else
                    throw new DataValidationException( string.Format( NOT_BASE64, attach.fileName, attach.id ), ex );
            }
        }

        /// <summary>
        /// NO_CONVERSION returns before any validation, so even an invalid attachment passes
        /// through untouched.
        /// </summary>
        public static void ConvertFileType( Attachment attach, FileEnums.ATTACHMENT_FILE_TYPE convertTo ) {
            //no conversion type just make sure we do not proceed further
            if( convertTo == FileEnums.ATTACHMENT_FILE_TYPE.NO_CONVERSION )
                return;

            ValidateAttachmentIsConvertible( attach );

            //Workflow v2 uses .jpeg
            var fileExtension = Path.GetExtension( attach.fileName );
            // A ".jpeg" extension is turned into ".jpg" so that it matches the jpg type name in
            // the check below.
            if( fileExtension.ContainsIgnoreCase(JPEG) )
                fileExtension = EXT_JPG;

            //If these types match, we do not need to convert the file
            var type = Enum.GetName( typeof( FileEnums.ATTACHMENT_FILE_TYPE ), convertTo ).ToLower();

            // This is a substring match, so ".png" against "png" returns without changing the data
            // or the name.
            if( fileExtension.IndexOf( type, StringComparison.OrdinalIgnoreCase ) != -1 ) {
                //work we are done
                return;
            }

            var imageUtil = new ImageUtility();
            try {
                attach.base64EncodedData = imageUtil.ConvertImageType( attach.base64EncodedData, type );
            }
            catch( Exception ex ) {
                _log.Debug( ex.Message, ex );
                // Only converter errors whose message contains "no decode" become validation
                // errors. Anything else is rethrown with its stack kept.
                if( ex.Message.Contains( "no decode" ) ) {
                    throw new DataValidationException( string.Format( UNSUPPORTED_CONVERTION_TYPE, fileExtension ), ex );
                }
                else
                    throw;
            }

            // The name changes only after a successful conversion. For example, "scan.jpeg"
            // converted to png becomes "scan.png". Any directory part of the name is dropped.
            attach.fileName = Path.GetFileNameWithoutExtension( attach.fileName ) + "." + type;
        }
    }
}
