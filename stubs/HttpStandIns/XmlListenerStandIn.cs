// Stands in for the legacy XML listener (/xmllistener.asp on the caller's host, not to be had here) that XmlService
// posts an XML message to. It answers from the message it is sent: a "<Root>Response" element holding, for each
// child element of the request, an Item with its name and value and a Count of them, behind the ISO-8859-1 XML
// declaration the old listener wrote; a body that is not XML gets an Error element.
using System;
using System.Linq;
using System.Xml.Linq;

namespace HttpStandIns
{
    public class XmlListenerStandIn : StandInServer
    {
        public const string DECLARATION = "<?xml version=\"1.0\" encoding=\"ISO-8859-1\" ?> \r\n";

        public XmlListenerStandIn(string prefix) : base(prefix)
        {
            Handle("/xmllistener.asp", r =>
            {
                XElement request;
                try { request = XDocument.Parse(r.Body).Root; }
                catch (Exception ex) { return DECLARATION + new XElement("Error", ex.Message); }
                var items = request.Elements().Select(e => new XElement("Item", new XAttribute("name", e.Name.LocalName), e.Value)).ToList();
                return DECLARATION + new XElement(request.Name.LocalName + "Response", new XElement("Count", items.Count), items)
                    .ToString(SaveOptions.DisableFormatting);
            });
        }
    }
}
