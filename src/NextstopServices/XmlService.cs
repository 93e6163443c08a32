/*
 * Sends XML request strings to a listener endpoint over HTTP POST and returns the response text.
 * It also turns objects into indented XML strings with XmlSerializer. Each step logs failures at
 * debug level and rethrows them unchanged.
 */
using LordeVan.MiddleTier.ServiceInterfaces;
using log4net;
using System;
using System.IO;
using System.Net.Security;
using System.Text;
using System.Xml;
using System.Xml.Serialization;

namespace LordeVan.MiddleTier.NextstopServices
{
    /// <summary>
    /// Service used to interact with the xmlListener Service
    /// </summary>
    public class XmlService : IXmlService
    {
        private static readonly ILog _log = LogManager.GetLogger(typeof(XmlService));
        public string requestXMLListener(string request, Uri uri)
        {
            string postResponse = string.Empty;

            try
            {
                string url = uri.GetLeftPart(UriPartial.Authority);
                url += "/xmllistener.asp";

                System.Net.HttpWebRequest httpRequest = (System.Net.HttpWebRequest)System.Net.WebRequest.Create(url);
                httpRequest.AuthenticationLevel = AuthenticationLevel.None;
                httpRequest.Method = "POST";
                httpRequest.ContentType = "application/x-www-form-urlencoded";

                byte[] requestBytes = System.Text.Encoding.UTF8.GetBytes(request);
                httpRequest.ContentLength = requestBytes.Length;

                using (Stream requestStream = httpRequest.GetRequestStream())
                {
                    requestStream.Write(requestBytes, 0, requestBytes.Length);
                    requestStream.Close();
                }

                // Set after the body is written but before GetResponse, which waits up to 60
                // seconds.
                httpRequest.Timeout = 60000;

                using (System.Net.WebResponse response = httpRequest.GetResponse())
                {
                    // The response is decoded as ISO-8859-1, not UTF-8.
                    using (StreamReader reader = new StreamReader(response.GetResponseStream(), Encoding.GetEncoding("ISO-8859-1")))
                    {
                        postResponse = reader.ReadToEnd();
                    }
                }
            }
            catch (Exception ex)
            {
                _log.Debug(ex.Message, ex);
                throw;
            }

            //remove the xml declaration
            if (!string.IsNullOrEmpty(postResponse))
                postResponse = postResponse.Replace("<?xml version=\"1.0\" encoding=\"ISO-8859-1\" ?> \r\n", string.Empty);

            return postResponse;
        }

        /// <summary>
        /// Serialize an object and return an xml string
        /// </summary>
        public string SerializeXMLMessage(object message, Uri uri)
        {
            string xmlString = null;

            try
            {
                // UTF-8 without a byte order mark, so the returned string does not begin with a
                // BOM character.
                UTF8Encoding noBOMUTF8 = new System.Text.UTF8Encoding(false);

                using (MemoryStream mem = new MemoryStream())
                {
                    // Serializes by the object's runtime type. A null message throws here, and the
                    // catch logs and rethrows it.
                    XmlSerializer serializer = new XmlSerializer(message.GetType());
                    using (XmlTextWriter writer = new XmlTextWriter(mem, noBOMUTF8))
                    {
                        writer.Formatting = Formatting.Indented;

                        serializer.Serialize(writer, message);
                        // BaseStream is the same MemoryStream as mem, so ToArray returns every
                        // byte written so far.
                        using (MemoryStream memStream = (MemoryStream)writer.BaseStream)
                        {
                            xmlString = UTF8ByteArrayToString(memStream.ToArray());
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                _log.Debug(ex.Message, ex);
                throw;
            }

            return xmlString;
        }

        /// <summary>
        /// Convert an UTF8 byte array to a string
        /// </summary>
        /// <param name="characters">Byte array being converted</param>
        /// <returns>String from the bytes</returns>
        private string UTF8ByteArrayToString(Byte[] characters)
        {
            string constructedString = String.Empty;

            try
            {
                // Decodes the bytes as UTF-8.
                UTF8Encoding encoding = new UTF8Encoding();
                constructedString = encoding.GetString(characters);
            }
            catch (Exception ex)
            {
                _log.Debug(ex.Message, ex);
                throw;
            }

            return constructedString;
        }
    }
}
