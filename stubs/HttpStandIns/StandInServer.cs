// Base of the plain HTTP stand-ins for the outside services the middle tier calls (licensing server, reCAPTCHA,
// ActiveReports, ...): an HttpListener on this machine (the services' URL settings point at it) that hands each
// request to the handler registered for its path and keeps every request it took, so a run can show what was sent.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Text;
using System.Threading;

namespace HttpStandIns
{
    public class StandInRequest
    {
        public string Method { get; set; }
        public string Path { get; set; }
        public System.Collections.Specialized.NameValueCollection Query { get; set; }
        public System.Collections.Specialized.NameValueCollection Headers { get; set; }
        public string Body { get; set; }
    }

    public class StandInServer : IDisposable
    {
        private readonly HttpListener listener = new HttpListener();
        private readonly Dictionary<string, Func<StandInRequest, string>> handlers =
            new Dictionary<string, Func<StandInRequest, string>>(StringComparer.OrdinalIgnoreCase);
        private readonly Thread loop;

        /// <summary>Every request taken, in order.</summary>
        public ConcurrentQueue<StandInRequest> Requests { get; } = new ConcurrentQueue<StandInRequest>();

        /// <param name="prefix">The URL prefix to listen on, e.g. http://127.0.0.1:18080/</param>
        public StandInServer(string prefix)
        {
            listener.Prefixes.Add(prefix.EndsWith("/") ? prefix : prefix + "/");
            listener.Start();
            loop = new Thread(Serve) { IsBackground = true };
            loop.Start();
        }

        /// <summary>Answers requests to the path (ignoring the query) with the handler's text.</summary>
        public void Handle(string path, Func<StandInRequest, string> handler) => handlers[path] = handler;

        private void Serve()
        {
            while (listener.IsListening)
            {
                HttpListenerContext context;
                try { context = listener.GetContext(); }
                catch (Exception) { return; }

                var request = new StandInRequest
                {
                    Method = context.Request.HttpMethod,
                    Path = context.Request.Url.AbsolutePath,
                    Query = context.Request.QueryString,
                    Headers = context.Request.Headers,
                    Body = new StreamReader(context.Request.InputStream, Encoding.UTF8).ReadToEnd()
                };
                Requests.Enqueue(request);

                string answer = null;
                Func<StandInRequest, string> handler;
                if (handlers.TryGetValue(request.Path, out handler))
                {
                    try { answer = handler(request); }
                    catch (Exception ex) { context.Response.StatusCode = 500; answer = ex.Message; }
                }
                else
                    context.Response.StatusCode = 404;

                byte[] bytes = Encoding.UTF8.GetBytes(answer ?? string.Empty);
                // Every answer goes out as application/json, the SOAP and XML ones too, whereas
                // SOAP 1.1 services answer as text/xml.
                context.Response.ContentType = "application/json";
                context.Response.ContentLength64 = bytes.Length;
                context.Response.OutputStream.Write(bytes, 0, bytes.Length);
                context.Response.Close();
            }
        }

        public void Dispose()
        {
            listener.Stop();
            listener.Close();
        }
    }
}
