using System;

namespace LordeVan.MiddleTier.ServiceInterfaces
{
    public interface IXmlService
    {
        /// <summary>
        /// Each call pairs its payload with the uri it is meant for; results are strings.
        /// </summary>
        string requestXMLListener(string request, Uri uri);

        string SerializeXMLMessage(object message, Uri uri);
    }
}
