/*
 * Holds the editable motor user configuration and moves it to and from the device through
 * SerialPortService.Functions. OnActive reads the configuration, keeps the returned object in
 * _MotorUserInfo and spreads its fields into clamped properties. WriteCommand packs those
 * properties back into the same object with SetValue and sends it with SetMCUserConfig. A loading
 * or writing message is shown during each serial call, and all message boxes are closed
 * afterwards.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Dalvofen.Client.Controls;
using SerialPortServiceNameSpace;
using SerialPortServiceNameSpace.Models;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Windows;
using Autofac;

namespace Dalvofen.Client.Views.Configuration
{
    public class MotorConfigurationViewModel : ObservableRecipient
    {
        public SerialPortService SerialPortService { get; }

        /// <summary>
        /// Filled by OnActive. WriteCommand updates this same object with SetValue before sending
        /// it, so a read must have succeeded before a write.
        /// </summary>
        private MotorUserInfo _MotorUserInfo;

        public MotorConfigurationViewModel(SerialPortService serialPortService)
        {
            SerialPortService = serialPortService;
            // Ten gains are collected in pairs per mode, assist first and then acceleration, in
            // the order ECO, NORMAL, SPORT, TURBO, SMART. Each gain passes through CorrectValue.
            // SetValue takes them as one positional list, so the order of these Add calls decides
            // which slot each gain fills.
            WriteCommand = new AsyncRelayCommand(
                async () =>
                {
                    var list = new List<int>();
                    list.Add(CorrectValue(EcoAssis));
                    list.Add(CorrectValue(EcoAcce));
                    list.Add(CorrectValue(NomalAssis));
                    list.Add(CorrectValue(NomalAcce));
                    list.Add(CorrectValue(SportAssis));
                    list.Add(CorrectValue(SportAcce));
                    list.Add(CorrectValue(TurboAssis));
                    list.Add(CorrectValue(TurboAcce));
                    list.Add(CorrectValue(SmartAssis));
                    list.Add(CorrectValue(SmartAcce));
                    // BootMode is zero-based on this page, so 1 is added back to undo the -1 from
                    // OnActive. A read value of 2 shows as 1 and is written as 2 again.
                    _MotorUserInfo.SetValue(MaxSpeed,
                       BootMode + 1, TirePerimeter, AdjustmentValueOfTire, list);
                    // ShowAsync is not awaited, so the message stays up while the serial write
                    // runs. CloseAll removes it once SetMCUserConfig returns.
                    MessageBoxEx.ShowAsync(Application.Current.Resources["WRITING"].ToString());
                    var result = await serialPortService.Functions.SetMCUserConfig(_MotorUserInfo);
                    MessageBoxEx.CloseAll();
                    if (result)
                    {
                        MessageBoxEx.Show(Application.Current.Resources["CHANGE_SUCCESS"].ToString(),
                            ShowType.Success);
                    }
                    else
                    {
                        // A false result from SetMCUserConfig is reported to the user as a
                        // time-out.
                        MessageBoxEx.Show("time out", ShowType.Error);
                    }


                }, () =>
                {
                    // Writing is allowed only while Model holds text, which the page copies from
                    // the MotorInfo it was opened with.
                    return !string.IsNullOrEmpty(Model);
                });
        }

        private string _model;

        public string Model
        {
            get { return _model; }
            set
            {
                SetProperty(ref _model, value);
                // Raising CanExecuteChanged here makes controls bound to WriteCommand enable or
                // disable as soon as Model changes.
                WriteCommand.NotifyCanExecuteChanged();
            }
        }

        private string _fw;

        public string FW
        {
            get { return _fw; }
            set { SetProperty(ref _fw, value); }
        }

        private string _customerID;

        public string CustomerID
        {
            get { return _customerID; }
            set { SetProperty(ref _customerID, value); }
        }

        private string _sn;

        public string SN
        {
            get { return _sn; }
            set { SetProperty(ref _sn, value); }
        }

        private int _maxSpeed;

        public int MaxSpeed
        {
            get { return _maxSpeed; }
            set
            {
                // Clamped to 0..60 before it is stored, so a typed 75 is shown and saved as 60.
                if (value > 60)
                {
                    value = 60;
                }

                if (value < 0)
                {
                    value = 0;
                }

                SetProperty(ref _maxSpeed, value);
            }
        }

        private int _bootMode;

        public int BootMode
        {
            get { return _bootMode; }
            set { SetProperty(ref _bootMode, value); }
        }

        private int _tirePerimeter;

        public int TirePerimeter
        {
            get { return _tirePerimeter; }
            set
            {
                // Clamped to 0..255, so 300 becomes 255.
                if (value > 255)
                {
                    value = 255;
                }

                if (value < 0)
                {
                    value = 0;
                }

                SetProperty(ref _tirePerimeter, value);
            }
        }

        private int _adjustmentValueOfTire;

        public int AdjustmentValueOfTire
        {
            get { return _adjustmentValueOfTire; }
            set
            {
                // Clamped to -10..10. OnActive passes in a signed value, so device bytes above 127
                // arrive here as negatives before clamping.
                if (value > 10)
                {
                    value = 10;
                }

                if (value < -10)
                {
                    value = -10;
                }

                SetProperty(ref _adjustmentValueOfTire, value);
            }
        }

        private int _ecoAssis;

        public int EcoAssis
        {
            get { return _ecoAssis; }
            set { SetProperty(ref _ecoAssis, value); }
        }

        private int _ecoAcce;

        public int EcoAcce
        {
            get { return _ecoAcce; }
            set { SetProperty(ref _ecoAcce, value); }
        }

        private int _nomalAssis;

        public int NomalAssis
        {
            get { return _nomalAssis; }
            set { SetProperty(ref _nomalAssis, value); }
        }

        private int _nomalAcce;

        public int NomalAcce
        {
            get { return _nomalAcce; }
            set { SetProperty(ref _nomalAcce, value); }
        }

        private int _sportAssis;

        public int SportAssis
        {
            get { return _sportAssis; }
            set { SetProperty(ref _sportAssis, value); }
        }

        private int _sportAcce;

        public int SportAcce
        {
            get { return _sportAcce; }
            set { SetProperty(ref _sportAcce, value); }
        }

        private int _turboAssis;

        public int TurboAssis
        {
            get { return _turboAssis; }
            set { SetProperty(ref _turboAssis, value); }
        }

        private int _turboAcce;

        public int TurboAcce
        {
            get { return _turboAcce; }
            set { SetProperty(ref _turboAcce, value); }
        }

        private int _smartAcce;

        public int SmartAcce
        {
            get { return _smartAcce; }
            set { SetProperty(ref _smartAcce, value); }
        }

        private int _smartAssis;

        public int SmartAssis
        {
            get { return _smartAssis; }
            set { SetProperty(ref _smartAssis, value); }
        }

        public AsyncRelayCommand QueryCommand
        {
            get
            {
                // Each read of this property returns a new command that reruns OnActive and
                // reloads every field from the device.
                return new AsyncRelayCommand(OnActive);
            }
        }

        public AsyncRelayCommand WriteCommand { get; set; }

        public async Task OnActive()
        {
            // Not awaited, so the loading message stays visible during GetMCUserConfig. CloseAll
            // removes it afterwards.
            MessageBoxEx.ShowAsync(Application.Current.Resources["LOADING"].ToString());
            var userInfo = await SerialPortService.Functions.GetMCUserConfig();
            MessageBoxEx.CloseAll();
            // A null result shows POWER_OFF_TIP and navigates back, leaving _MotorUserInfo and
            // every property unchanged.
            if (userInfo == null)
            {
                MessageBoxEx.Show(Application.Current.Resources["POWER_OFF_TIP"].ToString(),
                    ShowType.Error);
                MainWindow.Back();
                return;
            }

            _MotorUserInfo = userInfo;
            // Only the low seven bits are kept: 0xA3 (163) gives 0x23 (35). The setter then caps
            // any value above 60.
            MaxSpeed = userInfo.speedlimit & 0x7F;
            // Shifted to zero-based for the view. WriteCommand adds the 1 back.
            BootMode = userInfo.启动模式 - 1;
            TirePerimeter = userInfo.轮胎周长;
            // Cast through sbyte so the value is read as signed, for example 254 becomes -2,
            // before the -10..10 clamp in the setter.
            AdjustmentValueOfTire = (sbyte)userInfo.周长微调值;
            EcoAssis = userInfo.ECO助力比增益;
            EcoAcce = userInfo.ECO加速度增益;
            NomalAssis = userInfo.NORM助力比增益;
            NomalAcce = userInfo.NORM加速度增益;
            SportAssis = userInfo.SPORT助力比增益;
            SportAcce = userInfo.SPORT加速度增益;
            TurboAssis = userInfo.TURBO助力比增益;
            TurboAcce = userInfo.TURBO加速度增益;
            SmartAssis = userInfo.SMART助力比增益;
            SmartAcce = userInfo.SMART加速度增益;
        }

        /// <summary>
        /// Replaces exactly two gain values before writing: 80 becomes 75 and 120 becomes 125.
        /// Every other value, including neighbours such as 81 or 119, is returned unchanged.
        /// </summary>
        public int CorrectValue(int value)
        {
            if (value == 80)
            {
                return 75;
            }

            if (value == 120)
            {
                return 125;
            }

            return value;
        }
    }
}
