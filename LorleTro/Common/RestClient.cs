/*
 * Sends HTTP requests through HttpWebRequest and returns each response body as a UTF-8 string.
 * Every public entry point goes through a prepRequest overload, which creates the request, applies
 * headers and writes any body, and then through readResponse, which buffers the whole reply.
 * Protocol errors are not thrown: their error body is returned like a normal result. Only the
 * Stream path adds default credential headers, turns transport failures into an empty string with
 * Global.ErrorMessage set, and copies a rotated AuthToken header into Global.Key; Request3 builds
 * a multipart/form-data envelope on top of that path.
 */
using System;
using System.IO;
using System.Net;
using System.Text;
using System.Collections.Generic;
using System.Threading.Tasks;

using Newtonsoft.Json;

namespace LorleTro.Common
{
    public static class RestClient
    {
        /// <summary>
        /// Separates the parts of the body built by Request3; the Stream overload of prepRequest
        /// puts the same field into the Content-Type header, so body and header always name the
        /// same boundary.
        /// </summary>
        private const string multiPartBoundary = "-------------------------0112358130112358130112358314159265358979666";
        /// <summary>
        /// Runs once before RestClient is first used and replaces JsonConvert.DefaultSettings for
        /// the whole process, so every later JsonConvert call without explicit settings drops
        /// null-valued properties when serializing.
        /// </summary>
        static RestClient()
        {
            var settings = new JsonSerializerSettings()
            {
                NullValueHandling = NullValueHandling.Ignore,
            };
            JsonConvert.DefaultSettings = delegate() { return settings; };
        }

        /// <summary>
        /// A non-empty AuthToken header that differs from the stored key replaces Global.Key; a
        /// missing or empty header leaves the key as it was. Only the Stream overload of Request2
        /// calls this.
        /// </summary>
        private static void UpdateAuthToken(WebResponse response)
        {
            var authToken = response.Headers["AuthToken"];
            if (!string.IsNullOrEmpty(authToken))
            {
                if (authToken != Global.Key)
                {
                    LorleTro.Common.Global.Key = authToken;
                }
            }
        }

        /// <summary>
        /// Null headers fall back to DefaultHeaders, and a null request from prepRequest yields an
        /// empty string, with the error already stored in Global by prepRequest.
        /// </summary>
        public static async Task<string> Request2(string method, string contentType, Dictionary<string, string> headers, Stream content, string url)
        {
            string result;
            var headerCollection = headers ?? DefaultHeaders;
            
            var request = await prepRequest(method, contentType, headerCollection, content, url);
            if (request == null)
            {
                result = string.Empty;
            }
            else
            {
                try
                {
                    // ConfigureAwait(false) lets the rest of this method, including reading the
                    // body, continue on any thread rather than the caller's context.
                    var response = await request.GetResponseAsync().ConfigureAwait(false);
                    UpdateAuthToken(response);
                    using (var stream = response.GetResponseStream())
                    {
                        result = readResponse(stream);
                    }
                }
                catch (WebException ex)
                {
                    // A ProtocolError carries the server's reply, such as a 401 or 500 status, so
                    // its token header and body are handled like a success and callers must tell
                    // errors apart by the body text. Other failures, such as a timeout or
                    // unreachable host, have no body and become an empty string with a generic
                    // message.
                    if (ex.Response != null && ex.Status == WebExceptionStatus.ProtocolError)
                    {
                        UpdateAuthToken(ex.Response);
                        using (var stream = ex.Response.GetResponseStream())
                        {
                           result = readResponse(stream);
                        }
                    }
                    else
                    {
                        Global.ErrorMessage = "There has been an internal server error.";
                        result = string.Empty;
                    }
                }
                catch
                {
                    throw;
                }
            }
            	
            return result;
        }

        /// <summary>
        /// Null or empty content sends no body. Unlike the Stream overload it uses the headers
        /// exactly as given (null means none), waits synchronously on GetResponse, skips the
        /// AuthToken update, and rethrows non-protocol WebExceptions instead of returning an empty
        /// string.
        /// </summary>
        public static async Task<string> Request2(string method, string contentType, Dictionary<string, string> headers, string content, string url)
        {
            byte[] encodedcontent = null;
            if (!string.IsNullOrEmpty(content))
            {
                encodedcontent = prepContent(content, new UTF8Encoding(false, false));
            }

            var request = await prepRequest(method, contentType, headers, encodedcontent, url);
            string result;
            try
            {
                using (var response = request.GetResponse())
                using (var stream = response.GetResponseStream())
                {
                    result = readResponse(stream);
                }
            }
            catch (WebException ex)
            {
                if (ex.Response != null && ex.Status == WebExceptionStatus.ProtocolError)
                {
                    using (var stream = ex.Response.GetResponseStream())
                    {
                        result = readResponse(stream);
                    }
                }
                else
                {
                    throw;
                }
            }
            catch
            {
                throw;
            }

            return result;
        }

        public static Task<string> Request2(string method, string url)
        {
            // The (Stream) cast picks the Stream overload, so this bodiless call gets the default
            // headers and that overload's error handling.
            return Request2(method, "application/json", null, (Stream)null, url);
        }

        public static Task<string> Request2(string url)
        {
            return Request2("GET", url);
        }

        /// <summary>
        /// Wraps content as one form-data part named licenseImage. With boundary B the bytes sent
        /// are --B and CRLF, the Content-Disposition and Content-Type lines, an empty line, the
        /// content, then CRLF, --B-- and CRLF. Headers are null, so the default credential headers
        /// are sent.
        /// </summary>
        public static Task<string> Request3(string method, string contentType, Stream content, string url)
        {
            var begin = new StringBuilder();
            begin.AppendFormat("--{0}\r\n", multiPartBoundary);
            begin.Append("Content-Disposition: form-data; name=\"licenseImage\"; filename=\"licenseImageX.jpg\"\r\n");
            begin.Append(string.Format("Content-Type: {0}\r\n\r\n", contentType));
            var beginHeader = begin.ToString();
            var encodedcontent = Encoding.UTF8.GetBytes(beginHeader);
            var headerBegin = new MemoryStream();
            headerBegin.Write(encodedcontent, 0, encodedcontent.Length);

            var end = string.Format("\r\n--{0}--\r\n", multiPartBoundary);
            var encodedEnd = Encoding.UTF8.GetBytes(end);
            var headerEnd = new MemoryStream();
            headerEnd.Write(encodedEnd, 0, encodedEnd.Length);

            StreamBuilder combinedContent;
            combinedContent = new StreamBuilder();
            combinedContent.AddStream(headerBegin);
            combinedContent.AddStream(content);
            combinedContent.AddStream(headerEnd);

            // multipart/mixed is only a marker: the Stream overload of prepRequest swaps it for
            // multipart/form-data plus the boundary.
            return Request2(method, "multipart/mixed", null, combinedContent, url);
        }

        /// <summary>
        /// Behaves like the string overload of Request2: given headers only, a synchronous wait,
        /// protocol-error bodies returned and other WebExceptions rethrown.
        /// </summary>
        public static async Task<string> Request(string method, string contentType, Dictionary<string, string> headers, string content, string url)
        {
            byte[] encodedcontent = null;
            if (!string.IsNullOrEmpty(content))
            {
                encodedcontent = prepContent(content, new UTF8Encoding(false, false));
            }

            var request = await prepRequest(method, contentType, headers, encodedcontent, url);
            
            string result;
            try
            {
                using (var response = request.GetResponse())
                using (var stream = response.GetResponseStream())
                {
                    result = readResponse(stream);
                }
            }
            catch (WebException ex)
            {
                if (ex.Response != null && ex.Status == WebExceptionStatus.ProtocolError)
                {
                    using (var stream = ex.Response.GetResponseStream())
                    {
                        result = readResponse(stream);
                    }
                }
                else
                {
                    throw;
                }
            }
            catch
            {
                throw;
            }

            return result;
        }

        /// <summary>
        /// Copies the stream to memory in 4096-byte chunks until Read returns 0, then decodes it as
        /// UTF-8; invalid bytes become replacement characters instead of throwing, because the
        /// encoding is created with throwOnInvalidBytes false.
        /// </summary>
        static string readResponse(Stream resultStream)
        {
            string result = null;
            // Read the response stream first so we can handle errors as well
            using (var 	ms = new MemoryStream())
            {
                var buffer = new byte[4096];
                var howmanyread = resultStream.Read(buffer, 0, buffer.Length);
                while (howmanyread > 0)
                {
                    ms.Write(buffer, 0, howmanyread);
                    howmanyread = resultStream.Read(buffer, 0, buffer.Length);
                }
                // Rewinds the buffer; without this the reader would start at the end and return an
                // empty string.
                ms.Seek(0,SeekOrigin.Begin);
                using (StreamReader reader = new StreamReader(ms, new UTF8Encoding(false, false)))
                {
                    result = reader.ReadToEnd();
                }
            }

            return result;
        }



        /// <summary>
        /// Built fresh on each access, so the headers carry the current Global.Key and
        /// CurrentUserPassword, including a key just rotated by UpdateAuthToken.
        /// </summary>
        private static Dictionary<string,string> DefaultHeaders {
            get
            {
                Dictionary<string,string> headers = new Dictionary<string, string>();
                headers.Add("Vin-Token", LorleTro.Common.Global.Key);
                headers.Add("Vin-Password", LorleTro.Common.Global.CurrentUserPassword);
                return headers;
            }
        }
        /// <summary>
        /// Writes the whole body before returning, so callers only fetch the response.
        /// ContentLength starts at 0 so bodiless requests declare an empty body, and becomes the
        /// byte count when content is given. Exceptions while writing reach the caller.
        /// </summary>
        private static async Task<HttpWebRequest> prepRequest(string method, string contentType, Dictionary<string, string> headers, byte[] content, string url)
        {
            HttpWebRequest result;
            var request = (HttpWebRequest)WebRequest.Create(new Uri(url));
            request.Method = method;
            request.ContentLength = 0;
            request.ContentType = contentType;
            if (headers != null && headers.Count>0) {
				foreach(var h in headers) {
					request.Headers.Add(h.Key, h.Value);
				}
            }
            if (content != null)
            {
                request.ContentLength = content.Length;
                using (var stream = await request.GetRequestStreamAsync()) {
                	await stream.WriteAsync(content, 0, content.Length);
				}
                result = request;
            }
            else
            {
                result = request;
            }
            return result;
        }

        /// <summary>
        /// content.Length becomes ContentLength, so the stream must report its full size. Any
        /// exception while opening the request stream or copying is stored in Global.ErrorException
        /// and Global.ErrorMessage and becomes a null return, which Request2 maps to an empty
        /// string.
        /// </summary>
        private static async Task<HttpWebRequest> prepRequest(string method, string contentType, Dictionary<string, string> headers, Stream content, string url)
        {
            HttpWebRequest result;
            var request = (HttpWebRequest)WebRequest.Create(new Uri(url));
            request.Method = method;
            request.ContentLength = 0;
            if (contentType == "multipart/mixed")
            {
                request.ContentType = "multipart/form-data; boundary=" + multiPartBoundary;
            }
            else
            {
                request.ContentType = contentType;
            }
            if (headers != null && headers.Count > 0)
            {
                foreach (var h in headers)
                {
                    request.Headers.Add(h.Key, h.Value);
                }
            }
            if (content != null)
            {
                request.ContentLength = content.Length;
                try
                {
                    using (var stream = await request.GetRequestStreamAsync())
                    {
                        await content.CopyToAsync(stream);
                    }
                }
                catch (Exception ex) {
                    Global.ErrorException = ex;
                    Global.ErrorMessage = ex.Message;
                    return null;
                }
                result = request;
            }
            else
            {
                result = request;
            }

            return result;
        }

        /// <summary>
        /// Null or empty input gives null, which prepRequest treats as no body.
        /// </summary>
        private static byte[] prepContent(string content, Encoding encoder)
        {
            byte[] result = null;
            if (!string.IsNullOrEmpty(content))
            {
                result = encoder.GetBytes(content);
            }
            return result;
        }
    }

    /// <summary>
    /// Groups a prepared request, its body bytes and a completion callback, with an Error slot the
    /// holder can set.
    /// </summary>
    public class RestParam
    {
        public RestParam(HttpWebRequest req, byte[] content, Action<RestClientCallback> callback)
        {
            this.Request = req;
            this.Content = content;
            this.CallBack = callback;
        }

        public Exception Error { get; set; }
        public HttpWebRequest Request { get; set; }
        public byte[] Content { get; set; }
        public Action<RestClientCallback> CallBack { get; set; }
    }
}
