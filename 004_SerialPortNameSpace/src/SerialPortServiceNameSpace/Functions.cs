using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using Dalvofen.Core;
using Dalvofen.Core.Models;
using SerialPortNameSpace.Models;
using SerialPortServiceNameSpace.Models;
using static Dalvofen.Core.Models.MessageDatas;

namespace SerialPortServiceNameSpace
{
    /// <summary>
    /// Holds every request, its reply slot and the update state for one SerialPortService. Most
    /// public fields are volatile because the retry timer and the async polling loops read them on
    /// other threads.
    /// </summary>
    public class Functions
    {
        /// <summary>
        /// Hooks the retry handler once, but leaves the timer stopped; it starts only in a
        /// Send*ReadyUpdate method.
        /// </summary>
        public Functions(SerialPortService serialPortService)
        {
            SerialPortService = serialPortService;
            BagRetryTimer.Elapsed += BagRetryTimer_Elapsed;
        }
        /// <summary>
        /// One-based index of the packet to send, passed to UpdateFile[BagNum]. Each
        /// Send*ReadyUpdate resets it to 1; the code here reads it but never advances it.
        /// </summary>
        public int BagNum = 1;
        /// <summary>
        /// Fires every 1000 ms and repeats, because AutoReset defaults to true. Elapsed runs on a
        /// thread-pool thread, not on the caller's thread.
        /// </summary>
        public System.Timers.Timer BagRetryTimer = new System.Timers.Timer { Interval=1000};
        /// <summary>
        /// Resends the current packet when no packet reply has been recorded in BagReceiveTime for
        /// over two seconds. Because the timer ticks every second, a stall is resent on each tick
        /// after that until BagReceiveTime moves on.
        /// </summary>
        private void BagRetryTimer_Elapsed(object sender, System.Timers.ElapsedEventArgs e)
        {
            // No resend while on the first or the final packet. For example, with Bags = 40, a
            // stall at BagNum 2 to 39 is resent. A BagNum of 41 is not filtered here, so a stall
            // there reaches the end branch of the send methods.
            if(BagNum==1||BagNum==UpdateFile.Bags)
              return;
            // If BagReceiveTime has never been assigned it holds DateTime.MinValue, so this test
            // passes on every tick.
            if (DateTime.Now - BagReceiveTime > TimeSpan.FromSeconds(2))
            {
                Global.Log.Error($"超时重传");
                // Each flag is checked on its own, so the timer resends for every update that is
                // flagged.
                if (UpdateMCFlag)
                    SendMCUpdateBag();
                if(UpdatePBUFlag)
                    SendPBUUpdateBag();
                if(UpdateHMIFlag)
                    SendHMIUpdateBag();
                if(UpdateBMSFlag)
                    SendBMSUpdateBag();
            }
        }
        /// <summary>
        /// Null until one of the Update* methods runs, so a Send*ReadyUpdate or Send*UpdateBag call
        /// before that throws NullReferenceException. All four update paths share this one file, so
        /// starting a second update replaces the first one's data.
        /// </summary>
        public UpdateFile UpdateFile;
        /// <summary>
        /// Read by the timer thread to choose which send method to repeat; volatile so that thread
        /// sees changes made by the caller.
        /// </summary>
        public volatile bool UpdateMCFlag = false;
        public volatile bool UpdatePBUFlag = false;
        public volatile bool UpdateHMIFlag = false;
        public volatile bool UpdateBMSFlag = false;
        /// <summary>
        /// One acknowledgement flag for every write method and for SendCustomData. A true value is
        /// not tied to a particular request, so a result reflects that call only when no other
        /// write is in flight.
        /// </summary>
        public volatile bool AckFlag = false;
        /// <summary>
        /// Compared against DateTime.Now in the retry handler, so it must be local time.
        /// </summary>
        public DateTime BagReceiveTime;
        #region 电机升级

        /// <summary>
        /// Failure counter for UpdateFailed; it is shared across all four update paths and reset by
        /// every Complete* method.
        /// </summary>
        public int ERRORCount = 0;
        /// <summary>
        /// Arguments are current packet, total packets and state. Transitions that have no packet
        /// position pass 0, 0.
        /// </summary>
        public event Action<int, int, UpdateState> UpdateEvent;
        public Action<BsmInfo> BsmInfoEvent;
        public Action<MotorRunningInfo> MotorRunningInfoEvent;
        public Action<int> MotorErrorEvent;
        /// <summary>
        /// Cleared before each 128-byte chunk request in GetError and read back after a fixed wait.
        /// </summary>
        public volatile List<string> MotorErrorInfo = null;
        public string MotorTag;

        #endregion
        #region 电机通信部分
        public SerialPortService SerialPortService { get; }

        public volatile MotorInfo MotorInfo;

        public event Action<byte> KeyDownEvent;

        public volatile MigicMotorInfo MigicMotorInfo = null;
        public volatile MotorRunningInfo MotorRunningInfo = null;
        public volatile MotorDetailInfo MotorDetailInfo = new MotorDetailInfo();
        public volatile BsmDetailInfo BsmDetailInfo = new BsmDetailInfo();
        public volatile MeterDetailInfo MeterDetailInfo = new MeterDetailInfo();
        public volatile WellingMotorDetailInfo WellingMotorDetailInfo = new WellingMotorDetailInfo();
        public volatile MotorUserInfo MotorUserInfo = null;
        public volatile MotorInfo PBUInfo = null;
        public volatile MotorInfo BSMInfo = null;
        public volatile BsmDesignInfo BsmDesignInfo = null;
        public volatile MotorInfo HMIInfo = null;
        public volatile Hmi_OBC_UserInfo Hmi_OBC_UserInfo = null;
        public volatile CyclingHistoryInfo CyclingHistory = null;
        public string PbuTag;
        public string BmsTag;
        public volatile List<string> BmsErrorInfo = null;
        public volatile ErrorReadAddress BatteryErrorReadAddress = null;
        public volatile ErrorReadAddress MotorErrorReadAddress = null;
        /// <summary>
        /// IsGDboard and IsUART choose the fixed address ranges in GetErrorLogOLDFunction.
        /// </summary>
        public volatile bool IsGDboard = false;
        public volatile bool IsUART = false;
        /// <summary>
        /// Compared in SendMCReadyUpdate. With this default of 1.0.0, the MC path removes the check
        /// header instead of requiring validation.
        /// </summary>
        public Version BootVersion = new Version("1.0.0");
        
        /// <summary>
        /// Sends each of three queries twice with staggered delays, then polls MotorInfo.FW twice
        /// at 200 ms. The worst case is about 1.5 s. It returns the same object whether or not FW
        /// arrived.
        /// </summary>
        public async Task<MotorInfo> GetMotorInfo()
        {
            MotorInfo = new MotorInfo();
            MotorTag = string.Empty;
            SerialPortService.SendMessage(new SerialPortMessage(nameof(查询电机标签信息), MessageDatas.查询电机标签信息));
            await Task.Delay(300);
            SerialPortService.SendMessage(new SerialPortMessage(nameof(查询电机标签信息), MessageDatas.查询电机标签信息));
            await Task.Delay(300);
            SerialPortService.SendMessage(new SerialPortMessage(nameof(查询电机版本信息), MessageDatas.查询电机版本信息));
            await Task.Delay(200);
            SerialPortService.SendMessage(new SerialPortMessage(nameof(查询电机版本信息), MessageDatas.查询电机版本信息));
            await Task.Delay(200);
            SerialPortService.SendMessage(new SerialPortMessage(nameof(查询电机生产信息), MessageDatas.查询电机生产信息));
            await Task.Delay(100);
            SerialPortService.SendMessage(new SerialPortMessage(nameof(查询电机生产信息), MessageDatas.查询电机生产信息));
            for (int i = 0; i < 2; i++)
            {
                await Task.Delay(200);
                if (!string.IsNullOrEmpty(MotorInfo.FW))
                {
                    // The tag replaces SN only when both FW and MotorTag are non-empty. On a
                    // timeout, SN keeps whatever the reply handling put there.
                    if (!string.IsNullOrEmpty(MotorTag))
                        MotorInfo.SN = MotorTag;
                    return MotorInfo;
                }
            }
            return MotorInfo;
        }

        public void SystemSwitch(bool on_off)
        {
            SerialPortService.SendMessage(new SerialPortMessage(nameof(系统开关), MessageDatas.系统开关(on_off)));
        }

        public void AdjustMotorSpeed(int value)
        {
            SerialPortService.SendMessage(new SerialPortMessage(nameof(调整电机转速), MessageDatas.调整电机转速(value)));
        }

        public void SetMotorGear(byte Gear, byte Light)
        {
            SerialPortService.SendMessage(new SerialPortMessage(nameof(电机控制指令), MessageDatas.电机控制指令(Gear, Light)));
        }

        public void SetMotorRunningMode(byte value)
        {
            SerialPortService.SendMessage(new SerialPortMessage(nameof(电机工作模式), MessageDatas.电机工作模式(value)));
        }

        /// <summary>
        /// With onlyReceive false, the method switches the running mode to 1 to ask for data, and
        /// restores mode 0 on both the success and the timeout path. The mode calls go through
        /// SerialPortService.Functions, not through this instance directly.
        /// </summary>
        public async Task<MotorRunningInfo> GetMotorRunningInfo(bool onlyReceive = true)
        {
            if (!onlyReceive)
                SerialPortService.Functions.SetMotorRunningMode(1);
            // Cleared first so that a report from before this call is not returned. It then waits
            // up to 5 × 100 ms and returns null if nothing arrives.
            MotorRunningInfo = null;
            for (int i = 0; i < 5; i++)
            {
                await Task.Delay(100);
                if (MotorRunningInfo != null)
                {
                    if (!onlyReceive)
                        SerialPortService.Functions.SetMotorRunningMode(0);
                    return MotorRunningInfo;
                }
            }
            if (!onlyReceive)
                SerialPortService.Functions.SetMotorRunningMode(0);
            return null;
        }

        /// <summary>
        /// Must run after UpdateMC has loaded UpdateFile. A boot version of 2.5.0 or newer needs a
        /// validated file; any other case strips the check header before the size is sent.
        /// </summary>
        public void SendMCReadyUpdate()
        {
            // Version compares numerically by component, so 2.10.0 passes this test and 2.4.9 does
            // not. The validation branch applies only while UpdateMCFlag is set.
            if (UpdateMCFlag && BootVersion >= new Version("2.5.0"))
            {
                Global.Log.Information($"新版电机Boot");
                if (!UpdateFile.Validated)
                {
                    Global.Log.Information($"升级失败，固件校验失败");
                    // CancelUpdate clears all flags and test modes, so the failure event is raised
                    // after the device state is reset.
                    CancelUpdate();
                    UpdateEvent?.Invoke(0, 0, UpdateState.UpdateFailed);
                    return;
                }
            }
            else
            {
                UpdateFile.RemoveCheckHeader();
            }

            // BagNum is reset before the start command, so the first packet sent afterwards is
            // packet 1. The timer then starts watching for stalls.
            BagNum = 1;
            SerialPortService.SendMessage(new SerialPortMessage(nameof(电机升级指令), MessageDatas.电机升级指令(UpdateFile.Count)));
            BagRetryTimer.Start();
        }

        /// <summary>
        /// 发送电机升级数据包
        /// </summary>
        public void SendMCUpdateBag()
        {
            // Once BagNum is past the last packet, for example 41 with Bags = 40, it sends the end
            // message and stops the timer. It leaves UpdateMCFlag and the test modes as they are;
            // CompleteUpdateMC is the call that clears them.
            if (UpdateFile.Bags < BagNum)
            {
                SerialPortService.SendMessage(new SerialPortMessage(nameof(电机升级结束), MessageDatas.电机升级结束));
                BagRetryTimer.Stop();
                return;
            }
            List<byte> buffer = UpdateFile[BagNum];
            // Progress is reported before the send, so listeners see packet N as in progress while
            // it is on the wire.
            UpdateEvent?.Invoke(BagNum, UpdateFile.Bags, UpdateState.Updating);
            SerialPortService.SendMessage(new SerialPortMessage($"{nameof(电机升级数据包)}" + $"包号:{BagNum},个数:{UpdateFile.Bags}", MessageDatas.电机升级数据包(BagNum, UpdateFile.Bags, buffer)));
        }

        /// <summary>
        /// Puts the PBU and the HMI into test mode, 100 ms apart, before loading the file and
        /// resetting the motor. The Thread.Sleep calls block the calling thread for about 200 ms.
        /// </summary>
        public void UpdateMC(byte[] file)
        {
            SetPBUTestMode(true);
            System.Threading.Thread.Sleep(100);
            SetHMITestMode(true);
            System.Threading.Thread.Sleep(100);
            // The file is assigned before the flag is set, so any code that tests UpdateMCFlag
            // already finds UpdateFile in place.
            UpdateFile = new UpdateFile(file.ToList());
            UpdateMCFlag = true;
            SerialPortService.SendMessage(new SerialPortMessage(nameof(电机复位指令), MessageDatas.电机复位指令));
            UpdateEvent?.Invoke(0, 0, UpdateState.WaitForBoot);
        }

        /// <summary>
        /// Releases both test modes, clears the flag and reports completion. It does not stop
        /// BagRetryTimer; the end branch of SendMCUpdateBag does that.
        /// </summary>
        public void CompleteUpdateMC()
        {
            SetPBUTestMode(false);
            SetHMITestMode(false);
            UpdateMCFlag = false;
            UpdateEvent?.Invoke(0, 0, UpdateState.UpdateCompleted);
            ERRORCount = 0;
        }
        
        #region =============用户设置=================
        /// <summary>
        /// 读取电机用户设置
        /// </summary>
        /// <returns></returns>
        public async Task<MotorUserInfo> GetMCUserConfig()
        {
            // Clears the slot, sends one request and checks three times at 200 ms. It returns null
            // after about 600 ms without a reply.
            MotorUserInfo = null;
            SerialPortService.SendMessage(new SerialPortMessage(nameof(查询电机用户参数), MessageDatas.查询电机用户参数));
            for (int i = 0; i < 3; i++)
            {
                await Task.Delay(200);
                if (MotorUserInfo != null)
                    return MotorUserInfo;
            }
            return null;
        }

        public async Task<MigicMotorInfo> GetMigicMCUserConfig()
        {
            // Sends the request twice, 100 ms apart, then polls for up to 600 ms more; null means
            // no reply arrived.
            MigicMotorInfo = null;
            SerialPortService.SendMessage(new SerialPortMessage(nameof(查询MIGIC整车信息), MessageDatas.查询MIGIC整车信息));
            await Task.Delay(100);
            SerialPortService.SendMessage(new SerialPortMessage(nameof(查询MIGIC整车信息), MessageDatas.查询MIGIC整车信息));
            for (int i = 0; i < 3; i++)
            {
                await Task.Delay(200);
                if (MigicMotorInfo != null)
                    return MigicMotorInfo;
            }
            return null;
        }

        /// <summary>
        /// 写入电机用户设置
        /// </summary>
        /// <param name="info"></param>
        /// <returns></returns>
        public async Task<bool> SetMCUserConfig(MotorUserInfo info)
        {
            // Clears AckFlag before sending, then checks it every 300 ms for up to 900 ms. The
            // method returns true on the first check that finds it set.
            AckFlag = false;
            SerialPortService.SendMessage(new SerialPortMessage(nameof(写入电机用户参数), MessageDatas.写入电机用户参数(info.GetBytes())));
            for (int i = 0; i < 3; i++)
            {
                await Task.Delay(300);
                if (AckFlag)
                    return true;
            }
            return false;
        }
        
        /// <summary>
        /// 写入电机用户设置
        /// </summary>
        /// <param name="info"></param>
        /// <returns></returns>
        public async Task<bool> SetMCUserConfig2(MotorUserInfoTwo info)
        {
            // Same acknowledgement wait as SetMCUserConfig, with the second parameter layout from
            // MotorUserInfoTwo.GetBytes.
            AckFlag = false;
            SerialPortService.SendMessage(new SerialPortMessage(nameof(写入电机用户参数2), MessageDatas.写入电机用户参数2(info.GetBytes())));
            for (int i = 0; i < 3; i++)
            {
                await Task.Delay(300);
                if (AckFlag)
                    return true;
            }
            return false;
        }
        /// <summary>
        /// 保存马达参数
        /// </summary>
        /// <param name="bytes"></param>
        /// <returns></returns>
        public async Task<bool> SetMCParams(byte[] bytes)
        {
            // Sends the raw parameter bytes unchanged and uses the same 900 ms acknowledgement
            // wait.
            AckFlag = false;
            SerialPortService.SendMessage(new SerialPortMessage(nameof(写入马达参数), MessageDatas.写入马达参数(bytes)));
            for (int i = 0; i < 3; i++)
            {
                await Task.Delay(300);
                if (AckFlag)
                    return true;
            }
            return false;
        }
        /// <summary>
        /// 读取电机故障日志
        /// </summary>
        /// <returns></returns>
        public async Task<List<string>> GetErrorLogOLDFunction()
        {
            // Picks fixed address ranges from Global.MotorType and the IsGDboard/IsUART fields,
            // then reads them in 128-byte chunks through GetError. Every branch but the last reads
            // one range.
            List<string> data = new List<string>();
            byte[] temp;

            uint Address_Begin;
            uint Addres_End;
            if (Global.MotorType == MotorType.Can)
            {
                // 0x0803F000 to 0x0803FFFF spans 4096 bytes, so GetError makes 32 chunk requests.
                if(IsGDboard)
                {
                    Global.Log.Information($"查询的内存地址 大牙盘 GD");
                    //大牙盘
                    temp = BytesExtension.HexStringToBytes("0803F000");
                    // Builds a big-endian address from four bytes. For example, "0803F000" gives
                    // bytes 08 03 F0 00, which combine to 0x0803F000.
                    Address_Begin = (uint)((temp[0] << 24) + (temp[1] << 16) + (temp[2] << 8) + temp[3]);
                    temp = BytesExtension.HexStringToBytes("0803FFFF");
                    Addres_End = (uint)((temp[0] << 24) + (temp[1] << 16) + (temp[2] << 8) + temp[3]);
                }
                else
                {
                    Global.Log.Information($"查询的内存地址 大牙盘 非GD");
                    //大牙盘
                    temp = BytesExtension.HexStringToBytes("0801F800");
                    Address_Begin = (uint)((temp[0] << 24) + (temp[1] << 16) + (temp[2] << 8) + temp[3]);
                    temp = BytesExtension.HexStringToBytes("0801FFFF");
                    Addres_End = (uint)((temp[0] << 24) + (temp[1] << 16) + (temp[2] << 8) + temp[3]);
                }
            }
            else if (Global.MotorType == MotorType.Dalvofen_HubMotor)
            {
                // 0x0800FE00 to 0x0800FFFF spans 512 bytes, so this range needs 4 chunk requests.
                if(IsUART)
                {
                    Global.Log.Information($"查询的内存地址 轮毂电机UART");
                    temp = BytesExtension.HexStringToBytes("0800FE00");
                    Address_Begin = (uint)((temp[0] << 24) + (temp[1] << 16) + (temp[2] << 8) + temp[3]);
                    temp = BytesExtension.HexStringToBytes("0800FFFF");
                    Addres_End = (uint)((temp[0] << 24) + (temp[1] << 16) + (temp[2] << 8) + temp[3]);                    
                }
                else
                {
                    // 0x0801F000 to 0x0801F7FF spans 2048 bytes, which is 16 chunk requests.
                    Global.Log.Information($"查询的内存地址 轮毂电机");
                    temp = BytesExtension.HexStringToBytes("0801F000");
                    Address_Begin = (uint)((temp[0] << 24) + (temp[1] << 16) + (temp[2] << 8) + temp[3]);
                    temp = BytesExtension.HexStringToBytes("0801F7FF");
                    Addres_End = (uint)((temp[0] << 24) + (temp[1] << 16) + (temp[2] << 8) + temp[3]);
                }
                    
            }
            else
            {
                // Two separate 1024-byte ranges of 8 chunks each: 0x0801F800–0x0801FBFF first,
                // then 0x0801F000–0x0801F3FF.
                Global.Log.Information($"查询的内存地址 小牙盘");
                temp = BytesExtension.HexStringToBytes("0801F800");
                Address_Begin = (uint)((temp[0] << 24) + (temp[1] << 16) + (temp[2] << 8) + temp[3]);
                temp = BytesExtension.HexStringToBytes("0801FBFF");
                Addres_End = (uint)((temp[0] << 24) + (temp[1] << 16) + (temp[2] << 8) + temp[3]);
                data = await GetError(Address_Begin, Addres_End);
                temp = BytesExtension.HexStringToBytes("0801F000");
                Address_Begin = (uint)((temp[0] << 24) + (temp[1] << 16) + (temp[2] << 8) + temp[3]);
                temp = BytesExtension.HexStringToBytes("0801F3FF");
                Addres_End = (uint)((temp[0] << 24) + (temp[1] << 16) + (temp[2] << 8) + temp[3]);
                var errorlist = await GetError(Address_Begin, Addres_End);
                // The higher range's entries come first in the combined list, and this branch
                // returns before the shared read below.
                return data.Concat(errorlist).ToList();
            }
            data = await GetError(Address_Begin, Addres_End);

            return data;
        }

        public async Task<List<string>> GetErrorLog(ErrorReadAddress address)
        {
            // Reads the range that GetMotorErrorAddress or GetBatteryErrorAddress reported. Each
            // address string must decode to at least four bytes, because bytes 0 to 3 are indexed
            // directly.
            byte[] temp = BytesExtension.HexStringToBytes(address.StartAddress);
            var Address_Begin = (uint)((temp[0] << 24) + (temp[1] << 16) + (temp[2] << 8) + temp[3]);
            temp = BytesExtension.HexStringToBytes(address.EndAddress);
            var Addres_End = (uint)((temp[0] << 24) + (temp[1] << 16) + (temp[2] << 8) + temp[3]);
            return await GetError(Address_Begin, Addres_End);
        }

        /// <summary>
        /// 读取电池故障日志
        /// </summary>
        /// <returns></returns>
        public async Task<List<string>> GetBmsErrorLog(ErrorReadAddress address)
        {
            // Same chunked read as GetError, but it sends the battery log request and collects
            // BmsErrorInfo.
            byte[] temp = BytesExtension.HexStringToBytes(address.StartAddress);
            var Address_Begin = (uint)((temp[0] << 24) + (temp[1] << 16) + (temp[2] << 8) + temp[3]);
            temp = BytesExtension.HexStringToBytes(address.EndAddress);
            var Addres_End = (uint)((temp[0] << 24) + (temp[1] << 16) + (temp[2] << 8) + temp[3]);

            List<string> data = new List<string>();


            //Address_Begin头指针，Addres_End尾指针
            uint ReadCount;
            // Integer division drops a trailing partial chunk. For example, a 300-byte range gives
            // 2 reads, and its last 44 bytes are not requested.
            ReadCount =( Addres_End - Address_Begin+1) / 128;//128个为一组

            for (ushort i = 0; i < ReadCount; i++)
            {
                byte[] buffer = new byte[8];
                // Chunk i covers Begin + 128·i through Begin + 128·i + 127, both sent big-endian
                // in an 8-byte buffer. With Begin 0x0801F000, chunk 2 is 0x0801F100 to 0x0801F17F.
                UInt32 Add_Begin = Address_Begin + 128u * i;
                buffer[0] = (byte)(Add_Begin >> 24);
                buffer[1] = (byte)(Add_Begin >> 16);
                buffer[2] = (byte)(Add_Begin >> 8);
                buffer[3] = (byte)(Add_Begin);
                UInt32 Add_End = Add_Begin + 127;
                buffer[4] = (byte)(Add_End >> 24);
                buffer[5] = (byte)(Add_End >> 16);
                buffer[6] = (byte)(Add_End >> 8);
                buffer[7] = (byte)(Add_End);
                // Cleared before each request so that a chunk with no reply does not add the
                // previous chunk's lines again.
                BmsErrorInfo = null;
                SerialPortService.SendMessage(new SerialPortMessage($"{nameof(查询电池故障日志)}" + (i * 128).ToString(), MessageDatas.查询电池故障日志(buffer)));

                await Task.Delay(300);
                // A chunk whose reply misses the 300 ms window adds nothing, so the list can come
                // back short with no error reported.
                if (BmsErrorInfo != null)
                    data = data.Concat(BmsErrorInfo).ToList();
            }

            return data;
        }

        public async Task<ErrorReadAddress> GetMotorErrorAddress()
        {
            // Polls for up to 900 ms. A null result means no address reply arrived, and the method
            // also logs a warning.
            MotorErrorReadAddress = null;
            SerialPortService.SendMessage(new SerialPortMessage($"{nameof(查询电机故障日志地址)}", MessageDatas.查询电机故障日志地址));
            for (int i = 0; i < 3; i++)
            {
                await Task.Delay(300);
                if (MotorErrorReadAddress != null)
                    return MotorErrorReadAddress;
            }
            Global.Log.Warning("未读取到协议中的错误地址，按旧的方案进行故障地址判断");
            return null;
        }

        public async Task<ErrorReadAddress> GetBatteryErrorAddress()
        {
            // Same 900 ms poll for the battery range; it returns null with no log message.
            BatteryErrorReadAddress = null;
            SerialPortService.SendMessage(new SerialPortMessage($"{nameof(查询电池故障日志地址)}", MessageDatas.查询电池故障日志地址));
            for (int i = 0; i < 3; i++)
            {
                await Task.Delay(300);
                if (BatteryErrorReadAddress != null)
                    return BatteryErrorReadAddress;
            }
            return null;
        }

        /// <summary>
        /// Shared chunk reader for the motor log. The number of requests is the range length
        /// divided by 128, and each request gets a fixed 300 ms wait, so 16 chunks take about 4.8
        /// s.
        /// </summary>
        private async Task<List<string>> GetError(uint Address_Begin, uint Addres_End)
        {
            List<string> data = new List<string>();

            //Address_Begin头指针，Addres_End尾指针
            uint ReadCount;
            ReadCount = (Addres_End - Address_Begin + 1) / 128;//128个为一组

            for (ushort i = 0; i < ReadCount; i++)
            {
                byte[] buffer = new byte[8];
                UInt32 Add_Begin = Address_Begin + 128u * i;
                buffer[0] = (byte)(Add_Begin >> 24);
                buffer[1] = (byte)(Add_Begin >> 16);
                buffer[2] = (byte)(Add_Begin >> 8);
                buffer[3] = (byte)(Add_Begin);
                UInt32 Add_End = Add_Begin + 127;
                buffer[4] = (byte)(Add_End >> 24);
                buffer[5] = (byte)(Add_End >> 16);
                buffer[6] = (byte)(Add_End >> 8);
                buffer[7] = (byte)(Add_End);
                MotorErrorInfo = null;
                // The message label ends with the chunk's byte offset, for example "256" for the
                // third chunk.
                SerialPortService.SendMessage(new SerialPortMessage($"{nameof(查询电机故障日志)}" + (i * 128).ToString(), MessageDatas.查询电机故障日志(buffer)));

                await Task.Delay(300);
                if (MotorErrorInfo != null)
                    data = data.Concat(MotorErrorInfo).ToList();
            }

            return data;
        }
        /// <summary>
        /// 读取骑行历史
        /// </summary>
        /// <returns></returns>
        public async Task<CyclingHistoryInfo> GetMotorCyclingHistory()
        {
            // Waits at most 200 ms and returns the field as it stands, which is null if no history
            // arrived.
            CyclingHistory = null;
            SerialPortService.SendMessage(new SerialPortMessage($"{nameof(查询电机骑行历史)}", MessageDatas.查询电机骑行历史));
            for (int i = 0; i < 2; i++)
            {
                await Task.Delay(100);
                if (CyclingHistory != null) break;
            }
            return CyclingHistory;
        }
        /// <summary>
        /// 写出历史
        /// </summary>
        /// <param name="info"></param>
        /// <returns></returns>
        public async Task<bool> SetODO(CyclingHistoryInfo info)
        {
            // Writes the history record and uses the same 900 ms acknowledgement wait as the other
            // setters.
            AckFlag = false;
            SerialPortService.SendMessage(new SerialPortMessage("写入ODO", MessageDatas.写入电机历史信息(info)));
            for (int i = 0; i < 3; i++)
            {
                await Task.Delay(300);
                if (AckFlag)
                    return true;
            }
            return false;
        }

        /// <summary>
        /// Defaults to true and is set back to true before each query.
        /// </summary>
        public volatile bool IsMomentOn = true;
        /// <summary>
        /// 获取当前助力状态
        /// </summary>
        public async Task<bool> GetMomentStatus()
        {
            // Because the value starts as true and the method always waits the full 300 ms, it
            // returns true unless the field becomes false within that window.
            IsMomentOn = true;
            SerialPortService.SendMessage(new SerialPortMessage($"{nameof(查询调试参数)}", MessageDatas.查询调试参数));
            await Task.Delay(300);
            return IsMomentOn;
        }

        public async Task<object> GetMotorDetailInfo()
        {
            // Any MotorType other than Dalvofen_Classic takes the second branch. The return type
            // is object because the result is either a MotorDetailInfo or a
            // WellingMotorDetailInfo.
            if (Global.MotorType == MotorType.Dalvofen_Classic)
            {
                MotorDetailInfo = new MotorDetailInfo();
                // The full request set is sent twice. There are 19 requests per pass with 100 ms
                // after each, so this takes about 3.8 s. The object is then returned without any
                // check on what it holds.
                for (int i = 0; i < 2; i++)
                {
                    SerialPortService.SendMessage(new SerialPortMessage(nameof(查询电机生产信息), MessageDatas.查询电机生产信息));
                    await Task.Delay(100);
                    SerialPortService.SendMessage(new SerialPortMessage(nameof(查询电机版本信息), MessageDatas.查询电机版本信息));
                    await Task.Delay(100);
                    SerialPortService.SendMessage(new SerialPortMessage(nameof(自定义字符串1), MessageDatas.自定义字符串1));
                    await Task.Delay(100);
                    SerialPortService.SendMessage(new SerialPortMessage(nameof(自定义字符串2), MessageDatas.自定义字符串2));
                    await Task.Delay(100);
                    SerialPortService.SendMessage(new SerialPortMessage(nameof(自定义字符串3), MessageDatas.自定义字符串3));
                    await Task.Delay(100);
                    SerialPortService.SendMessage(new SerialPortMessage(nameof(查询电机用户参数), MessageDatas.查询电机用户参数));
                    await Task.Delay(100);
                    SerialPortService.SendMessage(new SerialPortMessage(nameof(查询电机用户参数2), MessageDatas.查询电机用户参数2));
                    await Task.Delay(100);
                    SerialPortService.SendMessage(new SerialPortMessage(nameof(查询马达参数), MessageDatas.查询马达参数));
                    await Task.Delay(100);
                    SerialPortService.SendMessage(new SerialPortMessage(nameof(查询电机历史信息), MessageDatas.查询电机历史信息));
                    await Task.Delay(100);
                    SerialPortService.SendMessage(new SerialPortMessage(nameof(查询电机骑行历史), MessageDatas.查询电机骑行历史));
                    await Task.Delay(100);
                    SerialPortService.SendMessage(new SerialPortMessage(nameof(查询电机力矩传感器零点信息), MessageDatas.查询电机力矩传感器零点信息));
                    await Task.Delay(100);
                    SerialPortService.SendMessage(new SerialPortMessage(nameof(查询电机力矩传感器校正信息), MessageDatas.查询电机力矩传感器校正信息));
                    await Task.Delay(100);
                    // The argument 1, 2 or 3 selects one of the three sensor values; each one is
                    // requested separately.
                    SerialPortService.SendMessage(new SerialPortMessage(nameof(查询电机三个力矩传感器零点值), MessageDatas.查询电机三个力矩传感器零点值(1)));
                    await Task.Delay(100);
                    SerialPortService.SendMessage(new SerialPortMessage(nameof(查询电机三个力矩传感器零点值), MessageDatas.查询电机三个力矩传感器零点值(2)));
                    await Task.Delay(100);
                    SerialPortService.SendMessage(new SerialPortMessage(nameof(查询电机三个力矩传感器零点值), MessageDatas.查询电机三个力矩传感器零点值(3)));
                    await Task.Delay(100);
                    SerialPortService.SendMessage(new SerialPortMessage(nameof(查询电机三个力矩传感器标定系数), MessageDatas.查询电机三个力矩传感器标定系数(1)));
                    await Task.Delay(100);
                    SerialPortService.SendMessage(new SerialPortMessage(nameof(查询电机三个力矩传感器标定系数), MessageDatas.查询电机三个力矩传感器标定系数(2)));
                    await Task.Delay(100);
                    SerialPortService.SendMessage(new SerialPortMessage(nameof(查询电机三个力矩传感器标定系数), MessageDatas.查询电机三个力矩传感器标定系数(3)));
                    await Task.Delay(100);
                    SerialPortService.SendMessage(new SerialPortMessage(nameof(查询电机三个力矩传感器启动值), MessageDatas.查询电机三个力矩传感器启动值));
                    await Task.Delay(100);
                }
                return MotorDetailInfo;
            }
            else
            {
                // Twelve queries plus fifteen curve queries per pass, each followed by 100 ms. Two
                // passes take about 5.4 s.
                WellingMotorDetailInfo = new WellingMotorDetailInfo();
                for (int i = 0; i < 2; i++)
                {
                    SerialPortService.SendMessage(new SerialPortMessage(nameof(查询电机版本信息), MessageDatas.查询电机版本信息));
                    await Task.Delay(100);
                    SerialPortService.SendMessage(new SerialPortMessage(nameof(自定义字符串1), MessageDatas.自定义字符串1));
                    await Task.Delay(100);
                    SerialPortService.SendMessage(new SerialPortMessage(nameof(自定义字符串2), MessageDatas.自定义字符串2));
                    await Task.Delay(100);
                    SerialPortService.SendMessage(new SerialPortMessage(nameof(自定义字符串3), MessageDatas.自定义字符串3));
                    await Task.Delay(100);
                    SerialPortService.SendMessage(new SerialPortMessage(nameof(查询MIGIC整车信息), MessageDatas.查询MIGIC整车信息));
                    await Task.Delay(100);
                    SerialPortService.SendMessage(new SerialPortMessage(nameof(查询MIGIC控制器参数), MessageDatas.查询MIGIC控制器参数));
                    await Task.Delay(100);
                    SerialPortService.SendMessage(new SerialPortMessage(nameof(查询MIGIC马达参数), MessageDatas.查询MIGIC马达参数));
                    await Task.Delay(100);
                    SerialPortService.SendMessage(new SerialPortMessage(nameof(查询电机历史信息), MessageDatas.查询电机历史信息));
                    await Task.Delay(100);
                    SerialPortService.SendMessage(new SerialPortMessage(nameof(查询电机生产信息), MessageDatas.查询电机生产信息));
                    await Task.Delay(100);
                    SerialPortService.SendMessage(new SerialPortMessage(nameof(查询电机骑行历史), MessageDatas.查询电机骑行历史));
                    await Task.Delay(100);
                    SerialPortService.SendMessage(new SerialPortMessage(nameof(查询MIGIC传感器参数), MessageDatas.查询MIGIC传感器参数));
                    await Task.Delay(100);
                    SerialPortService.SendMessage(new SerialPortMessage(nameof(查询MIGIC调试参数), MessageDatas.查询MIGIC调试参数));
                    await Task.Delay(100);
                    // The dictionary is replaced at the start of each pass's curve queries, so
                    // entries stored during the first pass are dropped before the second pass
                    // runs.
                    WellingMotorDetailInfo["助力参数"] = new Dictionary<string, string>();
                    for (int j = 1; j <= 15; j++)
                    {
                       // The mode is ceil(j / 3). For example, j = 1–3 gives 1, j = 7 gives 3, and
                       // j = 13–15 gives 5, so each of modes 1–5 gets three j values.
                       int mode = (int)Math.Ceiling(j / 3.0);
                       SerialPortService.SendMessage(new SerialPortMessage($"{nameof(查询MIGIC踏频曲线)}{j}/{mode}", MessageDatas.查询MIGIC踏频曲线(Convert.ToByte(j), Convert.ToByte(mode) )));
                       await Task.Delay(100);
                    }
                }
                return WellingMotorDetailInfo;
            }

        }

        /// <summary>
        /// 写入migic电机设置
        /// </summary>
        /// <param name="info"></param>
        /// <returns></returns>
        public async Task<bool> SetMigicMCUserConfig(MigicMotorInfo info)
        {
            // Same 900 ms acknowledgement wait as the other setters.
            AckFlag = false;
            SerialPortService.SendMessage(new SerialPortMessage(nameof(写入Migic电机整车信息), MessageDatas.写入Migic电机整车信息(info.GetBytes())));
            for (int i = 0; i < 3; i++)
            {
                await Task.Delay(300);
                if (AckFlag)
                    return true;
            }
            return false;
        }

        #endregion

        #region =======按键========    

        /// <summary>
        /// 获取按键面板基本信息
        /// </summary>
        /// <returns></returns>
        public async Task<MotorInfo> GetPBUInfo()
        {
            // Sends both queries once, then resends both each 200 ms round, for up to 5 rounds. It
            // stops when PBUInfo.FW is filled and returns PBUInfo whether or not it is.
            PBUInfo = new MotorInfo();
            PbuTag = string.Empty;
            SerialPortService.SendMessage(new SerialPortMessage(nameof(查询码表标签信息), MessageDatas.查询码表标签信息));
            await Task.Delay(100);
            SerialPortService.SendMessage(new SerialPortMessage(nameof(查询按键版本信息), MessageDatas.查询按键版本信息));
            for (int i = 0; i < 5; i++)
            {
                SerialPortService.SendMessage(new SerialPortMessage(nameof(查询码表标签信息), MessageDatas.查询码表标签信息));
                await Task.Delay(100);
                SerialPortService.SendMessage(new SerialPortMessage(nameof(查询按键版本信息), MessageDatas.查询按键版本信息));
                await Task.Delay(100);
                if (!string.IsNullOrEmpty(PBUInfo.FW))
                {
                    if (!string.IsNullOrEmpty(PbuTag))
                        PBUInfo.SN = PbuTag;
                    return PBUInfo;
                }
            }
            return PBUInfo;
        }

        /// <summary>
        /// The type string is passed through unchanged to the start command together with
        /// UpdateFile.Count.
        /// </summary>
        public void SendPBUReadyUpdate(string type)
        {
            BagNum = 1;
            SerialPortService.SendMessage(new SerialPortMessage(nameof(按键升级指令), MessageDatas.按键升级指令(UpdateFile.Count, type)));
            BagRetryTimer.Start();
        }

        /// <summary>
        /// 发送按键升级数据包
        /// </summary>
        public void SendPBUUpdateBag()
        {
            // After the last packet it sends the end message and calls CompleteUpdatePBU, which
            // also stops the timer.
            if (UpdateFile.Bags < BagNum)
            {
                SerialPortService.SendMessage(new SerialPortMessage(nameof(按键升级结束), MessageDatas.按键升级结束));
                CompleteUpdatePBU();
                return;
            }
            List<byte> buffer = UpdateFile[BagNum];
            UpdateEvent?.Invoke(BagNum, UpdateFile.Bags, UpdateState.Updating);
            SerialPortService.SendMessage(new SerialPortMessage($"{nameof(按键升级数据包)}" + $"包号:{BagNum},个数:{UpdateFile.Bags}", MessageDatas.按键升级数据包(BagNum, UpdateFile.Bags, buffer)));
        }

        /// <summary>
        /// 按键面板升级
        /// </summary>
        /// <param name="file"></param>
        public void UpdatePBU(byte[] file)
        {
            // Unlike UpdateMC, this enters no test mode and does not sleep before resetting the
            // device.
            UpdateFile = new UpdateFile(file.ToList());
            UpdatePBUFlag = true;
            SerialPortService.SendMessage(new SerialPortMessage(nameof(按键复位指令), MessageDatas.按键复位指令));
            UpdateEvent?.Invoke(0, 0, UpdateState.WaitForBoot);
        }

        /// <summary>
        /// 完成更新
        /// </summary>
        public void CompleteUpdatePBU()
        {
            // Clears the flag, reports completion, leaves PBU test mode, resets the error count
            // and stops the retry timer.
            UpdatePBUFlag = false;
            UpdateEvent?.Invoke(0, 0, UpdateState.UpdateCompleted);
            SetPBUTestMode(false);
            ERRORCount = 0;
            BagRetryTimer.Stop();
        }

        /// <summary>
        /// 设置测试模式
        /// </summary>
        /// <param name="enter"></param>
        public void SetPBUTestMode(bool enter)
        {
            SerialPortService.SendMessage(new SerialPortMessage(nameof(按键测试模式), MessageDatas.按键测试模式(enter)));
        }
        /// <summary>
        /// 读取OBC用户设置
        /// </summary>
        /// <returns></returns>
        public async Task<Hmi_OBC_UserInfo> GetOBCUserInfo()
        {
            // GetHMIUserConfig clears and polls this same field, so running both at once can
            // return the other query's reply. The method waits up to 1 s and returns null if
            // nothing came.
            Hmi_OBC_UserInfo = null;
            SerialPortService.SendMessage(new SerialPortMessage(nameof(OBC查询出厂默认配置), MessageDatas.OBC查询出厂默认配置));
            for (int i = 0; i < 10; i++)
            {
                await Task.Delay(100);
                if (Hmi_OBC_UserInfo != null)
                    return Hmi_OBC_UserInfo;
            }
            return Hmi_OBC_UserInfo;
        }

        /// <summary>
        /// 设置OBC默认值
        /// </summary>
        /// <param name="info"></param>
        /// <returns></returns>
        public async Task<bool> SetOBCUserConfig(Hmi_OBC_UserInfo info)
        {
            // Always waits the full 1 s before reading AckFlag; it does not return early.
            AckFlag = false;
            SerialPortService.SendMessage(new SerialPortMessage(nameof(写入OBC用户参数默认配置), MessageDatas.写入OBC用户参数默认配置(info.GetBytes())));
            for (int i = 0; i < 10; i++)
                await Task.Delay(100);
            return AckFlag;
        }


        #endregion

        #region =======屏幕========        
        /// <summary>
        /// Raises KeyDownEvent with the key byte on the calling thread.
        /// </summary>
        public void KeyPress(byte data)
        {
            KeyDownEvent?.Invoke(data);
        }

        /// <summary>
        /// Sends four queries twice, with 100 ms before each of them. The last send of the second
        /// pass has no wait after it, so the object is returned immediately after that request.
        /// </summary>
        public async Task<MeterDetailInfo> GetMeterDetailInfo()
        {
            MeterDetailInfo = new MeterDetailInfo();
            for (int i = 0; i < 2; i++)
            {
                await Task.Delay(100);
                SerialPortService.SendMessage(new SerialPortMessage(nameof(查询HMI版本信息), MessageDatas.查询HMI版本信息));
                await Task.Delay(100);
                SerialPortService.SendMessage(new SerialPortMessage(nameof(查询HMI用户参数默认配置), MessageDatas.查询HMI用户参数默认配置));
                await Task.Delay(100);
                SerialPortService.SendMessage(new SerialPortMessage(nameof(OBC查询出厂默认配置), MessageDatas.OBC查询出厂默认配置));
                await Task.Delay(100);
                SerialPortService.SendMessage(new SerialPortMessage(nameof(查询按键版本信息), MessageDatas.查询按键版本信息));
            }
            return MeterDetailInfo;
        }

        /// <summary>
        /// 读取BMS基本信息
        /// </summary>
        /// <returns></returns>
        public async Task<MotorInfo> GetBSMInfo()
        {
            // Same pattern as GetPBUInfo: up to 5 rounds of tag and version queries, 200 ms each,
            // with the tag copied into SN only when FW is set.
            BSMInfo = new MotorInfo();
            BmsTag = string.Empty;
            SerialPortService.SendMessage(new SerialPortMessage(nameof(查询电池标签信息), MessageDatas.查询电池标签信息));
            await Task.Delay(100);
            SerialPortService.SendMessage(new SerialPortMessage(nameof(查询电池版本信息), MessageDatas.查询电池版本信息));

            for (int i = 0; i < 5; i++)
            {
                SerialPortService.SendMessage(new SerialPortMessage(nameof(查询电池标签信息), MessageDatas.查询电池标签信息));
                await Task.Delay(100);
                SerialPortService.SendMessage(new SerialPortMessage(nameof(查询电池版本信息), MessageDatas.查询电池版本信息));
                await Task.Delay(100);
                if (!string.IsNullOrEmpty(BSMInfo.FW))
                {
                    if (!string.IsNullOrEmpty(BmsTag))
                        BSMInfo.SN = BmsTag;
                    return BSMInfo;
                }
            }
            return BSMInfo;
        }

        public async Task<BsmDesignInfo> GetBSMDesignInfo()
        {
            // Sends once, then resends each round for up to 5 rounds of 200 ms. It returns null if
            // no reply arrives within about 1 s.
            BsmDesignInfo = null;
            SerialPortService.SendMessage(new SerialPortMessage(nameof(查询电池设计信息), MessageDatas.查询电池设计信息));

            for (int i = 0; i < 5; i++)
            {
                await Task.Delay(100);
                SerialPortService.SendMessage(new SerialPortMessage(nameof(查询电池设计信息), MessageDatas.查询电池设计信息));
                await Task.Delay(100);
                if (BsmDesignInfo != null)
                    return BsmDesignInfo;
            }
            return BsmDesignInfo;
        }

        /// <summary>
        /// Only sends the request and returns nothing.
        /// </summary>
        public void GetBSMRunningInfo()
        {
            SerialPortService.SendMessage(new SerialPortMessage(nameof(查询电池运行信息), MessageDatas.查询电池运行信息));
        }

        /// <summary>
        /// Five battery queries per pass, two passes. As in GetMeterDetailInfo, it returns right
        /// after the final send without waiting for that reply.
        /// </summary>
        public async Task<BsmDetailInfo> GetBsmDetailInfo()
        {
            BsmDetailInfo = new BsmDetailInfo();
            for (int i = 0; i < 2; i++)
            {
                await Task.Delay(100);
                SerialPortService.SendMessage(new SerialPortMessage(nameof(查询电池设计信息), MessageDatas.查询电池设计信息));
                await Task.Delay(100);
                SerialPortService.SendMessage(new SerialPortMessage(nameof(查询电池历史信息), MessageDatas.查询电池历史信息));
                await Task.Delay(100);
                SerialPortService.SendMessage(new SerialPortMessage(nameof(查询电池运行信息), MessageDatas.查询电池运行信息));
                await Task.Delay(100);
                SerialPortService.SendMessage(new SerialPortMessage(nameof(查询电池生产信息), MessageDatas.查询电池生产信息));
                await Task.Delay(100);
                SerialPortService.SendMessage(new SerialPortMessage(nameof(查询电池版本信息), MessageDatas.查询电池版本信息));
            }
            return BsmDetailInfo;
        }
        /// <summary>
        /// Requires UpdateBMS to have loaded UpdateFile, and resets BagNum to 1 before the start
        /// command.
        /// </summary>
        public void SendBMSReadyUpdate()
        {
            BagNum = 1;
            SerialPortService.SendMessage(new SerialPortMessage(nameof(电池升级指令), MessageDatas.电池升级指令(UpdateFile.Count)));
            BagRetryTimer.Start();
        }

        /// <summary>
        /// 发送电池升级数据包
        /// </summary>
        public void SendBMSUpdateBag()
        {
            // After the last packet it sends the end message three times, 500 ms apart, and then
            // runs CompleteUpdateBMS.
            if (UpdateFile.Bags < BagNum)
            {
                for (int i = 0; i < 3; i++)
                {
                    // Thread.Sleep blocks whichever thread calls this for about 1.5 s; when the
                    // retry timer is the caller, that is a timer thread.
                    System.Threading.Thread.Sleep(500);
                    SerialPortService.SendMessage(new SerialPortMessage(nameof(电池升级结束), MessageDatas.电池升级结束));
                }
                CompleteUpdateBMS();
                return;
            }
            List<byte> buffer = UpdateFile[BagNum];
            UpdateEvent?.Invoke(BagNum, UpdateFile.Bags, UpdateState.Updating);
            SerialPortService.SendMessage(new SerialPortMessage($"{nameof(电池升级数据包)}" + $"包号:{BagNum},个数:{UpdateFile.Bags}", MessageDatas.电池升级数据包(BagNum, UpdateFile.Bags, buffer)));
        }

        /// <summary>
        /// Enters no test mode, although CompleteUpdateBMS later sends the PBU test-mode exit.
        /// </summary>
        public void UpdateBMS(byte[] file)
        {
            UpdateFile = new UpdateFile(file.ToList());
            UpdateBMSFlag = true;
            SerialPortService.SendMessage(new SerialPortMessage(nameof(电池复位指令), MessageDatas.电池复位指令));
            UpdateEvent?.Invoke(0, 0, UpdateState.WaitForBoot);
        }
        /// <summary>
        /// Same clean-up as CompleteUpdatePBU, including the PBU test-mode exit and stopping the
        /// timer.
        /// </summary>
        public void CompleteUpdateBMS()
        {
            SetPBUTestMode(false);
            UpdateBMSFlag = false;
            UpdateEvent?.Invoke(0, 0, UpdateState.UpdateCompleted);
            ERRORCount = 0;
            BagRetryTimer.Stop();
        }
        /// <summary>
        /// Success is judged by Model, not FW. The method polls for up to 1 s and returns the
        /// object either way.
        /// </summary>
        public async Task<MotorInfo> GetHMIInfo()
        {
            HMIInfo = new MotorInfo();
            SerialPortService.SendMessage(new SerialPortMessage(nameof(查询HMI版本信息), MessageDatas.查询HMI版本信息));
            for (int i = 0; i < 10; i++)
            {
                await Task.Delay(100);
                if (!string.IsNullOrEmpty(HMIInfo.Model)) return HMIInfo;
            }
            return HMIInfo;
        }
        /// <summary>
        /// 读取HMI用户设置
        /// </summary>
        /// <returns></returns>
        public async Task<Hmi_OBC_UserInfo> GetHMIUserConfig()
        {
            // Shares Hmi_OBC_UserInfo with GetOBCUserInfo, so a result cannot be told apart by
            // source. It waits up to 1 s.
            Hmi_OBC_UserInfo = null;
            SerialPortService.SendMessage(new SerialPortMessage(nameof(查询HMI用户参数默认配置), MessageDatas.查询HMI用户参数默认配置));
            for (int i = 0; i < 10; i++)
            {
                await Task.Delay(100);
                if (Hmi_OBC_UserInfo != null)
                    return Hmi_OBC_UserInfo;
            }
            return Hmi_OBC_UserInfo;
        }

        /// <summary>
        /// 设置HMI默认值
        /// </summary>
        /// <param name="info"></param>
        /// <returns></returns>
        public async Task<bool> SetHMIUserConfig(Hmi_OBC_UserInfo info)
        {
            // Waits a fixed 300 ms (3 × 100 ms) and then reads AckFlag.
            AckFlag = false;
            SerialPortService.SendMessage(new SerialPortMessage(nameof(写入HMI用户参数默认配置), MessageDatas.写入HMI用户参数默认配置(info.GetBytes())));
            for (int i = 0; i < 3; i++)
                await Task.Delay(100);
            return AckFlag;
        }

        /// <summary>
        /// Sends the raw bytes up to three times, with 300 ms after each send, and returns true at
        /// the first AckFlag.
        /// </summary>
        public async Task<bool> SendCustomData(byte[] data)
        {
            AckFlag = false;

            for (int i = 0; i < 3; i++)
            {
                // SendBytes runs on a thread-pool thread, and its return value has no effect on
                // the result; only AckFlag does.
                await Task.Run(() => { return SerialPortService.SendBytes(data); });
                await Task.Delay(300);
                if (AckFlag)
                    return true;
            }
            return false;
        }

        /// <summary>
        /// Requires UpdateHMI to have loaded UpdateFile. BagNum is reset before the start command,
        /// and then the retry timer starts.
        /// </summary>
        public void SendHMIReadyUpdate()
        {
            BagNum = 1;
            SerialPortService.SendMessage(new SerialPortMessage(nameof(HMI升级指令), MessageDatas.HMI升级指令(UpdateFile.Count)));
            BagRetryTimer.Start();
        }

        /// <summary>
        /// 发送HMI升级数据包
        /// </summary>
        public void SendHMIUpdateBag()
        {
            // End handling matches the BMS path: three end messages 500 ms apart, blocking the
            // calling thread, then CompleteUpdateHMI.
            if (UpdateFile.Bags < BagNum)
            {
                for (int i = 0; i < 3; i++)
                {
                    System.Threading.Thread.Sleep(500);
                    SerialPortService.SendMessage(new SerialPortMessage(nameof(HMI升级结束), MessageDatas.HMI升级结束));
                }
                CompleteUpdateHMI();
                return;
            }
            List<byte> buffer = UpdateFile[BagNum];
            UpdateEvent?.Invoke(BagNum, UpdateFile.Bags, UpdateState.Updating);
            SerialPortService.SendMessage(new SerialPortMessage($"{nameof(HMI升级数据包)}" + $"包号:{BagNum},个数:{UpdateFile.Bags}", MessageDatas.HMI升级数据包(BagNum, UpdateFile.Bags, buffer)));
        }

        /// <summary>
        /// Enters only PBU test mode, with a 100 ms blocking pause, before loading the file and
        /// resetting the HMI.
        /// </summary>
        public void UpdateHMI(byte[] file)
        {
            SetPBUTestMode(true);
            System.Threading.Thread.Sleep(100);
            UpdateFile = new UpdateFile(file.ToList());
            UpdateHMIFlag = true;
            SerialPortService.SendMessage(new SerialPortMessage(nameof(HMI复位指令), MessageDatas.HMI复位指令));
            UpdateEvent?.Invoke(0, 0, UpdateState.WaitForBoot);
        }
        /// <summary>
        /// Same clean-up as the other Complete* methods; it stops the retry timer.
        /// </summary>
        public void CompleteUpdateHMI()
        {
            SetPBUTestMode(false);
            UpdateHMIFlag = false;
            UpdateEvent?.Invoke(0, 0, UpdateState.UpdateCompleted);
            ERRORCount = 0;
            BagRetryTimer.Stop();
        }

        public void SetHMITestMode(bool enter)
        {
            SerialPortService.SendMessage(new SerialPortMessage(nameof(屏幕测试模式), MessageDatas.屏幕测试模式(enter)));
        }

        #endregion
        #endregion

        /// <summary>
        /// Clears all four update flags, leaves both test modes and stops the timer. It raises no
        /// UpdateEvent and does not reset ERRORCount.
        /// </summary>
        public void CancelUpdate()
        {
            UpdateBMSFlag = UpdateMCFlag = UpdateHMIFlag = UpdatePBUFlag = false;
            SetPBUTestMode(false);
            SetHMITestMode(false);
            BagRetryTimer.Stop();
        }
        /// <summary>
        /// Counts a failure and resends the current BagNum for the target matching Can_ID. It does
        /// not check the update flags, and an unmatched Can_ID only adds to the count.
        /// </summary>
        public void UpdateFailed(int Can_ID)
        {

            ERRORCount++;
            // Allows ten resends. The eleventh failure, where ERRORCount goes from 10 to 11,
            // reports UpdateFailed and runs the same clean-up as CancelUpdate, with the count
            // reset.
            if (ERRORCount > 10)
            {
                UpdateEvent?.Invoke(0, 0, UpdateState.UpdateFailed);
                ERRORCount = 0;
                UpdateBMSFlag = UpdateMCFlag = UpdateHMIFlag = UpdatePBUFlag = false;
                SetPBUTestMode(false);
                SetHMITestMode(false);
                BagRetryTimer.Stop();
                return;
            }
            // Each ID is tested on its own: 1813 goes to the MC send, 1845 to the PBU send, 1861
            // to the HMI send and 1829 to the BMS send.
            if (Can_ID == 1813)
            {
                SendMCUpdateBag();
            }
            if (Can_ID == 1845)
            {
                SendPBUUpdateBag();
            }
            if (Can_ID == 1861)
            {
                SendHMIUpdateBag();
            }
            if (Can_ID == 1829)
            {
                SendBMSUpdateBag();
            }
        }
    }
}
