// STAND-IN, not the real device: starts the simulated bike of Device.cs on one end of a serial
// pair. Usage: dotnet run --project stubs/DeviceStandIn -- <port> [--motor classic|migic|migic-nobat|g04|hub|can]
// [--pbu CN|MK|OBC] [--boot 2.5.0] [--hw H1.0] [--out <folder for received images>]
// [--drop-ack <packet>] [--refuse-all]
using System;
using System.Threading;

namespace DeviceStandIn
{
    public static class Program
    {
        public static void Main(string[] args)
        {
            string Option(string name, string fallback)
            {
                int i = Array.IndexOf(args, name);
                return i >= 0 && i + 1 < args.Length ? args[i + 1] : fallback;
            }
            using var device = new Device(args[0], Option("--motor", "classic"), Option("--pbu", "MK"),
                Option("--boot", "2.5.0"), Option("--hw", "H1.0"), Option("--out", "."),
                int.Parse(Option("--drop-ack", "0")), Array.IndexOf(args, "--refuse-all") >= 0);
            Console.WriteLine($"Device stand-in on {args[0]}: motor {device.MotorModel}, PBU {device.PbuModel}");
            Thread.Sleep(Timeout.Infinite);
        }
    }
}
