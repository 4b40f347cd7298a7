/*
 * Reads a local text file and sends it as a UTF-8 POST body, Base64-encoded, to a server on
 * localhost port 9999. It then acts on the response's "Result" header. On "OK" it parses the body
 * as a JSON object of string pairs and prints them. Other results print a message, and the program
 * waits for Enter before exiting.
 */
using System;
using System.IO;
using System.Net;
using System.Text;
using System.Collections.Generic;
using Newtonsoft.Json;

namespace Nautilus
{
  internal class Program
  {
    private static void Main()
    {
      string text = File.ReadAllText("testdl.txt");
      var request = WebRequest.Create("http://localhost:9999/");

      request.Method = "POST";
      request.ContentType = "text/plain; charset=UTF-8";

      // Disposing the writer here flushes the body, which must happen before GetResponse sends the
      // request.
      using (Stream stream = request.GetRequestStream())
      using (var writer = new StreamWriter(stream, Encoding.UTF8))
      {
        string s = Convert.ToBase64String(Encoding.UTF8.GetBytes(text));
        writer.Write(s, 0, s.Length);
      }

      using (WebResponse response = request.GetResponse())
      {
        // A missing header gives null, which matches no case and falls to default.
        string result = response.Headers["Result"];

        switch (result)
        {
          case "OK":
            using (Stream stream = response.GetResponseStream())
            {
              if (stream != null)
              {
                using (var reader = new StreamReader(stream, Encoding.UTF8))
                {
                  string json = reader.ReadToEnd();
                  // The body must be one JSON object whose values convert to strings.
                  var deserialized = JsonConvert.DeserializeObject<Dictionary<string,string>>(json);
                  foreach(var item in deserialized)
                  {
                    Console.WriteLine("{0} : {1}", item.Key, item.Value);
                  }
                }
              }
            }
            break;
          case "NOK":
            Console.WriteLine("Text cannot be parsed");
            break;
          case "Exception":
            Console.WriteLine("Server returned exception: \n{0}", response.Headers["Exception"]);
            break;
          default:
            Console.WriteLine("Unsupported result code");
            break;
        }
      }

      // Keeps the console open until Enter is pressed.
      Console.ReadLine();
    }
  }
}
