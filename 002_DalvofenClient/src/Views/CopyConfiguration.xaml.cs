/*
 * Runs a step-by-step wizard that copies a stored motor configuration onto the connected
 * controller. submitClick fetches the configuration for a typed serial number and parses it into
 * info. nextclick uses info to find firmware and downloads it into file. The update button flashes
 * file over the serial port service and follows progress through UpdateEvent. writeClick writes
 * the three parts of info to the controller and then posts a change record built from info and
 * newMotorInfo, so submitClick must succeed before the later steps.
 */
using CommonSerivces;
using System.Net.Http;
using System.Windows;
using System.Windows.Controls;
using SerialPortNameSpace;
using SerialPortServiceNameSpace;
using System;
using Microsoft.Win32;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System.Net;
using System.Threading.Tasks;
using Dalvofen.Client.Controls;
using System.Text;
using Dalvofen.Core.Models;
using HandyControl.Data;
using HandyControl.Controls;
using Autofac;

namespace Dalvofen.Client.Views
{
    /// <summary>
    /// CopyConfiguration.xaml 的交互逻辑
    /// </summary>
    public partial class CopyConfiguration: UserControl
    {
        /// <summary>
        /// Parsed configuration. It is set only when submitClick succeeds and is read by nextclick,
        /// writeClick and SendLogtoServer.
        /// </summary>
        private ConfigurationCopyModel info;
        /// <summary>
        /// Firmware bytes downloaded by nextclick and handed to UpdateMC when the update button is
        /// clicked.
        /// </summary>
        byte[] file;

        SerialPortService SerialPortService { get; set; }


        /// <summary>
        /// Details of the connected motor, used as the "new" side of the change record. It stays a
        /// default instance until GetMotorInfo returns.
        /// </summary>
        SerialPortNameSpace.Models.MotorInfo newMotorInfo = new SerialPortNameSpace.Models.MotorInfo();
        public CopyConfiguration()
        {
            InitializeComponent();
            SerialPortService = App.IOC.Resolve<SerialPortService>();

            // Starts flashing, swaps the button for the waiting panel and subscribes to progress.
            // Every exit path (completion, back, cancel) unsubscribes, so repeated clicks do not
            // stack handlers.
            BeforeUpdateView.Click += (s, e) =>
            {
                SerialPortService.Functions.UpdateMC(file);
                (s as FrameworkElement).Visibility = Visibility.Hidden;
                WaitForUpdatingView.Visibility = Visibility.Visible;
                AnimateView();
                SerialPortService.Functions.UpdateEvent += Functions_UpdateEvent1;

            };
            Loaded += CopyConfiguration_Loaded;
        }


        private async void CopyConfiguration_Loaded(object sender, RoutedEventArgs e)
        {
           // WPF can raise Loaded again when the control re-enters the visual tree, which
           // refreshes this value.
           newMotorInfo=  await SerialPortService.Functions.GetMotorInfo();

        }



        private void Functions_UpdateEvent1(int arg1, int arg2, Core.Models.UpdateState arg3)
        {
            // The handler changes controls, so the work runs through the UI dispatcher. Invoke
            // blocks the caller until the work finishes.
            base.Dispatcher.Invoke(() =>
            {
                if (arg3 == Core.Models.UpdateState.Updating)
                {
                    UpdatingView.Visibility = Visibility.Visible;
                    BeforeUpdateView.Visibility = Visibility.Hidden;
                    WaitForUpdatingView.Visibility = Visibility.Hidden;
                    // Converts done/total to a percentage, e.g. 30 of 120 gives 25. The double
                    // cast avoids integer division (30/120 would be 0), and a total of 0 yields
                    // infinity or NaN.
                    progress.Value = (double)arg1 / arg2 * 100;
                }
                if (arg3 == Core.Models.UpdateState.UpdateCompleted)
                {
                    UpdatingView.Visibility = Visibility.Hidden;
                    // Unsubscribes on completion so later events from the service no longer drive
                    // these panels. The wizard then moves to the write step.
                    SerialPortService.Functions.UpdateEvent -= Functions_UpdateEvent1;
                    SetStep(step4);
                }
            });

        }
        /// <summary>
        /// Sets the slide direction, then toggles Visibility from Hidden to Visible, which is what
        /// replays the transition on tran.
        /// </summary>
        void AnimateView(bool back = false)
        {
            if (back)
            {
                tran.TransitionMode = TransitionMode.Right2Left;
            }
            else
            {
                tran.TransitionMode = TransitionMode.Left2Right;
            }
            tran.Visibility = Visibility.Hidden;
            tran.Visibility = Visibility.Visible;
        }

        private async void submitClick(object sender, RoutedEventArgs e)
        {
           
            // Rejects empty or whitespace-only input. The query below still sends the untrimmed
            // text.
            if (string.IsNullOrEmpty(sn_box.Text.Trim()))
            {
                MessageBoxEx.Show(Application.Current.Resources["CHECK_INPUT_FILL_OUT"].ToString(), ShowType.Error);
                return;
            }
            MessageBoxEx.ShowAsync(Application.Current.Resources["LOADING"].ToString());
            try
            {
                using var client = new HttpClient();
                // Only a 404 is treated as "no configuration". Other statuses fall through to
                // parsing, where a body that is not a JSON object makes JObject.Parse throw into
                // the catch.
                var response = await client.GetAsync("https://api.vendor-service.example:924/api/queryconfig?sn=" + sn_box.Text);
                if (response.StatusCode == HttpStatusCode.NotFound)
                {
                
                    MessageBoxEx.Show(Application.Current.Resources["CONFIGURATION_FILE_NOT_FOUND"].ToString(), ShowType.Error);
                    return;
                }
                MessageBoxEx.CloseAll();
                // If the "configstr" key is absent, the placeholder text is passed to Generate
                // instead.
                string data = (JObject.Parse(await response.Content.ReadAsStringAsync())["configstr"])?.ToString() ?? "Data Error";
                // A failure leaves any earlier info in place.
                info = ConfigurationCopyModel.Generate(data);
            }
            catch (Exception)
            {

                MessageBoxEx.Show(Application.Current.Resources["CONFIGURATION_ERROR"].ToString(), ShowType.Error);
                return;
            }


          
            SetStep(step2);
        }

        /// <summary>
        /// Clears all five items and selects one. StepIndex is read from the item's Tag, so each
        /// Tag must be an integer string or int.Parse throws.
        /// </summary>
        void SetStep(StepBarItem step)
        {
            this.step1.IsSelected = this.step2.IsSelected = this.step3.IsSelected = this.step4.IsSelected = this.step5.IsSelected = false;
            step.IsSelected = true;
            this.step.StepIndex = int.Parse(step.Tag.ToString());
            AnimateView();
        }

        private void Functions_UpdateEvent(int arg1, int arg2, Core.Models.UpdateState arg3)
        {

        }

        /// <summary>
        /// Resets the update panels and drops the progress subscription, then moves back one stage.
        /// Steps 3 and 4 both return to step 2, step 5 returns to step 4, and step 1 leaves the
        /// view.
        /// </summary>
        private void backClick(object sender, RoutedEventArgs e)
        {
            BeforeUpdateView.Visibility = Visibility.Visible;
            WaitForUpdatingView.Visibility = UpdatingView.Visibility = Visibility.Hidden;
         
            SerialPortService.Functions.UpdateEvent -= Functions_UpdateEvent1;
            if (step1.IsSelected)
            {
                MainWindow.Back();
            }
            else if (step2.IsSelected)
            {
                SetStep(step1);
            }
            else if (step3.IsSelected)
            {
                SetStep(step2);
            }
            else if (step4.IsSelected)
            {
                SetStep(step2);
            }
            else if (step5.IsSelected)
            {
                SetStep(step4);
            }


        }
        /// <summary>
        /// Runs the three writes in sequence, and each runs even if an earlier one returned false.
        /// Success needs all three to return true; otherwise the wizard stays on the current step.
        /// </summary>
        private async void writeClick(object sender, RoutedEventArgs e)
        {
            MessageBoxEx.ShowAsync(Application.Current.Resources["LOADING"].ToString());
            var res = await SerialPortService.Functions.SetMCUserConfig(info.MotorUserInfo);
            var res2 = await SerialPortService.Functions.SetMCUserConfig2(info.MotorUserInfoTwo);
            var res3 = await SerialPortService.Functions.SetMCParams(info.MotorParams.ToArray());
            if (res && res2 && res3)
            {
                SetStep(step5);
                // SendLogtoServer catches its own errors, so a failed post still ends with the
                // success message.
                await SendLogtoServer();
                MessageBoxEx.Show(Application.Current.Resources["CHANGE_SUCCESS"].ToString(), ShowType.Success);
                MainWindow.Back();
                return;
            }
            MessageBoxEx.Show(Application.Current.Resources["POWER_OFF_TIP"].ToString(), ShowType.Error);

        }

        private async void nextclick(object sender, RoutedEventArgs e)
        {
            // A null result means no newer firmware, so flashing is skipped and the wizard goes
            // straight to the write step. Only the first returned entry is used.
            var firmware = new FirmwaresService().GetFirmwares(info.Model, info.CustomerID, info.BikeID);
            if (firmware == null)
            {
                MessageBoxEx.Show(Application.Current.Resources["LATEST_VERSION"].ToString(), ShowType.Success);
                SetStep(step4);
                return;
            }
            try
            {
                using var client = new HttpClient();
                // If the download fails, the wizard stays on step 2 and file keeps its previous
                // value.
                file = await client.GetByteArrayAsync(firmware[0].firmwareUrl);
            }
            catch (Exception ex)
            {
                Core.Global.Log.Error(ex.ToString());
                MessageBoxEx.Show(Application.Current.Resources["LOGIN_CONNECT_ERROR"].ToString(), ShowType.Error);
                return;
            }
            SetStep(step3);
        }

        private void cancelClick(object sender, RoutedEventArgs e)
        {
            WaitForUpdatingView.Visibility = Visibility.Hidden;
            UpdatingView.Visibility = Visibility.Hidden;
            BeforeUpdateView.Visibility = Visibility.Visible;
            // Removing the handler after the cancel request stops late progress events from
            // reshowing the updating panel.
            SerialPortService.Functions.CancelUpdate();
            SerialPortService.Functions.UpdateEvent -= Functions_UpdateEvent1;
        }
        /// <summary>
        /// Builds and posts a change record. An old SN of "A1" and new CustomerID 12 with BikeID 3
        /// give oldSN "A1" and newCustomizationInfo "12-3". The order number is optional and stays
        /// empty if the lookup fails.
        /// </summary>
        private async Task SendLogtoServer()
        {
            try
            {
                HttpClient client = new HttpClient();
                string? Order = "";
                var orderResponse = await client.GetAsync("https://api.vendor-service.example:924/api/orderquery?sn=" + info.SN);
                if (orderResponse.IsSuccessStatusCode)
                {
                    var json = await orderResponse.Content.ReadAsStringAsync();
                    // A missing "order" key makes ToString throw. The catch below logs it, and the
                    // record is not posted.
                    Order = (JObject.Parse(json)["order"]).ToString();
                }
                string content = JsonConvert.SerializeObject(new ChangeMotorInfo()
                {
                    userId = LoginService.UserID.ToString(),
                    oldSN = sn_box.Text,
                    oldModel = info.Model,
                    newSN = newMotorInfo.SN,
                    newSoftwareVersion = newMotorInfo.FW,
                    newCustomizationInfo = newMotorInfo.CustomerID + "-" + newMotorInfo.BikeID,
                    orderNumber = Order
                });
                // The header is added after the order lookup, so only the POST carries the bearer
                // token.
                client.DefaultRequestHeaders.Add("authorization", "Bearer " + LoginService.Token);
                await client.PostAsync("https://api.vendor-service.example/api/changeInfoes", new StringContent(content, Encoding.UTF8, "application/json"));
            }
            catch (Exception ex)
            {
                Core.Global.Log.Error(ex.ToString());
            }
           
        }
    }
}
