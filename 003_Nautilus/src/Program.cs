/*
 * Runs a local HTTP server that takes Base64 text in each request body, decodes it as UTF-8 and
 * hands the text to DriverLicense.ParseText. Main starts the listener on port 9999 and loops
 * forever, arming one asynchronous accept at a time. ListenerCallback answers each request,
 * reporting the outcome in a "Result" header and, on success, sending the parsed object as
 * indented JSON.
 */
using System;
using System.IO;
using System.Net;
using System.Text;
using Newtonsoft.Json;
using Formatting = Newtonsoft.Json.Formatting;

namespace Nautilus
{
    internal class Program
    {
        private static HttpListener _listener;

        private static void Main()
        {
            Console.WriteLine("DalviVia.net ID Parsing Server");
            _listener = new HttpListener();
            _listener.Prefixes.Add("http://localhost:9999/");
            _listener.AuthenticationSchemes = AuthenticationSchemes.Anonymous;
            _listener.Start();
            while (true)
            {
                ProcessRequest();
            }
        }

        private static void ProcessRequest()
        {
            // Blocks until a request has been accepted before the loop arms the next accept.
            var result = _listener.BeginGetContext(ListenerCallback, _listener);
            result.AsyncWaitHandle.WaitOne();
        }

        private static void ListenerCallback(IAsyncResult result)
        {
            var context = _listener.EndGetContext(result);
            // The status is set to 200 before parsing, so failures are reported only through the
            // headers.
            context.Response.StatusCode = (int)HttpStatusCode.OK;
            context.Response.StatusDescription = "OK";

            var request = context.Request;

            using (var input = request.InputStream)
            using (var reader = new StreamReader(input, request.ContentEncoding))
            {
                try
                {
                    // A body that is not valid Base64 throws here and is answered with the
                    // Exception header.
                    var decoded = Encoding.UTF8.GetString(Convert.FromBase64String(reader.ReadToEnd()));
                    var license = DriverLicense.ParseText(decoded);
                    // A null parse gives "NOK" and an empty body.
                    context.Response.Headers["Result"] = license != null ? "OK" : "NOK";
                    if (license != null)
                    {
                        context.Response.ContentEncoding = Encoding.UTF8;
                        context.Response.ContentType = "application/json";
                        using (var responseStream = context.Response.OutputStream)
                        {
                            var data = JsonConvert.SerializeObject(license, Formatting.Indented);
                            var buffer = Encoding.UTF8.GetBytes(data);
                            responseStream.Write(buffer, 0, buffer.Length);
                        }
                    }
                }
                catch (Exception e)
                {
                    context.Response.Headers["Result"] = "Exception";
                    context.Response.Headers["Exception"] = e.Message;
                }

                // Runs on the success, NOK and exception paths alike, so every request gets a
                // response.
                context.Response.Close();
            }
        }
    }
}
