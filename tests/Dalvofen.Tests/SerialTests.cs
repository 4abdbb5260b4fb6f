using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Dalvofen.Core;
using Dalvofen.Core.Models;
using SerialPortServiceNameSpace;
using SerialPortServiceNameSpace.Models;
using Xunit;

namespace Dalvofen.Tests
{
    [Collection("serial")]
    public class SerialTests
    {
        readonly SerialPair pair;
        public SerialTests(SerialPair pair) => this.pair = pair;

        [Fact]
        public async Task Connect_SucceedsOnTheBike_AndReportsMissingPortAndSilentPort()
        {
            using (var bike = new Bike(pair))
                Assert.True(Global.IsSerialPortLinked);
            Assert.False(Global.IsSerialPortLinked);

            var service = new SerialPortService { PortName = pair.Folder + "/missing" };
            Assert.Equal(ConnectedState.COM_NOT_FOUND, (await service.Connect()).ConnectedFailedState);
            // A pair of its own, with nothing on its other end.
            using var lonely = new SerialPair();
            service.PortName = lonely.A;
            var silent = await service.Connect();
            Assert.False(silent.OpenSuccess);
            Assert.Equal(ConnectedState.MOTOR_QUERY_FAILED, silent.ConnectedFailedState);
        }

        [Fact]
        public async Task Identity_OfMotorPbuHmiAndBattery()
        {
            using var bike = new Bike(pair);
            var motor = await bike.Functions.GetMotorInfo();
            Assert.Equal(("DV-C100", "MSN20240001", "H1.0", "V1.2.3", "TC011000", "ms0000"), (motor.Model, motor.SN, motor.HW, motor.FW, motor.CustomerID, motor.BikeID));
            Assert.Equal(MotorType.Dalvofen_Classic, Global.MotorType);
            var pbu = await bike.Functions.GetPBUInfo();
            Assert.Equal(("DV-MK20", "PSN20240003", "V3.1.0"), (pbu.Model, pbu.SN, pbu.FW));
            var hmi = await bike.Functions.GetHMIInfo();
            Assert.Equal(("DV-HMI1", "HSN20240004", "V4.0.2"), (hmi.Model, hmi.SN, hmi.FW));
            var battery = await bike.Functions.GetBSMInfo();
            Assert.Equal(("DV-B500", "BSN20240002", "V2.0.1"), (battery.Model, battery.SN, battery.FW));
            // A MIGIC motor answers the label query with its vehicle info: the SN stays the 0x1F one.
            bike.Dispose();
            using var migic = new Bike(pair, "migic");
            Assert.Equal("MSN20240001", (await migic.Functions.GetMotorInfo()).SN);
        }

        [Theory]
        [InlineData("migic", "H1.0", MotorType.Dalvofen_MIGIC, false, false)]
        [InlineData("migic-nobat", "H1.0", MotorType.MagicWithoutBattery, false, false)]
        [InlineData("g04", "H1.0", MotorType.MigicMotorG04, false, false)]
        [InlineData("hub", "UART1.0", MotorType.Dalvofen_HubMotor, false, true)]
        [InlineData("can", "GD1.0", MotorType.Can, true, false)]
        public async Task MotorType_FollowsTheModelRule(string kind, string hw, MotorType type, bool gd, bool uart)
        {
            using var bike = new Bike(pair, kind, hw: hw);
            await bike.Functions.GetMotorInfo();
            Assert.Equal((type, gd, uart), (Global.MotorType, bike.Functions.IsGDboard, bike.Functions.IsUART));
        }

        [Fact]
        public async Task RunningInfo_IsStreamedInModeOne_WithFaultEvent()
        {
            using var bike = new Bike(pair);
            bike.Device.Mode = 3;
            bike.Device.FaultCode = 21;
            var events = new List<MotorRunningInfo>();
            var faults = new List<int>();
            bike.Functions.MotorRunningInfoEvent = events.Add;
            bike.Functions.MotorErrorEvent = faults.Add;
            var info = await bike.Functions.GetMotorRunningInfo(false);
            Assert.Equal((76, 3, 36.5, 21), (info.剩余电量, info.档位, info.电压, info.故障码));
            Assert.NotEmpty(events);
            Assert.Contains(21, faults);
            await Task.Delay(300);
            int count = events.Count;
            await Task.Delay(400);
            Assert.Equal(count, events.Count);
        }

        [Fact]
        public async Task RideHistory_ReadsAndSetODOWritesBack()
        {
            using var bike = new Bike(pair);
            var ride = await bike.Functions.GetMotorCyclingHistory();
            Assert.Equal((123456, 7200, 2345, 600), (ride.ODO里程, ride.ODO时间, ride.TRIP里程, ride.TRIP时间));
            ride.ODO里程 = 5000;
            Assert.True(await bike.Functions.SetODO(ride));
            Assert.Equal(5000, (await bike.Functions.GetMotorCyclingHistory()).ODO里程);
        }

        [Fact]
        public async Task ClassicSettings_ReadChangeWriteRead()
        {
            using var bike = new Bike(pair);
            bike.Device.UserParams[4] = 0x80 | 25;
            var info = await bike.Functions.GetMCUserConfig();
            Assert.Equal((25, 11, 22, 24, 37), (info.speedlimit & 0x7F, info.启动模式, info.轮胎周长, info.ECO助力比增益, info.周长微调值));
            info.SetValue(32, 2, 200, -3, Enumerable.Range(50, 10).ToList());
            Assert.True(await bike.Functions.SetMCUserConfig(info));
            var again = await bike.Functions.GetMCUserConfig();
            Assert.Equal((0x80 | 32, 2, 200, -3, 50, 59), (again.speedlimit, again.启动模式, again.轮胎周长, (int)(sbyte)again.周长微调值, again.ECO助力比增益, again.SMART加速度增益));
            Assert.Equal(bike.Device.UserParams.Skip(28), again.GetBytes().Skip(28));

            var two = new MotorUserInfoTwo(new List<byte> { 1, 0, 2, 0, 1, 3, 6, 12 });
            Assert.True(await bike.Functions.SetMCUserConfig2(two));
            Assert.Equal(two.GetBytes(), bike.Device.UserParams2);
        }

        [Fact]
        public async Task MigicSettings_ReadChangeWriteRead()
        {
            using var bike = new Bike(pair, "migic");
            var info = await bike.Functions.GetMigicMCUserConfig();
            Assert.Equal((25, 2, 220, -2), (info.助力最大限速, info.启动模式, info.轮胎周长, (int)(sbyte)info.周长微调值));
            info.SetValue(30, 3, 210, 4);
            Assert.True(await bike.Functions.SetMigicMCUserConfig(info));
            var again = await bike.Functions.GetMigicMCUserConfig();
            Assert.Equal((30, 3, 210, 4), (again.助力最大限速, again.启动模式, again.轮胎周长, again.周长微调值));
        }

        [Fact]
        public async Task HmiAndObcDefaults_ReadChangeWriteRead()
        {
            using var bike = new Bike(pair);
            var hmi = await bike.Functions.GetHMIUserConfig();
            Assert.Equal((1, 0, 2, 1, 3, 1), (hmi.显示续航, hmi.显示单位, hmi.启动模式设置, hmi.显示大灯图标, hmi.亮度等级, hmi.显示电量百分比));
            hmi.SetValue(0, 1, 1, 0, 5, 0);
            Assert.True(await bike.Functions.SetHMIUserConfig(hmi));
            Assert.Equal(5, (await bike.Functions.GetHMIUserConfig()).亮度等级);

            var obc = await bike.Functions.GetOBCUserInfo();
            Assert.Equal((0, 1, 2), (obc.显示续航, obc.显示单位, obc.亮度等级));
            obc.SetValue(1, 1, 1, 1, 4, 1);
            Assert.True(await bike.Functions.SetOBCUserConfig(obc));
            Assert.Equal(obc.GetBytes(), (await bike.Functions.GetOBCUserInfo()).GetBytes());
        }

        [Fact]
        public async Task Battery_DesignDetailAndRunningEvent()
        {
            using var bike = new Bike(pair);
            var design = await bike.Functions.GetBSMDesignInfo();
            Assert.Equal((14000, 36, "INR21700-50E"), (design.Design_Capcity, design.Design_Voltage, design.Cell_Model));
            BsmInfo running = null;
            bike.Functions.BsmInfoEvent = info => running = info;
            var detail = await bike.Functions.GetBsmDetailInfo();
            await Task.Delay(200);
            Assert.Equal("88", detail["电池历史信息"]["循环次数"]);
            Assert.Equal("BSN20240002", detail["电池生产信息"]["SN"]);
            Assert.Equal((27, 39500, 76, -1200), (running.电芯温度, running.电压, running.剩余电量, running.平均电流));
        }

        [Fact]
        public async Task FaultLog_ByAddressForMotorAndBattery()
        {
            using var bike = new Bike(pair);
            var address = await bike.Functions.GetMotorErrorAddress();
            Assert.Equal(("0801F000", "0801F17F"), (address.StartAddress, address.EndAddress));
            var log = await bike.Functions.GetErrorLog(address);
            Assert.Equal(new[] { "1,100,36,25,10F0", "2,200,36,25,10F1", "3,300,36,25,10F2" }, log);

            var battery = await bike.Functions.GetBmsErrorLog(await bike.Functions.GetBatteryErrorAddress());
            Assert.Equal(new[] { "2000", "2001" }, battery.Select(r => r.Split(',')[4]).Take(2));
        }

        [Fact]
        public async Task FaultLog_FallsBackToTheFixedRangeOfTheMotorKind()
        {
            using var bike = new Bike(pair, "hub", hw: "UART1.0");
            await bike.Functions.GetMotorInfo();
            var log = await bike.Functions.GetErrorLogOLDFunction();
            Assert.Equal(new[] { "10FE", "10FF", "1100" }, log.Select(r => r.Split(',')[4]));
        }

        [Fact]
        public async Task DetailInfo_OfClassicMotor()
        {
            using var bike = new Bike(pair);
            await bike.Functions.GetMotorInfo();
            var detail = (MotorDetailInfo)await bike.Functions.GetMotorDetailInfo();
            Assert.Equal("CUSTOM2", detail.customStrTwo);
            Assert.Equal("14", detail.userParamersOne.限速值);
            Assert.Equal("-5", detail.userParamersTwo.俯仰角零度偏移);
            Assert.Equal("250", detail.MotorParamers.额定功率);
            Assert.Equal(("42", "13", "-5", "27"), (detail.runningHistory.开机次数, detail.runningHistory.PBU校验失败, detail.runningHistory.PCB最低温度, detail.runningHistoryTwo.TE电路异常次数));
            Assert.Equal("20240315", detail.productionInformation.生产日期);
            Assert.Equal("1002", detail.三力矩2传感器标定系数.标定系数);
            Assert.Equal("2103", detail.三力矩3传感器零点值.最大值);
            Assert.Equal("123456", detail.cyclingHistory.ODO里程);
        }

        [Fact]
        public async Task DetailInfo_OfMigicMotor_KeepsDebugParametersApartFromAssistStatus()
        {
            using var bike = new Bike(pair, "migic");
            await bike.Functions.GetMotorInfo();
            var detail = (WellingMotorDetailInfo)await bike.Functions.GetMotorDetailInfo();
            var assist = (Dictionary<string, string>)detail["助力参数"];
            Assert.Equal(15, assist.Count);
            Assert.Equal("01 11 22", ((Dictionary<string, string>)detail["调试参数"])["数据"]);
            Assert.Equal("CUSTOM3", ((Dictionary<string, string>)detail["马达信息"])["自定义字符串3"]);
            Assert.Equal("19 02 DC FE", ((Dictionary<string, string>)detail["整车信息"])["数据"].Substring(0, 11));

            bike.Device.AssistOn = false;
            Assert.False(await bike.Functions.GetMomentStatus());
        }

        [Fact]
        public async Task CustomData_IsAcknowledged_AndFailsWithoutPort()
        {
            using var bike = new Bike(pair);
            Assert.True(await bike.Functions.SendCustomData(new byte[] { 0x07, 0x51, 0x16, 0x03, 0x77, 0x01, 0x05 }));
            bike.Service.Close();
            Assert.False(await bike.Functions.SendCustomData(new byte[] { 0x07, 0x51, 0x16, 0x03, 0x77, 0x01, 0x05 }));
        }

        [Fact]
        public async Task KeyPresses_AreRaisedInTestMode()
        {
            using var bike = new Bike(pair);
            var keys = new System.Collections.Concurrent.ConcurrentQueue<byte>();
            bike.Functions.KeyDownEvent += keys.Enqueue;
            bike.Functions.SetPBUTestMode(true);
            for (int i = 0; i < 30 && keys.Distinct().Count() < 2; i++) await Task.Delay(100);
            bike.Functions.SetPBUTestMode(false);
            Assert.Contains((byte)1, keys);
            Assert.Contains((byte)2, keys);
        }

        [Fact]
        public void FrameCutter_JoinsSplitFramesAndSkipsGarbage()
        {
            var service = new SerialPortService();
            var reply = new List<byte> { 0x07, 0x35, 0x11, 34, 0x54, 32 };
            reply.AddRange(System.Text.Encoding.Latin1.GetBytes("DV-CN10".PadRight(16, '\xFF') + "P2.0".PadRight(8, '\xFF') + "V9.1".PadRight(8, '\xFF')));
            service.Feed(new byte[] { 0x55, 0xAA, 0x07, 0x99, 0x07 }.Concat(reply.Take(10)));
            Assert.Null(service.Functions.PBUInfo);
            service.Feed(reply.Skip(10).Concat(new byte[] { 0x07, 0x35 }));
            Assert.Equal(("DV-CN10", "P2.0", "V9.1"), (service.Functions.PBUInfo.Model, service.Functions.PBUInfo.HW, service.Functions.PBUInfo.FW));
        }
    }
}
