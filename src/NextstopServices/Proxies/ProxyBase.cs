/*
 * Gives derived service proxies JSON GET and POST helpers over HttpWebRequest, plus retry wrappers
 * around them. Each retry loop skips the wait before the first try and sleeps before later tries,
 * with a delay that climbs the Fibonacci sequence. Failures are logged as warnings, and the final
 * failure as an error. InvokeWithRetry then either returns a fallback value or rethrows.
 * InvokePostListWithRetry rethrows, and when the server rejects a body as too large it splits the
 * list into twice as many chunks and resends only the items not yet posted.
 */
using LordeVan.MiddleTier.Enums;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading;
using log4net;
using Newtonsoft.Json;
using System.Security.Cryptography;
using System.IO;
using System.Runtime.ExceptionServices;
using LordeVan.Utilities.General.Extensions;

namespace LordeVan.MiddleTier.NextstopServices.Proxies
{
    public abstract class ProxyBase
    {
        /// <summary>
        /// The value is in milliseconds, as HttpWebRequest.Timeout expects, so each request gets
        /// ten minutes.
        /// </summary>
        private const int TIMEOUT = 600000;
        protected ILog Log
        {
            // The logger is resolved on each access from the runtime type, so log entries carry
            // the derived proxy's name.
            get { return LogManager.GetLogger(GetType()); }
        }

        #region Data to Sort Small Chunks

        /// <summary>
        /// PostJsonString sets this to the ASCII byte count of the last successfully posted body.
        /// </summary>
        private int LAST_REQUEST_SIZE = 0;

        #endregion

        public void InvokeWithRetry(Action action, int totalTries = 3, int delayInMs = 3, string errMsg = null)
        {
            // The action is wrapped to return null, so returnValueOnError defaults to null and a
            // failure on the last try is rethrown.
            InvokeWithRetry(() =>
            {
                action.Invoke();
                return (object)null;
            }, totalTries, delayInMs, errMsg);
        }

        public T InvokeWithRetry<T>(Func<T> action, int totalTries = 3, int delayInMs = 3, string errMsg = null, T returnValueOnError = default(T))
        {
            for (int attempt = 1; attempt <= totalTries; attempt++)
                try
                {
                    // delayInMs is carried from try to try; with the default of 3, the waits are
                    // none, then 3 ms, then 5 ms.
                    delayInMs = DelayIfApplicable(totalTries, delayInMs, attempt);

                    return action.Invoke();
                }
                catch (Exception ex)
                {
                    (ex as WebException)?.Response?.Dispose();

                    // The exception is rethrown only when the fallback is null. A non-null
                    // fallback, or a value-type T whose default is never null, makes the method
                    // return the fallback instead.
                    LogRetries(ex, action.Method.Name, attempt, totalTries, errMsg, rethrow: returnValueOnError == null);
                }

            return returnValueOnError;
        }

        public void InvokePostListWithRetry<T>(string path, IList<T> request, string postingLogObjString = null,
            int totalTries = 3, int delayInMs = 3, string errMsg = null)
        {
            // numChunks starts at 1, so the first try sends the whole list in one body; posted
            // counts the items already sent so that a retry skips them.
            int numChunks = 1;
            int posted = 0;
            for (int attempt = 1; attempt <= totalTries; attempt++)
                try
                {
                    delayInMs = DelayIfApplicable(totalTries, delayInMs, attempt);

                    if (numChunks == 1)
                    {
                        var jsonstr = JsonConvert.SerializeObject(request);

                        PostJsonString(path, jsonstr, postingLogObjString);
                    }
                    else
                    {
                        var remaining = request.Skip(posted).ToList();
                        // For example, 11 remaining items and 4 chunks give a normal size of 2
                        // with a remainder of 3, so the chunks hold 5, 2, 2 and 2 items.
                        int normalChunkSize = remaining.Count / numChunks;
                        int adjustFirstBatchChunkSizeBy = remaining.Count % numChunks;
                        int skip = 0;
                        for (int i = 1; i <= numChunks; i++)
                        {
                            int chunkSize = normalChunkSize;
                            if (i == 1)
                                chunkSize += adjustFirstBatchChunkSizeBy;

                            var jsonstr = JsonConvert.SerializeObject(i == 1
                                ? remaining.Take(chunkSize)
                                : remaining.Skip(skip).Take(chunkSize));

                            skip += chunkSize;

                            PostJsonString(path, jsonstr, postingLogObjString);
                            // posted is updated per chunk, so if a later chunk fails, the next try
                            // splits only what remains.
                            posted += chunkSize;
                        }
                    }

                    break;
                }
                catch (Exception ex)
                {
                    (ex as WebException)?.Response?.Dispose();

                    // Only a protocol error whose message contains this text doubles the chunk
                    // count; any other error retries with the same split.
                    if (ex is WebException && ((WebException)ex).Status == WebExceptionStatus.ProtocolError &&
                        ex.Message.Contains("Request Entity Too Large"))
                    {
                        // Adjusting the the amount of chunks we break the data into.
                        numChunks *= 2;
                    }

                    // With the default rethrow, the last failed try rethrows the exception.
                    LogRetries(ex, "PostJsonString", attempt, totalTries, errMsg);
                }
        }

        private int DelayIfApplicable(int totalTries, int delayInMs, int attempt)
        {
            // The first attempt never waits; each later attempt sleeps for the current delay
            // first.
            if (attempt > 1)
            {
                Thread.Sleep(delayInMs);

                if (attempt < totalTries) //Found that delay getting to the max value just to fail seems pointless so we won't delay on the last one
                    delayInMs = NextFibonacciNumber(delayInMs);
            }

            return delayInMs;
        }

        private void LogRetries(Exception ex, string action, int attempt, int totalTries, string errMsg, bool rethrow = true)
        {
            if (attempt == totalTries)
            {
                Log.Error($"Last of {totalTries} tries:" + (string.IsNullOrEmpty(errMsg) ? action + " failed" : errMsg), ex);
                // ExceptionDispatchInfo keeps the original stack trace when rethrowing.
                if (rethrow)
                    ExceptionDispatchInfo.Capture(ex).Throw();
                return;
            }

            Log.Warn($"Try # {attempt} of {totalTries}: " + (string.IsNullOrEmpty(errMsg) ? action + " failed" : errMsg), ex);
        }

        /// <summary>
        /// Simple helper method to generate the next number in the Fibonacci sequence
        /// </summary>
        /// <param name="current">Current Fibonnaci number whose next number we are looking for</param>
        /// <returns></returns>
        private int NextFibonacciNumber(int current)
        {
            int num1 = 0;
            int num2 = 1;
            int num3 = 0;

            // The inputs 0 and 1 map directly to 1 and 2.
            if (current == 0 || current == 1)
                return ++current;

            // The loop walks the sequence until it reaches or passes current. For current 3, num3
            // goes 1, 2, 3 and leaves num1 at 2, so 5 is returned.
            do
            {
                num3 = num1 + num2;
                num1 = num2;
                num2 = num3;
            } while (num3 < current);

            // A delayInMs that is not a Fibonacci number, such as 4, throws here.
            if (num3 != current)
                throw new ArgumentException("Supplied number was not a Fibonacci number");

            return num3 + num1;
        }

        public string GetJsonString(string path, string queryString)
        {
            // path and queryString are concatenated exactly as given, with nothing added between
            // them.
            var httpWebRequest = (HttpWebRequest)WebRequest.Create(path + queryString);
            httpWebRequest.Method = ProxyEnums.WEB_METHODS.GET.GetDescription();
            httpWebRequest.ContentType = ProxyEnums.CONTENT_TYPES.APPLICATION_JSON.GetDescription();
            httpWebRequest.Timeout = TIMEOUT;

            var response = httpWebRequest.GetResponse();

            var responseStream = response.GetResponseStream();

            var streamReader = new StreamReader(responseStream);

            var json = streamReader.ReadToEnd();
            // On an HTTP error, GetResponse throws before this point, and the retry wrappers
            // dispose the error response.
            response.Close();

            Log.Debug($"GET url: {path}");

            return json;
        }

        public string PostJsonString(string path, string request, string postingLogObjString = null)
        {
            var httpWebRequest = (HttpWebRequest)WebRequest.Create(path);
            httpWebRequest.Method = ProxyEnums.WEB_METHODS.POST.GetDescription();
            httpWebRequest.ContentType = ProxyEnums.CONTENT_TYPES.APPLICATION_JSON.GetDescription();
            httpWebRequest.Timeout = TIMEOUT;

            var bytes = Encoding.UTF8.GetBytes(request);
            httpWebRequest.ContentLength = bytes.Length;
            using (var postStream = httpWebRequest.GetRequestStream())
            {
                postStream.Write(bytes, 0, bytes.Length);
            }

            var response = httpWebRequest.GetResponse();

            var responseStream = response.GetResponseStream();

            var streamReader = new StreamReader(responseStream);

            var json = streamReader.ReadToEnd();
            response.Close();

            // When postingLogObjString is given, it replaces the possibly large body in the log.
            Log.Debug("POSTing: " + (postingLogObjString ?? request) + " to " + path);

            LAST_REQUEST_SIZE = new ASCIIEncoding().GetByteCount(request);

            return json;
        }
    }
}
