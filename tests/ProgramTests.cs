/*
 * Runs the built programs inside this test process and checks what they print or answer. The
 * static constructor starts the server program once on a background thread and waits for its port.
 * Each client or demo run writes testdl.txt, swaps Console.In and Console.Out, invokes the
 * program's entry point and returns what it printed. These shared globals and the fixed port are
 * why the assembly turns off parallel test runs.
 */
using System;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Net.Sockets;
using System.Reflection;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Xunit;

// The programs share the process's console and working directory.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Nautilus.Tests
{
    public class ProgramTests
    {
        private static readonly string Sample = File.ReadAllText("sample.txt");

        static ProgramTests()
        {
            // The server's Main never returns: it runs on a background thread until the test host ends.
            var server = Assembly.Load("003_Nautilus").EntryPoint;
            new Thread(() => server.Invoke(null, null)) { IsBackground = true }.Start();
            // Polls port 9999 up to 100 times, 100 ms apart, which is about ten seconds. If no
            // connection succeeds, the constructor ends without error.
            for (var i = 0; i < 100; i++)
            {
                try
                {
                    using (new TcpClient("localhost", 9999))
                    {
                        return;
                    }
                }
                catch (SocketException)
                {
                    Thread.Sleep(100);
                }
            }
        }

        [Fact]
        public void DemoPrintsTheSampleThreeWays()
        {
            var output = Run("002_cs", Sample);

            Assert.Contains("JANE\nSAMPLE\n", output);
            Assert.Matches(@"BirthDate +07/04/1990\n", output);
            Assert.Matches(@"Street2 +N/A\n", output);
        }

        [Fact]
        public async Task ServerAnswersOkNokAndException()
        {
            using (var client = new HttpClient())
            {
                var ok = await Post(client, Convert.ToBase64String(Encoding.UTF8.GetBytes(Sample)));
                Assert.Equal("OK", ok.Headers.GetValues("Result").Single());
                Assert.Contains("\n  \"FirstName\": \"JANE\"", await ok.Content.ReadAsStringAsync());

                var nok = await Post(client, Convert.ToBase64String(Encoding.UTF8.GetBytes("plain text")));
                Assert.Equal("NOK", nok.Headers.GetValues("Result").Single());
                Assert.Equal("", await nok.Content.ReadAsStringAsync());

                var exception = await Post(client, "not base64!");
                Assert.Equal("Exception", exception.Headers.GetValues("Result").Single());
                // A body that is not Base-64 still gets a response, with the exception's message
                // in an Exception header. The check expects that message to mention Base-64.
                Assert.Contains("Base-64", exception.Headers.GetValues("Exception").Single());
            }
        }

        [Theory]
        [InlineData("001_Nautilus")]
        [InlineData("004_Nautilus")]
        public void ClientPrintsEachDriverLicenseFieldOfTheSample(string client)
        {
            var lines = Run(client, Sample).Split('\n', StringSplitOptions.RemoveEmptyEntries);

            // Expects one output line for each public DriverLicense property once empty lines are
            // dropped, so adding a property to DriverLicense changes the expected count.
            Assert.Equal(typeof(DriverLicense).GetProperties().Length, lines.Length);
            Assert.Contains("FirstName : JANE", lines);
        }

        [Theory]
        [InlineData("001_Nautilus")]
        [InlineData("004_Nautilus")]
        public void ClientShowsTheServersExceptionMessage(string client)
        {
            const string cut = "@\n\u001e\rANSI 6360";
            // The expected message comes from parsing the same cut text locally, so this holds
            // only while the server's exception matches the local one.
            var message = Assert.ThrowsAny<Exception>(() => DriverLicense.ParseText(cut)).Message;

            Assert.Contains("Server returned exception: \n" + message + "\n", Run(client, cut));
        }

        private static Task<HttpResponseMessage> Post(HttpClient client, string body)
        {
            return client.PostAsync("http://localhost:9999/", new StringContent(body));
        }

        private static string Run(string program, string testdl)
        {
            File.WriteAllText("testdl.txt", testdl);
            var console = Console.Out;
            var output = new StringWriter();
            // An empty StringReader makes any console read return at once instead of waiting.
            // Console.Out is put back in finally even when the program throws.
            Console.SetIn(new StringReader(""));
            Console.SetOut(output);
            try
            {
                Start(program);
            }
            finally
            {
                Console.SetOut(console);
            }

            return output.ToString();
        }

        private static void Start(string program)
        {
            var entryPoint = Assembly.Load(program).EntryPoint;
            // Main gets no arguments when it declares no parameters, and an empty args array
            // otherwise. Its exceptions arrive wrapped in TargetInvocationException.
            entryPoint.Invoke(null, entryPoint.GetParameters().Length == 0 ? null : new object[] { new string[0] });
        }
    }
}
