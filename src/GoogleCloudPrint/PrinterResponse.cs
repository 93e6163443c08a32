/*
 * Models the JSON that the printer search and lookup endpoints return, which CloudPrintService
 * deserializes with Json.NET into PrinterResponse. The top level carries a success flag, an error
 * message and code, the echoed request and a list of Printer objects. Each Printer nests its local
 * settings, capabilities and access list. Capability groups such as page orientation, media size,
 * color and duplex hold lists of options that derive from PrinterCapabilityOption, which adds
 * is_default. Property names use the lowercase and snake_case spelling Json.NET needs to bind them
 * to JSON keys of the same spelling.
 */
using Newtonsoft.Json;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace LordeVan.MiddleTier.GoogleCloudPrint
{
    /// <summary>
    /// CloudPrintService reads success, printers and message from this object.
    /// </summary>
    [DataContract]
    public class PrinterResponse
    {
        /// <summary>
        /// Defaults to false when the key is absent, so a reply without it is handled as a failure
        /// and throws.
        /// </summary>
        [DataMember, System.ComponentModel.Description("Whether the API request succeeded")]
        public bool success { get; set; }
        [DataMember, System.ComponentModel.Description("Error message if the request failed")]
        public string message { get; set; }
        [DataMember, System.ComponentModel.Description("Error code if the request failed")]
        public int errorCode { get; set; }
        [DataMember, System.ComponentModel.Description("Request sent to the API")]
        public Request request { get; set; }
        /// <summary>
        /// Stays null if the key is absent; GetPrinter indexes element 0 of it directly, and
        /// SearchByName returns it as is.
        /// </summary>
        [DataMember, System.ComponentModel.Description("Printers")]
        public List<Printer> printers { get; set; }
        [DataMember, System.ComponentModel.Description("Access token")]
        public string xsrf_token { get; set; }
    }

    /// <summary>
    /// Echo of the request as the service received it; time is kept as text, and both a single user
    /// and a list of users can be present.
    /// </summary>
    [DataContract]
    public class Request
    {
        [DataMember, System.ComponentModel.Description("Request time")]
        public string time { get; set; }
        [DataMember, System.ComponentModel.Description("Request parameters")]
        public Params _params { get; set; }
        [DataMember, System.ComponentModel.Description("User making the request")]
        public string user { get; set; }
        [DataMember, System.ComponentModel.Description("Users making the request")]
        public List<string> users { get; set; }
    }

    /// <summary>
    /// Every parameter is typed as a list of strings, so Json.NET expects a JSON array for each,
    /// even for a single value.
    /// </summary>
    [DataContract]
    public class Params
    {
        [DataMember, System.ComponentModel.Description("Query string")]
        public List<string> q { get; set; }
        [DataMember, System.ComponentModel.Description("Desired connection status")]
        public List<string> connection_status { get; set; }
        [DataMember, System.ComponentModel.Description("Whether to use CDD (Cloud Device Description)")]
        public List<string> use_cdd { get; set; }
        [DataMember, System.ComponentModel.Description("Extra search fields")]
        public List<string> extra_fields { get; set; }
        [DataMember, System.ComponentModel.Description("Printer type")]
        public List<string> type { get; set; }
    }

    /// <summary>
    /// One printer entry, returned singly by GetPrinter and as a list by SearchByName. Timestamps
    /// such as updateTime, createTime and accessTime are kept as the strings the service sends and
    /// must be parsed before any comparison.
    /// </summary>
    [DataContract]
    public class Printer
    {
        [DataMember, System.ComponentModel.Description("Whether user needs to accept the printer's terms of service")]
        public bool isTosAccepted { get; set; }
        [DataMember, System.ComponentModel.Description("Display name")]
        public string displayName { get; set; }
        /// <summary>
        /// Wraps a current object that holds the XMPP timeout as an integer.
        /// </summary>
        [DataMember, System.ComponentModel.Description("Local settings")]
        public Local_Settings local_settings { get; set; }
        [DataMember, System.ComponentModel.Description("Description")]
        public string description { get; set; }
        [DataMember, System.ComponentModel.Description("Hash of the capabilities")]
        public string capsHash { get; set; }
        [DataMember, System.ComponentModel.Description("Update time")]
        public string updateTime { get; set; }
        [DataMember, System.ComponentModel.Description("Printer type")]
        public string type { get; set; }
        [DataMember, System.ComponentModel.Description("Owner ID")]
        public string ownerId { get; set; }
        [DataMember, System.ComponentModel.Description("Tags")]
        public List<string> tags { get; set; }
        [DataMember, System.ComponentModel.Description("Google Cloud Print version")]
        public string gcpVersion { get; set; }
        [DataMember, System.ComponentModel.Description("Proxy")]
        public string proxy { get; set; }
        [DataMember, System.ComponentModel.Description("Owner name")]
        public string ownerName { get; set; }
        [DataMember, System.ComponentModel.Description("Create time")]
        public string createTime { get; set; }
        [DataMember, System.ComponentModel.Description("Default display name")]
        public string defaultDisplayName { get; set; }
        [DataMember, System.ComponentModel.Description("Name")]
        public string name { get; set; }
        [DataMember, System.ComponentModel.Description("Connection status")]
        public string connectionStatus { get; set; }
        [DataMember, System.ComponentModel.Description("ID")]
        public string id { get; set; }
        [DataMember, System.ComponentModel.Description("Status")]
        public string status { get; set; }
        [DataMember, System.ComponentModel.Description("Access time")]
        public string accessTime { get; set; }
        /// <summary>
        /// Any nested group missing from the JSON stays null, so code walking
        /// capabilities.printer.media_size.option must check each level.
        /// </summary>
        [DataMember, System.ComponentModel.Description("Capabilities")]
        public Capabilities capabilities { get; set; }
        [DataMember, System.ComponentModel.Description("Access list")]
        public List<Access> access { get; set; }
    }

    [DataContract]
    public class Local_Settings
    {
        [DataMember, System.ComponentModel.Description("Current local settings")]
        public Current current { get; set; }
    }

    [DataContract]
    public class Current
    {
        [DataMember, System.ComponentModel.Description("XMPP timeout")]
        public int xmpp_timeout_value{ get; set; }
    }

    [DataContract]
    public class Capabilities
    {
        [DataMember, System.ComponentModel.Description("Printer capabilities")]
        public PrinterCapabilities printer { get; set; }
        [DataMember, System.ComponentModel.Description("Version")]
        public string version { get; set; }
    }

    /// <summary>
    /// Groups that offer choices, namely page_orientation, media_size, color and duplex, wrap a
    /// list named option. Collate and copies are single objects deriving directly from
    /// PrinterCapabilityOption.
    /// </summary>
    [DataContract]
    public class PrinterCapabilities
    {
        [DataMember, System.ComponentModel.Description("Vendor specific capabilities")]
        public List<Vendor_Capability> vendor_capability { get; set; }
        [DataMember, System.ComponentModel.Description("Supported content types")]
        public List<Supported_Content_Type> supported_content_type { get; set; }
        [DataMember, System.ComponentModel.Description("Page orientation capabilities")]
        public Page_Orientation page_orientation { get; set; }
        [DataMember, System.ComponentModel.Description("Collate capabilities")]
        public Collate collate { get; set; }
        [DataMember, System.ComponentModel.Description("Copies capabilities")]
        public Copies copies { get; set; }
        [DataMember, System.ComponentModel.Description("Media size capabilities")]
        public Media_Size media_size { get; set; }
        [DataMember, System.ComponentModel.Description("Color capabilities")]
        public Color color { get; set; }
        [DataMember, System.ComponentModel.Description("Duplex capabilities")]
        public Duplex duplex { get; set; }
    }

    /// <summary>
    /// Shared base that gives every option an is_default flag; nothing here limits a list to
    /// exactly one default, so none or several options may carry true.
    /// </summary>
    public abstract class PrinterCapabilityOption
    {
        [DataMember, System.ComponentModel.Description("Is the default option")]
        public bool is_default { get; set; }
    }

    /// <summary>
    /// Vendor-specific capability with its id, display name, type and a typed_value_cap whose
    /// value_type is plain text.
    /// </summary>
    [DataContract]
    public class Vendor_Capability
    {
        [DataMember, System.ComponentModel.Description("Vendor specific ID")]
        public string id { get; set; }
        [DataMember, System.ComponentModel.Description("Display name")]
        public string display_name { get; set; }
        [DataMember, System.ComponentModel.Description("Type")]
        public string type { get; set; }
        [DataMember, System.ComponentModel.Description("Typed value cap")]
        public Typed_Value_Cap typed_value_cap { get; set; }
    }

    [DataContract]
    public class Typed_Value_Cap
    {
        [DataMember, System.ComponentModel.Description("Value type")]
        public string value_type { get; set; }
    }

    /// <summary>
    /// Each supported content type is one string, while SubmitPrintJob always sends its document
    /// labelled application/pdf.
    /// </summary>
    [DataContract]
    public class Supported_Content_Type
    {
        [DataMember, System.ComponentModel.Description("Content type")]
        public string content_type { get; set; }
    }

    /// <summary>
    /// One access-list entry; role, scope, membership and type are free strings rather than enums,
    /// so new values from the service still deserialize.
    /// </summary>
    [DataContract]
    public class Access
    {
        [DataMember, System.ComponentModel.Description("Role")]
        public string role { get; set; }
        [DataMember, System.ComponentModel.Description("Scope")]
        public string scope { get; set; }
        [DataMember, System.ComponentModel.Description("Name")]
        public string name { get; set; }
        [DataMember, System.ComponentModel.Description("Membership")]
        public string membership { get; set; }
        [DataMember, System.ComponentModel.Description("Type")]
        public string type { get; set; }
        [DataMember, System.ComponentModel.Description("Email")]
        public string email { get; set; }
    }

    /// <summary>
    /// List of orientation choices, each with its type as text and its is_default flag.
    /// </summary>
    [DataContract]
    public class Page_Orientation
    {
        [DataMember, System.ComponentModel.Description("Page orientation option")]
        public List<PageOrientationOption> option { get; set; }
    }

    [DataContract]
    public class PageOrientationOption : PrinterCapabilityOption
    {
        [DataMember, System.ComponentModel.Description("Page orientation type")]
        public string type { get; set; }
    }

    /// <summary>
    /// Adds nothing beyond is_default.
    /// </summary>
    [DataContract]
    public class Collate : PrinterCapabilityOption { }

    /// <summary>
    /// The integer max is the largest copy count offered and stays 0 when the key is absent.
    /// </summary>
    [DataContract]
    public class Copies : PrinterCapabilityOption
    {
        [DataMember, System.ComponentModel.Description("Max copies")]
        public int max { get; set; }
    }

    [DataContract]
    public class Media_Size
    {
        [DataMember, System.ComponentModel.Description("Media size option")]
        public List<MediaSizeOption> option { get; set; }
    }
    
    /// <summary>
    /// Sizes are integers in microns, so an A4 sheet of 210 by 297 mm appears as 210000 by 297000;
    /// int holds up to about 2147 metres, so real paper sizes cannot overflow.
    /// </summary>
    [DataContract]
    public class MediaSizeOption : PrinterCapabilityOption
    {
        [DataMember, System.ComponentModel.Description("Height in microns")]
        public int height_microns { get; set; }
        [DataMember, System.ComponentModel.Description("Vendor ID")]
        public string vendor_id { get; set; }
        [DataMember, System.ComponentModel.Description("Name")]
        public string name { get; set; }
        [DataMember, System.ComponentModel.Description("Width in microns")]
        public int width_microns { get; set; }
        [DataMember, System.ComponentModel.Description("Custom display name")]
        public string custom_display_name { get; set; }
    }

    /// <summary>
    /// Color choices, each option giving a vendor_id and a type as text plus is_default.
    /// </summary>
    [DataContract]
    public class Color
    {
        [DataMember, System.ComponentModel.Description("Color option")]
        public List<ColorOption> option { get; set; }
    }

    [DataContract]
    public class ColorOption : PrinterCapabilityOption
    {
        [DataMember, System.ComponentModel.Description("Vendor ID")]
        public string vendor_id { get; set; }
        [DataMember, System.ComponentModel.Description("Type")]
        public string type { get; set; }
    }

    /// <summary>
    /// Duplex choices, each option giving its type as text plus is_default.
    /// </summary>
    [DataContract]
    public class Duplex
    {
        [DataMember, System.ComponentModel.Description("Duplex option")]
        public List<DuplexOption> option { get; set; }
    }

    [DataContract]
    public class DuplexOption : PrinterCapabilityOption
    {
        [DataMember, System.ComponentModel.Description("Duplex type")]
        public string type { get; set; }
    }
}
