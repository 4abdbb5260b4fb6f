using System;
using System.Diagnostics;
using System.IO;
using System.Net.Http;
using System.Threading;
using Xunit;

namespace Dalvofen.Tests
{
    /// <summary>
    /// Starts the web service stand-in on 127.0.0.1:5080 and points this process's HTTP clients at
    /// it through http_proxy, as the README tells for the program.
    /// </summary>
    public sealed class WebStandIn : IDisposable
    {
        public const string Proxy = "http://127.0.0.1:5080";
        readonly Process process;

        public WebStandIn()
        {
            Environment.SetEnvironmentVariable("http_proxy", Proxy);
            var dir = AppContext.BaseDirectory;
            while (!File.Exists(Path.Combine(dir, "Dalvofen.sln"))) dir = Path.GetDirectoryName(dir);
            var config = new DirectoryInfo(AppContext.BaseDirectory).Parent.Name;
            var dll = Path.Combine(dir, "stubs", "WebApiStandIn", "bin", config, "net10.0", "WebApiStandIn.dll");
            process = Process.Start(new ProcessStartInfo("dotnet", $"\"{dll}\" --urls {Proxy}") { RedirectStandardOutput = true, UseShellExecute = false });
            process.OutputDataReceived += (s, e) => { };
            process.BeginOutputReadLine();
            using var probe = new HttpClient();
            for (int i = 0; i < 100; i++)
            {
                try { probe.GetAsync(Proxy + "/outbox/none").Wait(); return; }
                catch (AggregateException) { Thread.Sleep(100); }
            }
        }

        /// <summary>The code the stand-in would have mailed.</summary>
        public string Outbox(string email) => new HttpClient().GetStringAsync($"{Proxy}/outbox/{email}").Result;

        public void Dispose()
        {
            process.Kill();
            process.WaitForExit();
        }
    }

    [CollectionDefinition("web")]
    public class WebCollection : ICollectionFixture<WebStandIn> { }
}
