using System;
using System.Diagnostics;
using System.IO;
using System.Threading;
using DeviceStandIn;
using SerialPortServiceNameSpace;
using Xunit;

// The serial timings are short; tests running beside each other on two cores could miss them.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Dalvofen.Tests
{
    /// <summary>A socat pty pair: the program's end A and the device stand-in's end B.</summary>
    public sealed class SerialPair : IDisposable
    {
        public readonly string Folder = Directory.CreateTempSubdirectory("dalvofen").FullName;
        readonly Process socat;
        public string A => Path.Combine(Folder, "A");
        public string B => Path.Combine(Folder, "B");

        public SerialPair()
        {
            socat = Process.Start(new ProcessStartInfo("socat", $"pty,raw,echo=0,link={A} pty,raw,echo=0,link={B}") { RedirectStandardError = true });
            for (int i = 0; i < 100 && !(File.Exists(A) && File.Exists(B)); i++) Thread.Sleep(50);
        }

        public void Dispose()
        {
            socat.Kill();
            socat.WaitForExit();
        }
    }

    [CollectionDefinition("serial")]
    public class SerialCollection : ICollectionFixture<SerialPair> { }

    /// <summary>The device stand-in on B and the program's SerialPortService on A.</summary>
    public sealed class Bike : IDisposable
    {
        public readonly Device Device;
        public readonly SerialPortService Service = new SerialPortService();
        public Functions Functions => Service.Functions;

        public Bike(SerialPair pair, string motor = "classic", string pbu = "MK", string boot = "2.5.0",
            string hw = "H1.0", int dropAck = 0, bool refuseAll = false)
        {
            Device = new Device(pair.B, motor, pbu, boot, hw, pair.Folder, dropAck, refuseAll);
            Service.PortName = pair.A;
            var connected = Service.Connect().Result;
            Assert.True(connected.OpenSuccess);
        }

        public void Dispose()
        {
            Service.Close();
            Device.Dispose();
        }
    }
}
