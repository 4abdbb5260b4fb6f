// STAND-IN, not the real device: a small simulated e-bike (motor, battery, PBU/OBC, HMI behind
// the USB-CAN adapter) that answers the service tool's frames over one end of a serial pair, in
// the layouts of the table at the top of SerialPortService. Settings written are stored and read
// back; firmware updates are played by a simple bootloader that keeps the image it received.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Ports;
using System.Linq;
using System.Text;
using System.Threading;

namespace DeviceStandIn
{
    public class Device : IDisposable
    {
        /// <summary>Motor kinds and the model each reports.</summary>
        static readonly Dictionary<string, string> MotorModels = new()
        {
            ["classic"] = "DV-C100", ["migic"] = "DV-MG200", ["migic-nobat"] = "DV-MGN200",
            ["g04"] = "DV-MG04", ["hub"] = "DV-HUB300", ["can"] = "DV-CAN400",
        };
        static readonly Dictionary<string, string> PbuModels = new()
        {
            ["CN"] = "DV-CN10", ["MK"] = "DV-MK20", ["OBC"] = "DV-OB30",
        };

        readonly SerialPort port;
        readonly List<byte> buffer = new();
        readonly Timer streamTimer;
        readonly string outDir;
        readonly Version bootVersion;
        readonly int dropAck;
        readonly bool refuseAll;
        readonly int hmiSimulationAddress = 0x31;

        public string MotorModel, MotorHW = "H1.0", PbuModel, MotorSN = "MSN20240001";
        public readonly Dictionary<byte, string> Firmware = new() { [0x51] = "V1.2.3", [0x52] = "V2.0.1", [0x53] = "V3.1.0", [0x54] = "V4.0.2" };
        public byte[] UserParams = Enumerable.Range(0, 32).Select(i => (byte)(i + 10)).ToArray();
        public byte[] UserParams2 = { 0x05, 0x00, 0xFB, 0xFF, 1, 2, 6, 12 };
        public byte[] MotorParams = { 0xFA, 0, 0x50, 0, 0x0C, 0, 0x20, 0, 0x1E, 0, 0x30, 0, 36, 0, 0, 0 };
        public byte[] RideHistory = Bytes(123456, 7200, 2345, 600);
        public byte[] MigicInfo = new byte[] { 25, 2, 220, 0xFE }.Concat(Enumerable.Repeat((byte)0xFF, 24)).ToArray();
        public byte[] HmiDefaults = { 1, 0, 2, 1, 3, 1, 0, 0, 0, 0, 0, 0, 0, 0, 0, 0 };
        public byte[] ObcDefaults = { 0, 1, 1, 0, 2, 0, 0, 0, 0, 0, 0, 0, 0, 0, 0, 0 };
        public bool AssistOn = true;
        public int Mode, Light, SpeedPercent, FaultCode;
        volatile bool running, keyTest;
        int keyCode;

        // Bootloader state per unit id (0x51 … 0x54).
        readonly Dictionary<byte, List<byte>> images = new();
        readonly Dictionary<byte, int> announced = new();
        readonly HashSet<byte> dropped = new();

        public Device(string portName, string motor = "classic", string pbu = "MK", string boot = "2.5.0",
            string hw = "H1.0", string outDirectory = ".", int dropAckOf = 0, bool refuseAllPackets = false)
        {
            MotorModel = MotorModels[motor];
            PbuModel = PbuModels[pbu];
            MotorHW = hw;
            bootVersion = new Version(boot);
            outDir = outDirectory;
            dropAck = dropAckOf;
            refuseAll = refuseAllPackets;
            port = new SerialPort(portName, 115200);
            port.DataReceived += (s, e) => Receive();
            port.Open();
            // Bytes a former user of this end left unread are not frames for this bike.
            port.DiscardInBuffer();
            streamTimer = new Timer(_ => Stream(), null, 100, 100);
        }

        public void Dispose()
        {
            streamTimer.Dispose();
            port.Close();
        }

        static byte[] Bytes(params int[] values) => values.SelectMany(BitConverter.GetBytes).ToArray();

        static byte[] Ascii(string text, int length) =>
            Encoding.ASCII.GetBytes(text ?? "").Concat(Enumerable.Repeat((byte)0xFF, length)).Take(length).ToArray();

        static byte[] U16(int value) => new[] { (byte)value, (byte)(value >> 8) };

        void Reply(byte unit, byte cls, byte cmd, byte[] data)
        {
            byte id = (byte)(((unit & 0x0F) << 4) | (unit >> 4));
            var frame = new byte[] { 0x07, id, cls, (byte)(data.Length + 2), cmd, (byte)data.Length }.Concat(data).ToArray();
            lock (port) port.Write(frame, 0, frame.Length);
        }

        void Receive()
        {
            try
            {
                var bytes = new byte[port.BytesToRead];
                int n = port.Read(bytes, 0, bytes.Length);
                lock (buffer)
                {
                    buffer.AddRange(bytes.Take(n));
                    while (buffer.Count >= 6)
                    {
                        if (buffer[0] != 0x07 || !new byte[] { 0x51, 0x52, 0x53, 0x54, 0xFF, 0x31 }.Contains(buffer[1]))
                        {
                            buffer.RemoveAt(0);
                            continue;
                        }
                        int length = buffer[3] + 4;
                        if (buffer.Count < length) return;
                        var frame = buffer.Take(length).ToArray();
                        buffer.RemoveRange(0, length);
                        Handle(frame[1], frame[2], frame[4], frame.Skip(6).Take(frame[5]).ToArray());
                    }
                }
            }
            catch (Exception e)
            {
                Console.Error.WriteLine(e);
            }
        }

        void Handle(byte unit, byte cls, byte cmd, byte[] d)
        {
            Console.WriteLine($"{unit:X2} {cls:X2} {cmd:X2} [{d.Length}]");
            if (unit == 0xFF)
            {
                Reply(0x51, cls, cmd, cls == 0x11 ? Ascii(MotorModel, 16) : new byte[] { 0 });
                return;
            }
            if (unit == hmiSimulationAddress)
            {
                Mode = d[0];
                Light = d[1];
                return;
            }
            if (cmd >= 0xA1 && cmd <= 0xA4 || IsReset(unit, cmd))
            {
                Update(unit, cmd, d);
                return;
            }
            var data = unit switch
            {
                0x51 => Motor(cmd, d),
                0x52 => Battery(cmd, d),
                0x53 => Pbu(cmd, d),
                _ => Hmi(cmd, d),
            };
            // A write or command (class 0x16) or anything unknown is acknowledged with status 0.
            Reply(unit, cls, cmd, cls == 0x16 ? new byte[] { 0 } : data ?? new byte[] { 0 });
        }

        byte[] Identity(string model, string hw, byte unit) =>
            Ascii(model, 16).Concat(Ascii(hw, 8)).Concat(Ascii(Firmware[unit], 8)).ToArray();

        static byte[] FaultBlock(byte[] request, int seed)
        {
            // Records stand in the first block of each range only; the rest is erased flash.
            uint start = (uint)(request[0] << 24 | request[1] << 16 | request[2] << 8 | request[3]);
            var block = Enumerable.Repeat((byte)0xFF, 128).ToArray();
            if ((start & 0x1FF) == 0)
                for (int i = 0; i < 3; i++)
                {
                    var r = U16(i + 1).Concat(U16(100 * (i + 1))).Concat(new byte[] { 36, 25 }).Concat(U16(seed + (int)(start >> 8 & 0xFF) + i)).ToArray();
                    Array.Copy(r, 0, block, i * 8, 8);
                }
            return request.Take(8).Concat(block).ToArray();
        }

        byte[] Motor(byte cmd, byte[] d)
        {
            switch (cmd)
            {
                case 0x12: return Identity(MotorModel, MotorHW, 0x51).Concat(Ascii("TC011000", 8)).Concat(Ascii("ms0000", 8)).ToArray();
                case 0x13: case 0x15: case 0x17: return Ascii($"CUSTOM{(cmd - 0x11) / 2}", 16);
                case 0x1A: return UserParams;
                case 0x1B: UserParams = d.ToArray(); return null;
                case 0x30: return UserParams2;
                case 0x31: UserParams2 = d.Take(8).ToArray(); return null;
                case 0x1C: return MotorParams.Take(13).ToArray();
                case 0x1D: MotorParams = d.ToArray(); return null;
                case 0x1E: return U16(42).Concat(BitConverter.GetBytes(3600)).Concat(Enumerable.Range(1, 13).Select(i => (byte)i))
                        .Concat(new byte[] { 60, 0xFB, 70, 0xF6, 55, 0xFF }).Concat(Enumerable.Range(20, 8).Select(i => (byte)i)).ToArray();
                case 0x1F: return Ascii(MotorSN, 16).Concat(Ascii("DALVOFEN", 8)).Concat(Ascii("SUZHOU", 8)).Concat(Ascii("20240315", 8)).ToArray();
                case 0x20: return U16(2000).Concat(U16(2100)).Concat(U16(1900)).Concat(U16(2010)).ToArray();
                case 0x29: return U16(150).Concat(U16(1024)).ToArray();
                case 0x32: return new[] { d[0] }.Concat(U16(2000 + d[0])).Concat(U16(2100 + d[0])).Concat(U16(1900 + d[0])).Concat(U16(2010 + d[0])).ToArray();
                case 0x33: return new[] { d[0] }.Concat(U16(1000 + d[0])).ToArray();
                case 0x35: return U16(160);
                case 0x2E: return RideHistory;
                case 0x3B: RideHistory = d.ToArray(); return null;
                // The label query and the MIGIC vehicle info query are the same frame: a MIGIC
                // motor answers with its vehicle info, the others with their label.
                case 0x3C: return MotorModel.Contains("MG") ? MigicInfo : Ascii(MotorSN, 16);
                case 0x3D: MigicInfo = d.ToArray(); return null;
                case 0x3A: case 0x3E: case 0x40: return Enumerable.Range(cmd, 8).Select(i => (byte)i).ToArray();
                case 0x43: return d.Concat(Enumerable.Range(0, 8).Select(i => (byte)(d[0] * 10 + i))).ToArray();
                case 0x45: return new byte[] { (byte)(AssistOn ? 1 : 0), 0x11, 0x22 };
                case 0x52: return new byte[] { 0x08, 0x01, 0xF0, 0x00, 0x08, 0x01, 0xF1, 0x7F };
                case 0x2D: return FaultBlock(d, 0x1000);
                case 0x19: running = d[0] == 1; return null;
                case 0x28: Mode = d[0]; Light = d[1]; return null;
                case 0x2C: SpeedPercent = d[0]; return null;
                default: return null;
            }
        }

        byte[] Battery(byte cmd, byte[] d)
        {
            switch (cmd)
            {
                case 0x33: return Identity("DV-B500", "B1.0", 0x52);
                case 0x45: return Ascii("BSN20240002", 16);
                case 0x34: return new byte[] { 27 }.Concat(U16(13800)).Concat(U16(39500)).Concat(new byte[] { 76 }).Concat(U16(unchecked((ushort)-1200))).Concat(U16(10500)).ToArray();
                case 0x36: return U16(14000).Concat(U16(36)).Concat(Ascii("INR21700-50E", 16)).ToArray();
                case 0x37: return Ascii("BSN20240002", 16).Concat(Ascii("20240110", 8)).ToArray();
                case 0x38: return U16(88).Concat(new byte[] { 45, 0xFB }).Concat(U16(2)).ToArray();
                case 0x47: return new byte[] { 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0xFF };
                case 0x43: return FaultBlock(d, 0x2000);
                default: return null;
            }
        }

        byte[] Pbu(byte cmd, byte[] d)
        {
            switch (cmd)
            {
                case 0x54: return Identity(PbuModel, "P1.0", 0x53);
                case 0x67: return Ascii("PSN20240003", 16);
                case 0x64: return ObcDefaults;
                case 0x65: ObcDefaults = d.ToArray(); return null;
                case 0x55: keyTest = Encoding.ASCII.GetString(d) == "STAR"; return null;
                default: return null;
            }
        }

        byte[] Hmi(byte cmd, byte[] d)
        {
            switch (cmd)
            {
                case 0x73: return Identity("DV-HMI1", "D1.0", 0x54).Concat(Ascii("HSN20240004", 16)).ToArray();
                case 0x75: return HmiDefaults;
                case 0x76: HmiDefaults = d.ToArray(); return null;
                default: return null;
            }
        }

        /// <summary>Streams running info while the motor is in mode 1, and key presses in test mode.</summary>
        void Stream()
        {
            try
            {
                if (running)
                {
                    int speed = SpeedPercent * 3;
                    var data = new byte[] { 76, (byte)Mode, (byte)Light }.Concat(U16(speed)).Concat(U16(SpeedPercent))
                        .Concat(U16(AssistOn ? 155 : 0)).Concat(U16(365)).Concat(U16(unchecked((ushort)(SpeedPercent > 0 ? 42 : 0))))
                        .Concat(new byte[] { 31 }).Concat(U16(SpeedPercent * 40)).Concat(new[] { (byte)FaultCode }).ToArray();
                    Reply(0x51, 0x11, 0x18, data);
                }
                if (keyTest)
                    Reply(0x53, 0x11, 0x56, new[] { (byte)(keyCode++ % 4 + 1) });
            }
            catch (Exception e)
            {
                Console.Error.WriteLine(e.Message);
            }
        }

        static bool IsReset(byte unit, byte cmd) =>
            (unit, cmd) is (0x51, 0x25) or (0x52, 0x42) or (0x53, 0x62) or (0x54, 0x81);

        static readonly Dictionary<byte, string> UnitNames = new() { [0x51] = "motor", [0x52] = "battery", [0x53] = "pbu", [0x54] = "hmi" };

        /// <summary>The bootloader: ready after a reset, then announce, packets in order and end.</summary>
        void Update(byte unit, byte cmd, byte[] d)
        {
            switch (cmd)
            {
                case 0x25: case 0x42: case 0x62: case 0x81:
                    Thread.Sleep(200);
                    Reply(unit, 0x16, 0xA0, new[] { (byte)bootVersion.Major, (byte)bootVersion.Minor, (byte)Math.Max(0, bootVersion.Build) });
                    break;
                case 0xA1:
                    announced[unit] = BitConverter.ToInt32(d, 7);
                    images[unit] = new List<byte>();
                    dropped.Clear();
                    Reply(unit, 0x16, 0xA1, new byte[] { 0 });
                    break;
                case 0xA3:
                    int number = d[1] | d[2] << 8;
                    var image = images.GetValueOrDefault(unit);
                    int received = image == null ? -1 : image.Count / 128;
                    byte status;
                    if (image == null || refuseAll || number > received + 1 || number < received)
                        status = 1;
                    else
                    {
                        if (number == received + 1) image.AddRange(d.Skip(5).Take(128));
                        status = 0;
                    }
                    if (status == 0 && number == dropAck && dropped.Add(unit))
                        break;
                    Reply(unit, 0x16, 0xA3, new[] { status }.Concat(U16(number)).ToArray());
                    break;
                case 0xA4:
                    if (images.TryGetValue(unit, out var done))
                    {
                        int length = announced[unit];
                        File.WriteAllBytes(Path.Combine(outDir, UnitNames[unit] + ".bin"), done.Take(length).ToArray());
                        var v = Version.Parse(Firmware[unit].TrimStart('V'));
                        Firmware[unit] = $"V{v.Major}.{v.Minor}.{v.Build + 1}";
                        images.Remove(unit);
                    }
                    Reply(unit, 0x16, 0xA4, new byte[] { 0 });
                    break;
            }
        }
    }
}
