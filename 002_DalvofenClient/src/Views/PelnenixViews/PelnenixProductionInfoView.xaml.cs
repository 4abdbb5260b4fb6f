using System;
using System.Windows;
using System.Windows.Controls;
using Autofac;
using CommonSerivces;
using CommonService;
using Dalvofen.Client.Controls;
using SerialPortNameSpace.Models;
using SerialPortServiceNameSpace;

namespace Dalvofen.Client.Views.PelnenixViews
{
    /// <summary>
    /// Production record: reads the motor, display and battery identity, takes the frame number
    /// and bike model and binds them for the technician's company.
    /// </summary>
    public partial class PelnenixProductionInfoView : UserControl
    {
        readonly SerialPortService SerialPortService = App.IOC.Resolve<SerialPortService>();
        MotorInfo motor, display, battery;

        public PelnenixProductionInfoView()
        {
            InitializeComponent();
            Loaded += async (s, e) =>
            {
                model_box.ItemsSource = await PelnenixService.GetPelnenixBikeModels();
                QueryClick(null, null);
            };
        }

        private async void QueryClick(object sender, RoutedEventArgs e)
        {
            MessageBoxEx.ShowAsync(Application.Current.Resources["LOADING"].ToString());
            motor = await SerialPortService.Functions.GetMotorInfo();
            display = await SerialPortService.Functions.GetHMIInfo();
            battery = await SerialPortService.Functions.GetBSMInfo();
            MessageBoxEx.CloseAll();
            motor_text.Text = $"Motor: {motor.Model} {motor.SN} {motor.FW}";
            display_text.Text = $"Display: {display.Model} {display.SN} {display.FW}";
            battery_text.Text = $"Battery: {battery.Model} {battery.SN} {battery.FW}";
        }

        private async void BindClick(object sender, RoutedEventArgs e)
        {
            if (string.IsNullOrEmpty(frame_box.Text) || model_box.SelectedItem is not PelnenixModelReq model || string.IsNullOrEmpty(motor?.FW))
            {
                MessageBoxEx.Show(Application.Current.Resources["CHECK_INPUT_FILL_OUT"].ToString(), ShowType.Error);
                return;
            }
            var ok = await PelnenixService.PelnenixBindReq(LoginService.UserData.companyId, new PelnenixAddModelReq
            {
                companyId = LoginService.UserData.companyId,
                addTime = DateTime.Now,
                addUser = LoginService.UserData.userName,
                frameNumber = frame_box.Text,
                ebikeModel = model.ebikeModel,
                motorModel = motor.Model,
                motorSn = motor.SN,
                motorFirmwareVer = motor.FW,
                displayModel = display.Model,
                displaySn = display.SN,
                displayFirmwareVer = display.FW,
                bmsModelFirst = battery.Model,
                bmsSnFirst = battery.SN,
                bmsFirmwareVerFirst = battery.FW,
            });
            if (ok)
            {
                MessageBoxEx.Show(Application.Current.Resources["SUBMITED"].ToString(), ShowType.Success);
                frame_box.Text = string.Empty;
            }
            else
                MessageBoxEx.Show(Application.Current.Resources["LOGIN_CONNECT_ERROR"].ToString(), ShowType.Error);
        }

        private void BackClick(object sender, RoutedEventArgs e)
        {
            MainWindow.Back();
        }
    }
}
