/*
 * Shows the connected device's identity and usage readings and sends a few direct commands over
 * the shared SerialPortService. QueryInfo clears every reading and sets QueryEnable false. It then
 * awaits the motor, running, cycling-history, PBU and HMI requests one after another, copies each
 * non-null result into bound properties, and sets QueryEnable true again. Writing SystemSwitch
 * sends a switch message at once. While SimulateDisplay has the one-second timer enabled, a fixed
 * display status frame goes out on each tick. UserType follows UserTypeMessage broadcasts, and
 * Disposed clears the readings and sets the user back to Guest.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using CommunityToolkit.Mvvm.Messaging;
using Dalvofen.Client.Views;
using Dalvofen.Core;
using Dalvofen.Core.Models;
using SerialPortNameSpace.Models;
using SerialPortServiceNameSpace;
using System;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Threading.Tasks;

namespace Dalvofen.Client
{
    public class MainWindowViewModel : ObservableRecipient
    {
        public string Title => "DalvofenClient";
        private bool _systemSwitch;
        /// <summary>
        /// The setter calls TurnSystemSwitch whatever SetProperty returns, so a binding that writes
        /// the same value again still sends a switch message.
        /// </summary>
        public bool SystemSwitch
        {
            get => _systemSwitch;
            set
            {
                SetProperty(ref _systemSwitch, value);
                TurnSystemSwitch(value);
            }
        }

        private string _model;
        public string Model { get => _model; set => SetProperty(ref _model, value); }

        private string _fw;
        public string FW { get => _fw; set => SetProperty(ref _fw, value); }

        private string _hw;
        public string HW { get => _hw; set => SetProperty(ref _hw, value); }

        private string _sn;
        public string SN { get => _sn; set => SetProperty(ref _sn, value); }

        private string _hmiModel;
        public string HMIModel { get => _hmiModel; set => SetProperty(ref _hmiModel, value); }

        private string _hmiFW;
        public string HMIFW { get => _hmiFW; set => SetProperty(ref _hmiFW, value); }

        private string _pbuModel;
        public string PBUModel { get => _pbuModel; set => SetProperty(ref _pbuModel, value); }

        private string _pbuFW;
        public string PBUFW { get => _pbuFW; set => SetProperty(ref _pbuFW, value); }

        private string pbuSN;
        public string PBUSN { get => pbuSN; set => SetProperty(ref pbuSN, value); }

        private MotorType motorType;
        public MotorType MotorType { get => motorType; set => SetProperty(ref motorType, value); }

        private string odoMile;
        /// <summary>
        /// The getter formats the stored raw text for display. An empty or null value shows
        /// "-----", otherwise the unit is appended, so "123.4" shows as "123.4 km". OdoTime,
        /// Battery and ProductDate follow the same pattern, and ProductDate adds no unit.
        /// </summary>
        public string OdoMile
        {
            get
            {
                if (string.IsNullOrEmpty(odoMile)) return "-----";
                return odoMile + " km";
            }
            set => SetProperty(ref odoMile, value);
        }

        private string odoTime;
        public string OdoTime
        {
            get
            {
                if (string.IsNullOrEmpty(odoTime)) return "-----";
                return odoTime + " min";
            }
            set => SetProperty(ref odoTime, value);
        }

        private string battery;
        public string Battery
        {
            get
            {
                if (string.IsNullOrEmpty(battery)) return "-----";
                return battery + " %";
            }
            set => SetProperty(ref battery, value);
        }

        private string productDate;
        public string ProductDate
        {
            get
            {
                if (string.IsNullOrEmpty(productDate)) return "-----";
                return productDate;
            }
            set => SetProperty(ref productDate, value);
        }

        private UserType userType;
        public UserType UserType { get => userType; set => SetProperty(ref userType, value); }

        private bool _queryEnable = true;
        public bool QueryEnable
        {
            get => _queryEnable; set => SetProperty(ref _queryEnable, value);
        }
        public AsyncRelayCommand QueryCommand => new(QueryInfo);

        public string Version => string.Join('.',
                                             Assembly.GetExecutingAssembly()
                                             .GetName().Version.ToString()
                                             .Split('.').ToList().GetRange(0, 3));

        public MainWindowViewModel(SerialPortService serialPort)
        {
            SerialPort = serialPort;
            // The weak-reference messenger holds this recipient weakly, so registering does not
            // keep the view model alive. Each UserTypeMessage replaces UserType with the value it
            // carries.
            WeakReferenceMessenger.Default.Register<UserTypeMessage>(this, (r, m) =>
            {
                UserType = m.Value;
            });
            // The handler is attached once here. A System.Timers.Timer starts disabled, so no
            // frame is sent until SimulateDisplay(true) is called.
            displayTimer.Elapsed += Timer_Elapsed;
        }

        /// <summary>
        /// While the display is simulated, the display's status goes to the button unit every
        /// second, as a display would send it.
        /// </summary>
        readonly System.Timers.Timer displayTimer = new System.Timers.Timer(1000);

        public void SimulateDisplay(bool on) => displayTimer.Enabled = on;

        private async void Timer_Elapsed(object sender, System.Timers.ElapsedEventArgs e)
        {
            // The status text is padded to 32 characters, ASCII-encoded, and sent after the
            // six-byte head, giving a 38-byte frame on each tick.
            var statusMessage = "DPMA000001V3.2408/200824FI65347".PadRight(32);
            var statusBuffer = Encoding.ASCII.GetBytes(statusMessage);
            var messageHead = new byte[] { 0x07, 0x53, 0x16, 0x22, 0x68, 0x20 };

            var dataBuffer = messageHead.Concat(statusBuffer);
            await SerialPort.SendMessage(new SerialPortMessage(dataBuffer.ToArray()));
        }

        public SerialPortService SerialPort { get; }

        public void TurnSystemSwitch(bool on_off)
        {
            // Sends the message labelled "系统开关" with the payload built by MessageDatas.系统开关 for
            // the requested state. The returned task is not awaited, so the SystemSwitch setter
            // returns without waiting for the send.
            this.SerialPort.SendMessage(new SerialPortMessage("系统开关", MessageDatas.系统开关(on_off)));
        }

        /// <summary>
        /// 查询电机信息
        /// </summary>
        /// <returns></returns>
        public async Task QueryInfo()
        {
            // Clearing first means that when a later request returns null, its fields show empty
            // placeholders rather than values left from an earlier query.
            Clear();
            QueryEnable = false;

            var motorInfo = await SerialPort.Functions.GetMotorInfo();

            Model = motorInfo.Model;
            SN = motorInfo.SN;
            HW = motorInfo.HW;
            FW = motorInfo.FW;

            // The requests run strictly in sequence. Each reading after the motor info is copied
            // only when its result is non-null, so a missing unit leaves just its own fields
            // blank.
            var motorRunningInfo = await SerialPort.Functions.GetMotorRunningInfo(false);
            if (motorRunningInfo != null)
            {
                Battery = motorRunningInfo.剩余电量.ToString();
            }

            var cyclingHistory = await SerialPort.Functions.GetMotorCyclingHistory();
            if (cyclingHistory != null)
            {
                // The raw ODO里程 is divided by ten and shown with one decimal place: 1234 becomes
                // "123.4", which OdoMile displays as "123.4 km".
                OdoMile = (cyclingHistory.ODO里程 / 10d).ToString("0.0");
                OdoTime = cyclingHistory.ODO时间.ToString();
            }

            var pbuInfo = await SerialPort.Functions.GetPBUInfo();
            if (pbuInfo != null)
            {
                PBUModel = pbuInfo.Model;
                PBUFW = pbuInfo.FW;
                PBUSN = pbuInfo.SN;
            }

            var hmiInfo = await SerialPort.Functions.GetHMIInfo();
            if (hmiInfo != null)
            {
                HMIModel = hmiInfo.Model;
                HMIFW = hmiInfo.FW;
            }
            // PBU test mode is set off after all reads and before querying is enabled again.
            SerialPort.Functions.SetPBUTestMode(false);
            QueryEnable = true;
        }

        private void Clear()
        {
            Model = string.Empty;
            SN = string.Empty;
            HW = string.Empty;
            FW = string.Empty;
            PBUModel = string.Empty;
            HMIModel = string.Empty;
            HMIFW = string.Empty;
            PBUFW = string.Empty;
            PBUSN = string.Empty;
            // Both targets are set to empty through a chained assignment, so their getters show
            // "-----".
            ProductDate = Battery = string.Empty;
            OdoMile = OdoTime = string.Empty;
        }

        /// <summary>
        /// Resetting UserType to Guest as well as clearing the readings returns the view to its
        /// logged-out state.
        /// </summary>
        internal void Disposed()
        {
            Clear();
            UserType = UserType.Guest;
        }
    }
}
