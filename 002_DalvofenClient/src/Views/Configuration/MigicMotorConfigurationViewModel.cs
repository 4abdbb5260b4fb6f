/*
 * Holds a motor's identity and its editable user settings. OnActive reads the settings object from
 * the device, keeps it for writing and maps its fields into clamped properties. The write command
 * copies the properties back into that same object and sends it. Writing becomes possible only
 * after a read has stored a settings object.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Dalvofen.Client.Controls;
using SerialPortServiceNameSpace;
using SerialPortServiceNameSpace.Models;
using System;
using System.Threading.Tasks;
using System.Windows;

namespace Dalvofen.Client.Views.Configuration
{
    public class MigicMotorConfigurationViewModel : ObservableRecipient
    {
        public MigicMotorConfigurationViewModel(SerialPortService serialPortService)
        {
            SerialPortService = serialPortService;
            // The second lambda is the command's can-execute test. It becomes true only after
            // OnActive stores a settings object and raises NotifyCanExecuteChanged.
            WriteCommand = new AsyncRelayCommand(async () =>
            {
                // BootMode is shown one lower than the device value, so 1 is added back: device
                // mode 2 reads as 1 and is written as 2. The values are stored into the object
                // before the writing box opens.
                _MigicMotorInfo.SetValue(MaxSpeed,BootMode+1,TirePerimeter,AdjustmentValueOfTire);
                Controls.MessageBoxEx.ShowAsync(App.Current.Resources["WRITING"].ToString());
                var result =await serialPortService.Functions.SetMigicMCUserConfig(_MigicMotorInfo);
                Controls.MessageBoxEx.CloseAll();
                if (result)
                {
                    Controls.MessageBoxEx.Show(App.Current.Resources["CHANGE_SUCCESS"].ToString(), ShowType.Success);
                }
                else
                {
                    Controls.MessageBoxEx.Show("time out", ShowType.Error);
                }
            }, () => _MigicMotorInfo != null);
        }
        public SerialPortService SerialPortService { get; }
        private SerialPortServiceNameSpace.Models.MigicMotorInfo _MigicMotorInfo;
        string? _model;
        public string? Model { get => _model; set => SetProperty(ref _model, value); }

        string? _fw;
        public string? FW { get => _fw; set => SetProperty(ref _fw, value); }
        string? _customerID;
        public string? CustomerID { get => _customerID; set => SetProperty(ref _customerID, value); }
        string? _sn;
        public string? SN { get => _sn; set => SetProperty(ref _sn, value); }

        int _maxSpeed;
        public int MaxSpeed
        {
            get
            {
                return _maxSpeed;
            }
            set
            {
                // Values are clamped to 0..60 before storing, so an entry of 75 is kept as 60 and
                // -3 as 0. Values read from the device pass through the same clamp.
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
        public int BootMode { get => _bootMode; set => SetProperty(ref _bootMode, value); }
        int _tirePerimeter;
        public int TirePerimeter {
            get
            {
                return _tirePerimeter;
            }
            set
            {
                // Values are clamped to 0..255, the range of one unsigned byte, so 300 is stored
                // as 255.
                if (value> 255)
                {
                    value = 255;
                }
                if (value<0)
                {
                    value = 0;
                }
                SetProperty(ref _tirePerimeter, value);
            }
        }

        int _adjustmentValueOfTire;
        public int AdjustmentValueOfTire {
            get
            {
                return _adjustmentValueOfTire;
            }
            set
            {
                // Values are clamped to -10..10, so 12 becomes 10 and -15 becomes -10.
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


        int _ecoAssis;
        public int EcoAssis { get => _ecoAssis; set => SetProperty(ref _ecoAssis, value); }
        int _ecoAcce;
        public int EcoAcce { get => _ecoAcce; set => SetProperty(ref _ecoAcce, value); }
        int _nomalAssis;
        public int NomalAssis { get => _nomalAssis; set => SetProperty(ref _nomalAssis, value); }
        int _nomalAcce;
        public int NomalAcce { get => _nomalAcce; set => SetProperty(ref _nomalAcce, value); }
        int _sportAssis;
        public int SportAssis { get => _sportAssis; set => SetProperty(ref _sportAssis, value); }
        int _sportAcce;
        public int SportAcce { get => _sportAcce; set => SetProperty(ref _sportAcce, value); }
        int _turboAssis;
        public int TurboAssis { get => _turboAssis; set => SetProperty(ref _turboAssis, value); }
        int _turboAcce;
        public int TurboAcce { get => _turboAcce; set => SetProperty(ref _turboAcce, value); }
        int _smartAcce;
        public int SmartAcce { get => _smartAcce; set => SetProperty(ref _smartAcce, value); }
        int _smartAssis;
        public int SmartAssis { get => _smartAssis; set => SetProperty(ref _smartAssis, value); }

        public AsyncRelayCommand QueryCommand => new(OnActive);
        public AsyncRelayCommand WriteCommand { get; set; }


        /// <summary>
        /// This method does not touch the identity fields, which the code-behind sets before
        /// calling it. Exceptions from the read are not caught here.
        /// </summary>
        public async Task OnActive()
        {
            Controls.MessageBoxEx.ShowAsync(App.Current.Resources["LOADING"].ToString());
            var info = await SerialPortService.Functions.GetMigicMCUserConfig();
            // The loading box is closed before the result is checked, so the error message below
            // appears on its own.
            Controls.MessageBoxEx.CloseAll();
            // Null means the motor did not answer. The fields keep their previous values and no
            // object is stored for writing, so the write command stays disabled until a read.
            if (info == null)
            {
                Controls.MessageBoxEx.Show(App.Current.Resources["POWER_OFF_TIP"].ToString(), ShowType.Error);
                return;
            }
            _MigicMotorInfo = info;
            // This is raised right after the object is stored, so the write command re-checks its
            // can-execute test and becomes enabled.
            WriteCommand.NotifyCanExecuteChanged();
            MaxSpeed = info.助力最大限速;
            // Subtracting 1 matches the +1 added when writing.
            BootMode = info.启动模式 - 1;
            TirePerimeter = info.轮胎周长;
            // The cast keeps the low eight bits as a signed value, so 254 becomes -2 and 5 stays
            // 5. The setter then clamps the result to -10..10.
            AdjustmentValueOfTire =(sbyte)info.周长微调值;
        }
    }
}
