/*
 * Shows a battery's identity, design data, live readings and history as display strings. Live
 * readings come only from a handler on the service's BsmInfoEvent, which the constructor sets up
 * and which runs its updates on the UI dispatcher. OnActive clears the strings, requests identity
 * and asks twice for running info. Only once the battery has answered with a firmware version does
 * it fetch design and detail data. A battery that does not answer sends the view back, and
 * exceptions are logged.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using SerialPortServiceNameSpace;
using SerialPortServiceNameSpace.Models;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Dalvofen.Client.Views.Configuration
{
    public class BatteryInfoViewModel : ObservableRecipient
    {
        public BatteryInfoViewModel(SerialPortService serialPortService)
        {
            SerialPortService = serialPortService;
            // The handler is assigned with =, not added with +=, so it replaces whatever
            // BsmInfoEvent held. Each reading becomes text with its unit appended; for example, a
            // 电压 of 41500 gives "41500 mV".
            serialPortService.Functions.BsmInfoEvent = (info => {

                // Invoke runs the property updates synchronously on the UI dispatcher thread. When
                // App.Current or its Dispatcher is null, the whole update is skipped.
                App.Current?.Dispatcher?.Invoke(new Action(() =>
                {
                    Temp = info.电芯温度 + " ℃";
                    Full_Capcity = info.充满容量 + " mAh";
                    RealTimeVoltage = info.电压 + " mV";
                    BatteryLevel = info.剩余电量 + " %";
                    AvageCurrent = info.平均电流 + " mA";
                    RemainingCapcity = info.剩余容量 + " mAh";
                }));
            });
        }
        public SerialPortService SerialPortService { get; }
        private SerialPortServiceNameSpace.Models.Hmi_OBC_UserInfo Hmi_OBC_UserInfo;

        public AsyncRelayCommand QueryCommand =>new(OnActive);
        public AsyncRelayCommand WriteCommand { get; set; }
	
    private	string? model;
            public string? Model { 
            get => model;
      set => SetProperty(ref model, value);
        }
    private	string? sn;

        public string? SN
        {
            get => sn;
            set => SetProperty(ref sn, value);
        }
        private string? hw;

        public string? HW
        {
            get => hw;
            set => SetProperty(ref hw, value);
        }
        private string? fw;

        public string? FW
        {
            get => fw;
            set => SetProperty(ref fw, value);
        }
        private string? designCapcity;

        public string? DesignCapcity
        {
            get => designCapcity;
            set => SetProperty(ref designCapcity, value);
        }
        private string? design_voltage;

        public string? Design_Voltage
        {
            get => design_voltage;
            set => SetProperty(ref design_voltage, value);
        }
        private string? cell_model;

        public string? Cell_Model
        {
            get => cell_model;
            set => SetProperty(ref cell_model, value);
        }
        private string? full_capcity;

        public string? Full_Capcity
        {
            get => full_capcity;
            set => SetProperty(ref full_capcity, value);
        }
        private string? realTimeVoltage;

        public string? RealTimeVoltage
        {
            get => realTimeVoltage;
            set => SetProperty(ref realTimeVoltage, value);
        }
        private string? batteryLevel;

        public string? BatteryLevel
        {
            get => batteryLevel;
            set => SetProperty(ref batteryLevel, value);
        }
        private string? avageCurrent;

        public string? AvageCurrent
        {
            get => avageCurrent;
            set => SetProperty(ref avageCurrent, value);
        }
        private string? temp;

        public string? Temp
        {
            get => temp;
            set => SetProperty(ref temp, value);
        }
        private string? remainingCapcity;

        public string? RemainingCapcity
        {
            get => remainingCapcity;
            set => SetProperty(ref remainingCapcity, value);
        }
        private Dictionary<string, string>? historyInfo;

        public Dictionary<string, string>? HistoryInfo
        {
            get => historyInfo;
            set => SetProperty(ref historyInfo, value);
        }


        /// <summary>
        /// Runs the full read each time it is called. QueryCommand returns a new command bound to
        /// this method on every read of that property.
        /// </summary>
        public async Task OnActive()
        {
            try
            {

                // The chained assignment empties every text property before the query, so values
                // from an earlier device do not remain on screen. HistoryInfo is not in the chain
                // and keeps its last dictionary.
                Model = SN = HW = FW = DesignCapcity = Design_Voltage = Cell_Model = Full_Capcity = RealTimeVoltage = BatteryLevel = AvageCurrent = Temp = RemainingCapcity = String.Empty;
                // The loading box call is not awaited, so the queries below start while it is
                // open. Both branches and the catch close it with CloseAll.
                Controls.MessageBoxEx.ShowAsync(App.Current.Resources["LOADING"].ToString());

                // The identity answer is awaited first, and its FW decides below whether the
                // battery is treated as present.
                var info = await SerialPortService.Functions.GetBSMInfo();
                // Two running-info requests are sent, each after a 100 ms pause, without awaiting
                // any answer. Temp, voltage, level, current and both capacities are set in this
                // class only by the BsmInfoEvent handler.
                for (int i = 0; i < 2; i++)
                {
                    await Task.Delay(100);
                    SerialPortService.Functions.GetBSMRunningInfo();
                }


                // An empty or null FW means the battery did not answer, and control goes to the
                // power-off branch.
                if (!string.IsNullOrEmpty(info.FW))
                {
                    Model = info.Model;
                    HW = info.HW;
                    FW = info.FW;
                    SN = info.SN;
                    var designInfo = await SerialPortService.Functions.GetBSMDesignInfo();
                    // When design info is null, the three design fields stay empty from the reset.
                    // A Design_Voltage of 36 shows as "36 V".
                    if (designInfo != null)
                    {
                        DesignCapcity = designInfo.Design_Capcity + " mAh";
                        Design_Voltage = designInfo.Design_Voltage + " V";
                        Cell_Model = designInfo.Cell_Model;
                        
                    }
                    var detail = await SerialPortService.Functions.GetBsmDetailInfo();
                    // The history dictionary is looked up by its key as it stands. When the key is
                    // absent, HistoryInfo keeps its earlier value instead of being cleared.
                    var value = detail.GetValueOrDefault("电池历史信息");
                    if (value!=null)
                    {
                        HistoryInfo = value;
                    }
                    Controls.MessageBoxEx.CloseAll();
                }
                else
                {
                    Controls.MessageBoxEx.Show(App.Current.Resources["POWER_OFF_TIP"].ToString(), Controls.ShowType.Error);
                    Controls.MessageBoxEx.CloseAll();
                    // After the error message the view navigates back, since nothing could be
                    // read.
                    MainWindow.Back();
                }
            }
            catch (Exception ex)
            { Dalvofen.Core.Global.Log.Error("on active" + ex.ToString()); Controls.MessageBoxEx.CloseAll(); }
        }

    }
}
