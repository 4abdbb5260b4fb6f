using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Ports;
using System.Linq;
using System.Threading.Tasks;
using Dalvofen.Core;
using Dalvofen.Core.Models;
using SerialPortNameSpace.Models;
using SerialPortServiceNameSpace.Models;
using static Dalvofen.Core.Global;

namespace SerialPortServiceNameSpace
{
    /// <summary>
    /// The serial link to the USB-CAN adapter: opens the port, sends frames and turns each reply
    /// into the fields and events of <see cref="Functions"/>.
    ///
    /// A reply has the request's layout, 0x07 id class len cmd dlen data…, from the nibble-swapped id
    /// (0x15 motor, 0x25 battery, 0x35 PBU/OBC, 0x45 HMI) and echoes the request's cmd. A frame is
    /// len + 4 bytes. Numbers are little-endian unless marked BE; texts are ASCII padded with 0xFF.
    ///
    /// | id | cmd  | reply data |
    /// |----|------|------------|
    /// | 15 | 11   | any: the adapter and motor are online |
    /// | 15 | 12   | model 16, HW 8, FW 8, customer id 8, bike id 8. Sets Global.MotorType from the model: "G04" MigicMotorG04, "MGN" MagicWithoutBattery, "MG" Dalvofen_MIGIC, "HUB" Dalvofen_HubMotor, "CAN" Can, else Dalvofen_Classic (first match in that order); IsGDboard when HW holds "GD", IsUART when HW holds "UART" |
    /// | 15 | 13 15 17 | custom strings 1 to 3, text |
    /// | 15 | 1A   | 32 user-parameter bytes (MotorUserInfo) |
    /// | 15 | 30   | 8 bytes of parameters 2 (MotorUserInfoTwo) |
    /// | 15 | 1C   | 13 motor-parameter bytes: power, speed, resistance, Lq, Ld, back EMF (2 each), voltage (1) |
    /// | 15 | 1E   | history: power-ons 2, use time 4, 13 fault counters 1 each, PCB/winding/MCU max/min temperature 1 each (signed), 8 counters 1 each |
    /// | 15 | 1F   | SN 16, maker 8, place 8, date 8 |
    /// | 15 | 20   | torque zero: history, max, min, current (2 each) |
    /// | 15 | 29   | torque calibration: start value 2, coefficient 2 |
    /// | 15 | 32   | sensor number 1, history, max, min, current (2 each) |
    /// | 15 | 33   | sensor number 1, coefficient 2 |
    /// | 15 | 35   | start value of the three sensors 2 |
    /// | 15 | 2E   | ride history 16: ODO m, ODO s, TRIP m, TRIP s (4 each) |
    /// | 15 | 3C   | asked as label: the SN label, text (printable ASCII and 0xFF only). Otherwise, or asked as MIGIC vehicle info: 28 bytes (MigicMotorInfo); a MIGIC motor answers the label query so |
    /// | 15 | 3A 3E 40 | MIGIC motor, controller, sensor parameters: raw bytes |
    /// | 15 | 43   | torque number 1, 0, cadence number 1, 0, curve points: raw bytes |
    /// | 15 | 45   | assist on (non-zero) or off 1, further debug bytes; asked as MIGIC debug parameters it is kept raw |
    /// | 15 | 52   | fault-log start 4 BE, end 4 BE |
    /// | 15 | 2D   | start 4 BE, end 4 BE, 128 bytes of 16 records of 8: number 2, ODO km 2, voltage V 1, temperature 1, fault code 2; 0xFF records are empty. Each record becomes "number,odo,voltage,temperature,code" |
    /// | 15 | 18   | running info, sent unasked in running mode 1: battery % 1, assist mode 1, light 1, speed 0.1 km/h 2, cadence 2, torque 0.1 N·m 2, voltage 0.1 V 2, current 0.1 A 2 (signed), temperature 1 (signed), motor speed 2, fault code 1 |
    /// | 25 | 33   | model 16, HW 8, FW 8 |
    /// | 25 | 45   | SN label, text |
    /// | 25 | 34   | temperature 1 (signed), full capacity mAh 2, voltage mV 2, charge % 1, mean current mA 2 (signed), remaining capacity mAh 2 |
    /// | 25 | 36   | design capacity mAh 2, design voltage V 2, cell model 16 |
    /// | 25 | 37   | SN 16, date 8 |
    /// | 25 | 38   | cycles 2, max temperature 1, min temperature 1, deep discharges 2 |
    /// | 25 | 47 43 | as motor 52 and 2D |
    /// | 35 | 54   | model 16, HW 8, FW 8 |
    /// | 35 | 67   | SN label, text |
    /// | 35 | 64   | 16 OBC default bytes (Hmi_OBC_UserInfo) |
    /// | 35 | 56   | key code 1, sent unasked in test mode |
    /// | 45 | 73   | model 16, HW 8, FW 8, SN 16 |
    /// | 45 | 75   | 16 HMI default bytes |
    /// | any | writes (class 0x16) | status 1, 0 accepted: sets AckFlag (a class 0x16 reply of at most one data byte) |
    /// | any | A0   | bootloader ready after a reset: boot version major, minor, build |
    /// | any | A1   | update announce: status 1, 0 accepted |
    /// | any | A3   | packet: status 1 (0 accepted, else refused), packet number 2 |
    /// | any | A4   | end of update: status 1 |
    /// </summary>
    public class SerialPortService
    {
        public SerialPortService()
        {
            Functions = new Functions(this);
        }

        public Functions Functions { get; }

        /// <summary>The port to use; when empty, Connect tries each port of the machine.</summary>
        public string PortName { get; set; }

        SerialPort port;
        readonly List<byte> buffer = new List<byte>();
        /// <summary>The title of the last query sent per cmd, to tell apart queries sharing a cmd.</summary>
        readonly Dictionary<byte, string> asked = new Dictionary<byte, string>();
        volatile bool onlineReply;

        public async Task<ConnectMessage> Connect()
        {
            Close();
            var present = SerialPort.GetPortNames();
            var names = string.IsNullOrEmpty(PortName) ? present : new[] { PortName };
            names = names.Where(n => present.Contains(n) || File.Exists(n)).ToArray();
            if (names.Length == 0)
                return new ConnectMessage(false, ConnectedState.COM_NOT_FOUND);
            bool opened = false;
            foreach (var name in names)
            {
                try
                {
                    port = new SerialPort(name, 115200);
                    port.DataReceived += (s, e) => Receive();
                    port.Open();
                    opened = true;
                }
                catch (Exception e)
                {
                    Log.Error($"{name} {e.Message}");
                    port = null;
                    continue;
                }
                onlineReply = false;
                for (int i = 0; i < 3 && !onlineReply; i++)
                {
                    await SendMessage(new SerialPortMessage(nameof(MessageDatas.查询CDL在线), MessageDatas.查询CDL在线));
                    await Task.Delay(300);
                }
                if (onlineReply)
                {
                    IsSerialPortLinked = true;
                    return new ConnectMessage(true, ConnectedState.SUCCESS);
                }
                Close();
            }
            return new ConnectMessage(false, opened ? ConnectedState.MOTOR_QUERY_FAILED : ConnectedState.COM_OPEN_FAILED);
        }

        public void Close()
        {
            IsSerialPortLinked = false;
            try { port?.Close(); } catch (Exception e) { Log.Error(e.Message); }
            port = null;
        }

        public Task SendMessage(SerialPortMessage message)
        {
            if (message.Content.Length > 4)
                lock (asked) asked[message.Content[4]] = message.Title;
            Log.Information($"发送 {message.Title} {message.Content.BytesToHex()}");
            SendBytes(message.Content);
            return Task.CompletedTask;
        }

        public bool SendBytes(byte[] data)
        {
            try
            {
                var p = port;
                if (p == null || !p.IsOpen) return false;
                lock (p) p.Write(data, 0, data.Length);
                return true;
            }
            catch (Exception e)
            {
                Log.Error(e.Message);
                return false;
            }
        }

        void Receive()
        {
            try
            {
                var p = port;
                if (p == null) return;
                var bytes = new byte[p.BytesToRead];
                int n = p.Read(bytes, 0, bytes.Length);
                Feed(bytes.Take(n));
            }
            catch (Exception e)
            {
                Log.Error(e.Message);
            }
        }

        /// <summary>
        /// Appends received bytes and handles every whole frame in them, skipping bytes that start
        /// no frame.
        /// </summary>
        public void Feed(IEnumerable<byte> bytes)
        {
            lock (buffer)
            {
                buffer.AddRange(bytes);
                while (buffer.Count >= 6)
                {
                    if (buffer[0] != 0x07 || !IsReplyId(buffer[1]))
                    {
                        buffer.RemoveAt(0);
                        continue;
                    }
                    int length = buffer[3] + 4;
                    if (buffer.Count < length) return;
                    var frame = buffer.Take(length).ToArray();
                    buffer.RemoveRange(0, length);
                    try
                    {
                        Handle(frame);
                    }
                    catch (Exception e)
                    {
                        Log.Error($"{frame.BytesToHex()} {e}");
                    }
                }
            }
        }

        static bool IsReplyId(byte id) => id == 0x15 || id == 0x25 || id == 0x35 || id == 0x45;

        static string Text(byte[] d, int start, int count) =>
            d.Skip(start).Take(count).ToArray().BytesToStrWithPoint();

        static int U16(byte[] d, int i) => d.Skip(i).Take(2).BytesToInt();

        static string Hex(byte[] d) => d.BytesToHex();

        /// <summary>A block kept as read, as one hex entry.</summary>
        static Dictionary<string, string> Raw(byte[] d) => new Dictionary<string, string> { ["数据"] = Hex(d) };

        void Handle(byte[] frame)
        {
            byte id = frame[1], cls = frame[2], cmd = frame[4];
            var d = frame.Skip(6).Take(frame[5]).ToArray();
            string title;
            lock (asked) asked.TryGetValue(cmd, out title);
            Log.Verbose($"接收 {frame.BytesToHex()}");
            var f = Functions;
            if (cmd >= 0xA0 && cmd <= 0xA4)
            {
                HandleUpdate(0x700 | id, cmd, d);
                return;
            }
            if (cls == 0x16 && d.Length <= 1)
            {
                f.AckFlag = d.Length == 0 || d[0] == 0;
                return;
            }
            switch (id)
            {
                case 0x15:
                    HandleMotor(cmd, d, title);
                    break;
                case 0x25:
                    HandleBattery(cmd, d);
                    break;
                case 0x35:
                    if (cmd == 0x54)
                    {
                        var info = Identity(f.PBUInfo ?? new MotorInfo(), d);
                        f.PBUInfo = info;
                        f.MeterDetailInfo["按键版本信息"] = Versions(info);
                    }
                    else if (cmd == 0x67) f.PbuTag = Text(d, 0, d.Length);
                    else if (cmd == 0x64)
                    {
                        f.Hmi_OBC_UserInfo = new Hmi_OBC_UserInfo(d.ToList());
                        f.MeterDetailInfo["OBC出厂默认配置"] = Hex(d);
                    }
                    else if (cmd == 0x56) f.KeyPress(d[0]);
                    break;
                case 0x45:
                    if (cmd == 0x73)
                    {
                        var info = Identity(f.HMIInfo ?? new MotorInfo(), d);
                        info.SN = Text(d, 32, 16);
                        f.HMIInfo = info;
                        f.MeterDetailInfo["HMI版本信息"] = Versions(info);
                    }
                    else if (cmd == 0x75)
                    {
                        f.Hmi_OBC_UserInfo = new Hmi_OBC_UserInfo(d.ToList());
                        f.MeterDetailInfo["HMI用户参数默认配置"] = Hex(d);
                    }
                    break;
            }
        }

        static MotorInfo Identity(MotorInfo info, byte[] d)
        {
            info.Model = Text(d, 0, 16);
            info.HW = Text(d, 16, 8);
            info.FW = Text(d, 24, 8);
            return info;
        }

        static Dictionary<string, string> Versions(MotorInfo info) =>
            new Dictionary<string, string> { ["型号"] = info.Model, ["硬件版本"] = info.HW, ["软件版本"] = info.FW };

        void HandleMotor(byte cmd, byte[] d, string title)
        {
            var f = Functions;
            var detail = f.MotorDetailInfo;
            var welling = f.WellingMotorDetailInfo;
            switch (cmd)
            {
                case 0x11:
                    onlineReply = true;
                    break;
                case 0x12:
                    var info = Identity(f.MotorInfo ?? new MotorInfo(), d);
                    info.CustomerID = Text(d, 32, 8);
                    info.BikeID = Text(d, 40, 8);
                    string model = (info.Model ?? "").ToUpper();
                    Global.MotorType = model.Contains("G04") ? Dalvofen.Core.MotorType.MigicMotorG04
                        : model.Contains("MGN") ? Dalvofen.Core.MotorType.MagicWithoutBattery
                        : model.Contains("MG") ? Dalvofen.Core.MotorType.Dalvofen_MIGIC
                        : model.Contains("HUB") ? Dalvofen.Core.MotorType.Dalvofen_HubMotor
                        : model.Contains("CAN") ? Dalvofen.Core.MotorType.Can
                        : Dalvofen.Core.MotorType.Dalvofen_Classic;
                    f.IsGDboard = info.HW.Contains("GD");
                    f.IsUART = info.HW.Contains("UART");
                    f.MotorInfo = info;
                    var versions = Versions(info);
                    versions["客户代码"] = info.CustomerID;
                    versions["车型代码"] = info.BikeID;
                    welling["马达信息"] = versions;
                    break;
                case 0x13:
                case 0x15:
                case 0x17:
                    string custom = Text(d, 0, d.Length);
                    if (cmd == 0x13) detail.customStrOne = custom;
                    if (cmd == 0x15) detail.customStrTwo = custom;
                    if (cmd == 0x17) detail.customStrThree = custom;
                    Part(welling, "马达信息")[$"自定义字符串{(cmd - 0x11) / 2}"] = custom;
                    break;
                case 0x1A:
                    f.MotorUserInfo = new MotorUserInfo(d.ToList());
                    var one = detail.userParamersOne;
                    one.指拨模式 = $"{d[0]}"; one.启动模式 = $"{d[1]}"; one.停机时间 = $"{U16(d, 2)}";
                    one.限速值 = $"{d[4]}"; one.下降速度 = $"{d[5]}"; one.前飞 = $"{d[6]}"; one.后飞 = $"{d[7]}";
                    one.限流 = $"{d[8]}"; one.温度预警 = $"{d[9]}"; one.温度保护 = $"{d[10]}";
                    one.无码表支持 = $"{d[11]}"; one.轮胎周长 = $"{d[12]}"; one.电机系列号 = $"{d[13]}";
                    one.eco助力比增益 = $"{d[14]}"; one.eco加速度增益 = $"{d[15]}";
                    one.norm助力比增益 = $"{d[16]}"; one.norm加速度增益 = $"{d[17]}";
                    one.sport助力比增益 = $"{d[18]}"; one.sport加速度增益 = $"{d[19]}";
                    one.turbo助力比增益 = $"{d[20]}"; one.turbo加速度增益 = $"{d[21]}";
                    one.smart助力比增益 = $"{d[22]}"; one.smart加速度增益 = $"{d[23]}";
                    one.速度检测信号个数 = $"{d[24]}"; one.踏频启动信号个数 = $"{d[25]}";
                    one.速度传感器信号来源 = $"{d[26]}"; one.轮胎周长微调 = $"{(sbyte)d[27]}";
                    one.低压保护阈值 = $"{U16(d, 28)}"; one.推行限速 = $"{d[30]}"; one.推行马达转速 = $"{d[31]}";
                    break;
                case 0x30:
                    var two = detail.userParamersTwo;
                    two.横滚角零度偏移 = $"{(short)U16(d, 0)}"; two.俯仰角零度偏移 = $"{(short)U16(d, 2)}";
                    two.支持角度传感器标志 = $"{d[4]}"; two.尾灯工作模式 = $"{d[5]}";
                    two.前灯电压 = $"{d[6]}"; two.尾灯电压 = $"{d[7]}";
                    break;
                case 0x1C:
                    var mp = detail.MotorParamers;
                    mp.额定功率 = $"{U16(d, 0)}"; mp.额定转速 = $"{U16(d, 2)}"; mp.定子电阻 = $"{U16(d, 4)}";
                    mp.定子Lq = $"{U16(d, 6)}"; mp.定子Ld = $"{U16(d, 8)}"; mp.反电动势 = $"{U16(d, 10)}";
                    mp.额定电压 = $"{d[12]}";
                    break;
                case 0x1E:
                    var h = detail.runningHistory;
                    var c = d.Skip(6).Select(b => $"{b}").ToArray();
                    var t = d.Skip(19).Select(b => $"{(sbyte)b}").ToArray();
                    h.开机次数 = $"{U16(d, 0)}"; h.使用时间 = $"{BitConverter.ToInt32(d, 2)}";
                    h.过流保护 = c[0]; h.低压保护 = c[1]; h.过压保护 = c[2]; h.堵转保护 = c[3]; h.过热保护 = c[4];
                    h.SPS故障 = c[5]; h.TQS故障 = c[6]; h.霍尔故障 = c[7]; h.马达缺相 = c[8]; h.NTC故障 = c[9];
                    h.BMS校验失败 = c[10]; h.HMI校验失败 = c[11]; h.PBU校验失败 = c[12];
                    h.PCB最高温度 = t[0]; h.PCB最低温度 = t[1]; h.绕组最高温度 = t[2]; h.绕组最低温度 = t[3];
                    h.MCU最高温度 = t[4]; h.MCU最低温度 = t[5];
                    var h2 = detail.runningHistoryTwo;
                    h2.MCU故障次数 = c[19]; h2.踏频故障次数 = c[20]; h2.指拨故障次数 = c[21]; h2.MOS短路次数 = c[22];
                    h2.电压异常次数 = c[23]; h2.电路异常次数 = c[24]; h2.TE_MCU异常次数 = c[25]; h2.TE电路异常次数 = c[26];
                    welling["历史信息"] = Raw(d);
                    break;
                case 0x1F:
                    var p = detail.productionInformation;
                    p.生产商 = Text(d, 16, 8); p.生产地 = Text(d, 24, 8); p.生产日期 = Text(d, 32, 8);
                    if (f.MotorInfo != null && string.IsNullOrEmpty(f.MotorInfo.SN)) f.MotorInfo.SN = Text(d, 0, 16);
                    welling["出厂信息"] = new Dictionary<string, string>
                    { ["SN"] = Text(d, 0, 16), ["生产商"] = p.生产商, ["生产地"] = p.生产地, ["生产日期"] = p.生产日期 };
                    break;
                case 0x20:
                    Zero(detail.单力矩传感器零点值, "0", d, 0);
                    break;
                case 0x29:
                    detail.单力矩传感器校正信息.启动值 = $"{U16(d, 0)}";
                    detail.单力矩传感器校正信息.标定系数 = $"{U16(d, 2)}";
                    break;
                case 0x32:
                    Zero(d[0] == 1 ? detail.三力矩1传感器零点值 : d[0] == 2 ? detail.三力矩2传感器零点值 : detail.三力矩3传感器零点值, $"{d[0]}", d, 1);
                    break;
                case 0x33:
                    var k = d[0] == 1 ? detail.三力矩1传感器标定系数 : d[0] == 2 ? detail.三力矩2传感器标定系数 : detail.三力矩3传感器标定系数;
                    k.传感器序号 = $"{d[0]}";
                    k.标定系数 = $"{U16(d, 1)}";
                    break;
                case 0x35:
                    detail.三力矩启动值 = $"{U16(d, 0)}";
                    break;
                case 0x2E:
                    var ride = new CyclingHistoryInfo
                    {
                        ODO里程 = BitConverter.ToInt32(d, 0),
                        ODO时间 = BitConverter.ToInt32(d, 4),
                        TRIP里程 = BitConverter.ToInt32(d, 8),
                        TRIP时间 = BitConverter.ToInt32(d, 12),
                    };
                    f.CyclingHistory = ride;
                    var ch = detail.cyclingHistory;
                    ch.ODO里程 = $"{ride.ODO里程}"; ch.ODO时间 = $"{ride.ODO时间}";
                    ch.TRIP里程 = $"{ride.TRIP里程}"; ch.TRIP时间 = $"{ride.TRIP时间}";
                    welling["骑行历史"] = new Dictionary<string, string>
                    { ["ODO里程"] = ch.ODO里程, ["ODO时间"] = ch.ODO时间, ["TRIP里程"] = ch.TRIP里程, ["TRIP时间"] = ch.TRIP时间 };
                    break;
                case 0x3C:
                    if (title == nameof(MessageDatas.查询电机标签信息) && d.All(b => b == 0xFF || b >= 0x20 && b < 0x7F))
                        f.MotorTag = Text(d, 0, d.Length);
                    else
                    {
                        f.MigicMotorInfo = new MigicMotorInfo(d.ToList());
                        welling["整车信息"] = Raw(d);
                    }
                    break;
                case 0x3A:
                    Part(welling, "马达信息")["马达参数"] = Hex(d);
                    break;
                case 0x3E:
                    welling["控制器参数"] = Raw(d);
                    break;
                case 0x40:
                    welling["传感器参数"] = Raw(d);
                    break;
                case 0x43:
                    Part(welling, "助力参数")[$"{d[0]}/{d[2]}"] = Hex(d.Skip(4).ToArray());
                    break;
                case 0x45:
                    if (title == nameof(MessageDatas.查询MIGIC调试参数))
                        welling["调试参数"] = Raw(d);
                    else
                        f.IsMomentOn = d[0] != 0;
                    break;
                case 0x52:
                    f.MotorErrorReadAddress = Address(d);
                    break;
                case 0x2D:
                    f.MotorErrorInfo = Records(d);
                    break;
                case 0x18:
                    var running = new MotorRunningInfo
                    {
                        剩余电量 = d[0],
                        档位 = d[1],
                        大灯 = d[2] != 0,
                        车速 = U16(d, 3) / 10d,
                        踏频 = U16(d, 5),
                        力矩 = U16(d, 7) / 10d,
                        电压 = U16(d, 9) / 10d,
                        电流 = (short)U16(d, 11) / 10d,
                        温度 = (sbyte)d[13],
                        电机转速 = U16(d, 14),
                        故障码 = d[16],
                    };
                    f.MotorRunningInfo = running;
                    f.MotorRunningInfoEvent?.Invoke(running);
                    if (running.故障码 != 0)
                        f.MotorErrorEvent?.Invoke(running.故障码);
                    break;
            }
        }

        void HandleBattery(byte cmd, byte[] d)
        {
            var f = Functions;
            var detail = f.BsmDetailInfo;
            switch (cmd)
            {
                case 0x33:
                    var info = Identity(f.BSMInfo ?? new MotorInfo(), d);
                    f.BSMInfo = info;
                    detail["电池版本信息"] = Versions(info);
                    break;
                case 0x45:
                    f.BmsTag = Text(d, 0, d.Length);
                    break;
                case 0x34:
                    var running = new BsmInfo
                    {
                        电芯温度 = (sbyte)d[0],
                        充满容量 = U16(d, 1),
                        电压 = U16(d, 3),
                        剩余电量 = d[5],
                        平均电流 = (short)U16(d, 6),
                        剩余容量 = U16(d, 8),
                    };
                    detail["电池运行信息"] = new Dictionary<string, string>
                    {
                        ["电芯温度"] = $"{running.电芯温度}", ["充满容量"] = $"{running.充满容量}", ["电压"] = $"{running.电压}",
                        ["剩余电量"] = $"{running.剩余电量}", ["平均电流"] = $"{running.平均电流}", ["剩余容量"] = $"{running.剩余容量}",
                    };
                    f.BsmInfoEvent?.Invoke(running);
                    break;
                case 0x36:
                    var design = new BsmDesignInfo { Design_Capcity = U16(d, 0), Design_Voltage = U16(d, 2), Cell_Model = Text(d, 4, 16) };
                    f.BsmDesignInfo = design;
                    detail["电池设计信息"] = new Dictionary<string, string>
                    { ["设计容量"] = $"{design.Design_Capcity}", ["设计电压"] = $"{design.Design_Voltage}", ["电芯型号"] = design.Cell_Model };
                    break;
                case 0x37:
                    detail["电池生产信息"] = new Dictionary<string, string> { ["SN"] = Text(d, 0, 16), ["生产日期"] = Text(d, 16, 8) };
                    break;
                case 0x38:
                    detail["电池历史信息"] = new Dictionary<string, string>
                    { ["循环次数"] = $"{U16(d, 0)}", ["最高温度"] = $"{(sbyte)d[2]}", ["最低温度"] = $"{(sbyte)d[3]}", ["过放次数"] = $"{U16(d, 4)}" };
                    break;
                case 0x47:
                    f.BatteryErrorReadAddress = Address(d);
                    break;
                case 0x43:
                    f.BmsErrorInfo = Records(d);
                    break;
            }
        }

        static Dictionary<string, string> Part(WellingMotorDetailInfo welling, string key) =>
            (Dictionary<string, string>)welling.GetOrAdd(key, _ => new Dictionary<string, string>());

        static void Zero(CommonSerivces.Model.ZeroOfTorqueSensor z, string number, byte[] d, int i)
        {
            z.传感器序号 = number;
            z.历史数值 = $"{U16(d, i)}";
            z.最大值 = $"{U16(d, i + 2)}";
            z.最小值 = $"{U16(d, i + 4)}";
            z.当前值 = $"{U16(d, i + 6)}";
        }

        static ErrorReadAddress Address(byte[] d) => new ErrorReadAddress
        {
            StartAddress = d.Take(4).ToArray().BytesToHex().Replace(" ", ""),
            EndAddress = d.Skip(4).Take(4).ToArray().BytesToHex().Replace(" ", ""),
        };

        static List<string> Records(byte[] d)
        {
            var list = new List<string>();
            for (int i = 8; i + 8 <= d.Length; i += 8)
            {
                var r = d.Skip(i).Take(8).ToArray();
                if (r.All(b => b == 0xFF)) continue;
                list.Add($"{U16(r, 0)},{U16(r, 2)},{r[4]},{(sbyte)r[5]},{U16(r, 6):X4}");
            }
            return list;
        }

        /// <summary>
        /// Drives the update that is flagged for the unit that answers: the bootloader's ready frame
        /// announces the file, each acknowledgement sends the next packet, a refusal resends through
        /// UpdateFailed, and the motor's end acknowledgement completes its update.
        /// </summary>
        void HandleUpdate(int canId, byte cmd, byte[] d)
        {
            var f = Functions;
            bool flagged = canId == 0x715 ? f.UpdateMCFlag
                : canId == 0x725 ? f.UpdateBMSFlag
                : canId == 0x735 ? f.UpdatePBUFlag
                : f.UpdateHMIFlag;
            if (!flagged) return;
            bool accepted = d.Length == 0 || d[0] == 0;
            switch (cmd)
            {
                case 0xA0:
                    if (d.Length >= 3) f.BootVersion = new Version(d[0], d[1], d[2]);
                    if (canId == 0x715) f.SendMCReadyUpdate();
                    else if (canId == 0x725) f.SendBMSReadyUpdate();
                    else if (canId == 0x735) f.SendPBUReadyUpdate(PbuUpdateType());
                    else f.SendHMIReadyUpdate();
                    break;
                case 0xA1:
                case 0xA3:
                    if (!accepted)
                    {
                        f.UpdateFailed(canId);
                        break;
                    }
                    if (cmd == 0xA3)
                    {
                        // An acknowledgement of a packet that was resent after it had passed.
                        if (d.Length >= 3 && U16(d, 1) != f.BagNum) break;
                        f.BagNum++;
                    }
                    f.BagReceiveTime = DateTime.Now;
                    if (canId == 0x715) f.SendMCUpdateBag();
                    else if (canId == 0x725) f.SendBMSUpdateBag();
                    else if (canId == 0x735) f.SendPBUUpdateBag();
                    else f.SendHMIUpdateBag();
                    break;
                case 0xA4:
                    if (canId == 0x715) f.CompleteUpdateMC();
                    break;
            }
        }

        /// <summary>
        /// The type the button unit's announce names: "PBU" for the button units that
        /// MeterConfiguration tells by "CN" or "MK" in the model, "OBC" for the one-piece meter.
        /// </summary>
        string PbuUpdateType()
        {
            string model = (Functions.PBUInfo?.Model ?? "").ToUpper();
            return model.Contains("CN") || model.Contains("MK") ? "PBU" : "OBC";
        }
    }
}
