/*
 * Reads a meter's identity from the PBU and, from its model string, classifies the setup as PBU
 * only, PBU with HMI, or OBC. For the last two it also reads the user display settings into
 * editable integer properties and enables writing. The write command packs those properties back
 * into the stored settings object and sends it to the HMI or the OBC, according to MeterType. A
 * read that yields no usable data resets MeterType to PBU_ONLY, reports power off and navigates
 * back.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Dalvofen.Client.Controls;
using SerialPortNameSpace.Models;
using SerialPortServiceNameSpace;
using SerialPortServiceNameSpace.Models;
using System;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;

namespace Dalvofen.Client.Views.Configuration
{
    public class MeterConfigurationViewModel : ObservableRecipient
    {
        /// <summary>
        /// Holds the settings object from the last successful HMI or OBC read. WriteCommand edits
        /// it in place with SetValue and then sends it, so OnActive must have filled it first.
        /// </summary>
        private SerialPortServiceNameSpace.Models.Hmi_OBC_UserInfo Hmi_OBC_UserInfo;
        /// <summary>
        /// Starts as PBU_ONLY, and with that type the write command sends nothing.
        /// </summary>
        private MeterType meterType=MeterType.PBU_ONLY;
        private bool isWriteEnable;
        private string pbuModel;
        private string pbuSN;
        private string pbuFW;
        private string hmiModel;
        private string hmiSN;
        private string hmiFw;
        private int showRange;
        private int unit;
        private int bootMode;
        private int lightEnable;
        private int backgroundLight;
        private int showBattery;

        public MeterConfigurationViewModel(SerialPortService serialPortService)
        {
            SerialPortService = serialPortService;

            WriteCommand = new AsyncRelayCommand(async () =>
            {
                Controls.MessageBoxEx.ShowAsync(App.Current.Resources["WRITING"].ToString());
                // BackgroundLight is shown one lower than the device value, so 1 is added back. A
                // device level of 3 reads as 2 and is written as 3 again.
                Hmi_OBC_UserInfo.SetValue(ShowRange, Unit, BootMode, LightEnable, BackgroundLight + 1, ShowBattery) ;
                // When MeterType is PBU_ONLY, neither branch below runs, so isSuccess stays false
                // and the "time out" message appears.
                var isSuccess = false;
                if (meterType==MeterType.PBU_HMI)
                {
                    isSuccess =await SerialPortService.Functions.SetHMIUserConfig(Hmi_OBC_UserInfo);
                }
                if (meterType==MeterType.OBC)
                {
                    isSuccess = await SerialPortService.Functions.SetOBCUserConfig(Hmi_OBC_UserInfo);
                }
                Controls.MessageBoxEx.CloseAll();
                if (isSuccess)
                {
                    Controls.MessageBoxEx.Show(App.Current.Resources["CHANGE_SUCCESS"].ToString(), ShowType.Success);
                }
                else
                {
                    Controls.MessageBoxEx.Show("time out", ShowType.Error);
                }
            });
        }
        public SerialPortService SerialPortService { get; }

        public AsyncRelayCommand QueryCommand => new(OnActive);
        public AsyncRelayCommand WriteCommand { get; set; }


        public MeterType MeterType
        {
            get => meterType;
            set => SetProperty(ref meterType, value);
        }
        public bool IsWriteEnable
        {
            get => isWriteEnable;
            set => SetProperty(ref isWriteEnable, value);
        }
        public string PBUModel
        {
            get => pbuModel;
            set => SetProperty(ref pbuModel, value);
        }

        public string PbuSN
        {
            get => pbuSN;
            set => SetProperty(ref pbuSN, value);
        }

        public string PbuFW
        {
            get => pbuFW;
            set => SetProperty(ref pbuFW, value);
        }
        public string HmiModel
        {
            get => hmiModel;
            set => SetProperty(ref hmiModel, value);
        }
        public string HmiSN
        {
            get => hmiSN;
            set => SetProperty(ref hmiSN, value);
        }
        public string HmiFW
        {
            get => hmiFw;
            set => SetProperty(ref hmiFw, value);
        }


        public int ShowRange
        {
            get => showRange;
            set => SetProperty(ref showRange, value);
        }


        public int Unit
        {
            get => unit;
            set => SetProperty(ref unit, value);
        }

        public int BootMode
        {
            get => bootMode;
            set => SetProperty(ref bootMode, value);
        }
        public int LightEnable
        {
            get => lightEnable;
            set => SetProperty(ref lightEnable, value);
        }
        public int BackgroundLight
        {
            get => backgroundLight;
            set => SetProperty(ref backgroundLight, value);
        }
        public int ShowBattery
        {
            get => showBattery;
            set => SetProperty(ref showBattery, value);
        }
        public async Task OnActive()
        {
            try
            {
                // Only the identity strings are cleared. The integer settings keep their last
                // values until a new settings object is read.
                PBUModel = HmiModel = PbuFW = PbuSN = HmiSN = HmiFW = string.Empty;
                // Writing stays disabled for the whole read. It is re-enabled only when a settings
                // object comes back.
                IsWriteEnable = false;
                Controls.MessageBoxEx.ShowAsync(App.Current.Resources["LOADING"].ToString());
                MotorInfo info = await SerialPortService.Functions.GetPBUInfo();
                // Both FW and Model must be non-empty; otherwise control drops to the shared
                // failure block below.
                if (!string.IsNullOrEmpty(info.FW) && !string.IsNullOrEmpty(info.Model))
                {
                    MotorInfo hmiInfo = null;
                    // The model test ignores case through ToUpper and checks "CN" before "MK". For
                    // example, "xmk20" becomes "XMK20" and is PBU_HMI, while a model containing
                    // both "CN" and "MK" counts as PBU_ONLY. Any other model is treated as OBC.
                    if (info.Model.ToUpper().Contains("CN"))
                    {
                        // A PBU-only setup has no user settings to read, so this branch returns
                        // with writing still disabled.
                        MeterType = MeterType.PBU_ONLY;
                        PBUModel = info.Model;
                        PbuSN = info.SN;
                        PbuFW = info.FW;
                        Controls.MessageBoxEx.CloseAll();
                        return;
                    }
                    else if (info.Model.ToUpper().Contains("MK"))
                    {
                        MeterType = MeterType.PBU_HMI;
                        PBUModel = info.Model;
                        PbuSN = info.SN;
                        PbuFW = info.FW;
                        // A null HMI answer makes the member accesses below throw. The catch then
                        // logs the error and closes the box without navigating back.
                        hmiInfo = await SerialPortService.Functions.GetHMIInfo();
                        HmiModel = hmiInfo.Model;
                        HmiSN = hmiInfo.SN;
                        HmiFW = hmiInfo.FW;
                        // If this read returns null, the branch does not return. Control then
                        // reaches the failure block with the PBU and HMI identity strings already
                        // filled.
                        Hmi_OBC_UserInfo = await SerialPortService.Functions.GetHMIUserConfig();
                        if (Hmi_OBC_UserInfo != null)
                        {
                            ShowRange = Hmi_OBC_UserInfo.显示续航;
                            Unit = Hmi_OBC_UserInfo.显示单位;
                            BootMode = Hmi_OBC_UserInfo.启动模式设置;
                            LightEnable = Hmi_OBC_UserInfo.显示大灯图标;
                            // The device brightness is stored one lower here, and WriteCommand
                            // adds the 1 back.
                            BackgroundLight = Hmi_OBC_UserInfo.亮度等级 - 1;
                            ShowBattery = Hmi_OBC_UserInfo.显示电量百分比;
                            IsWriteEnable = true;
                            Controls.MessageBoxEx.CloseAll();
                            return;
                        }


                    }
                    else
                    {
                        MeterType = MeterType.OBC;
                        PBUModel = info.Model;
                        PbuSN = info.SN;
                        PbuFW = info.FW;
                        // The OBC settings read is mapped the same way as the HMI one, and on null
                        // it also falls through to the failure block.
                        Hmi_OBC_UserInfo = await SerialPortService.Functions.GetOBCUserInfo();
                        if (Hmi_OBC_UserInfo != null)
                        {
                            ShowRange = Hmi_OBC_UserInfo.显示续航;
                            Unit = Hmi_OBC_UserInfo.显示单位;
                            BootMode = Hmi_OBC_UserInfo.启动模式设置;
                            LightEnable = Hmi_OBC_UserInfo.显示大灯图标;
                            BackgroundLight = Hmi_OBC_UserInfo.亮度等级 - 1;
                            ShowBattery = Hmi_OBC_UserInfo.显示电量百分比;
                            IsWriteEnable = true;
                            Controls.MessageBoxEx.CloseAll();
                            return;
                        }
                    }
                }
                // Shared failure path, reached when identity is incomplete or a settings read
                // returned null. MeterType returns to PBU_ONLY before the error message and the
                // navigation back.
                MeterType = MeterType.PBU_ONLY;
                Controls.MessageBoxEx.Show(App.Current.Resources["POWER_OFF_TIP"].ToString(), ShowType.Error);
                Controls.MessageBoxEx.CloseAll();
                MainWindow.Back();
            }
            catch (Exception ex)
            {
                Dalvofen.Core.Global.Log.Error("on active" + ex.ToString());
                Controls.MessageBoxEx.CloseAll();
            }
        }
    }
}
