/*
 * Reads a text file, sends it Base64-encoded in a POST to a local HTTP service and prints the
 * reply. The service reports its verdict in a "Result" response header. Only an "OK" verdict has
 * its body read, as a JSON object of string pairs printed one "key : value" per line. Other
 * verdicts print a fixed message.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Text;
using Newtonsoft.Json;

namespace Nautilus
{
    class Program
    {
        static void Main()
        {
            var unparsedText = File.ReadAllText("testdl.txt");
            var request = WebRequest.Create("http://localhost:9999/");

            request.Method = "POST";
            request.ContentType = "text/plain; charset=UTF-8";

            // The request body must be written and the stream closed before GetResponse sends the
            // request.
            using (var stream = request.GetRequestStream())
            {
                using (var streamWriter = new StreamWriter(stream, Encoding.UTF8))
                {
                    // Base64 of the UTF-8 bytes keeps the body ASCII, e.g. "Hi" becomes "SGk=".
                    var encodedText = Convert.ToBase64String(Encoding.UTF8.GetBytes(unparsedText));
                    streamWriter.Write(encodedText, 0, encodedText.Length);
                }
            }

            // GetResponse throws a WebException on an error status code, so the switch only sees
            // success responses.
            using (var response = request.GetResponse())
            {
                switch (response.Headers["Result"])
                {
                    case "OK":
                        using (var responseStream = response.GetResponseStream())
                        {
                            if (responseStream != null)
                                using (var streamReader = new StreamReader(responseStream, Encoding.UTF8))
                                {
                                    var responseText = streamReader.ReadToEnd();
                                    var responseEntities = JsonConvert.DeserializeObject<Dictionary<string, string>>(responseText);
                                    foreach (var entity in responseEntities)
                                    {
                                        Console.WriteLine("{0} : {1}", entity.Key, entity.Value);
                                    }
                                }
                        }
                        break;
                    case "NOK":
                        Console.WriteLine("Text cannot be parsed");
                        break;
                    case "Exception":
                        // The server's exception text arrives in a separate "Exception" header.
                        Console.WriteLine("Server returned exception: \n{0}", response.Headers["Exception"]);
                        break;
                    default:
                        Console.WriteLine("Unsupported result");
                        break;
                }
            }

            // Waits for Enter so the console output stays visible.
            Console.ReadLine();
        }
    }
}
