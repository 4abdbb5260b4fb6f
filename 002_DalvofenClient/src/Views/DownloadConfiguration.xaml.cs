/*
 * Looks up a configuration record by the serial number the user enters, downloads the text file
 * that record points to, turns its lines into byte commands, and writes them to a device over the
 * serial port. submitClick does the lookup and parsing, stores the commands in CMDS and moves to
 * step2. writeClick sends a fixed frame, then each command in CMDS in order, and moves to step3
 * only if every send succeeds. CMDS must be filled by a successful submitClick before writeClick
 * runs. backClick walks the step bar back one step at a time.
 */
using Autofac;
using CommonSerivces;
using HandyControl.Controls;
using HandyControl.Data;
using Dalvofen.Client.Controls;
using static Dalvofen.Core.Global;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;

namespace Dalvofen.Client.Views
{
    /// <summary>
    /// DownloadConfiguration.xaml 的交互逻辑
    /// </summary>
    public partial class DownloadConfiguration : UserControl
    {
        /// <summary>
        /// Shape of the lookup response; only data is read, and its reserveOne supplies the address
        /// of the configuration text file.
        /// </summary>
        public class Rootobject
        {
            public bool success { get; set; }
            public Data data { get; set; }
        }

        public class Data
        {
            public string id { get; set; }
            public string firTestName { get; set; }
            public string firNumber { get; set; }
            public object autoModel { get; set; }
            public DateTime addTime { get; set; }
            public DateTime timeOut { get; set; }
            public string remarks { get; set; }
            public string reserveOne { get; set; }
            public string reserveTwo { get; set; }
            public object reserveThree { get; set; }
            public string adduser { get; set; }
        }

        public DownloadConfiguration()
        {
            InitializeComponent();
            // Resolved once from the container; writeClick uses this same instance for every send.
            SerialPortService = App.IOC.Resolve<SerialPortServiceNameSpace.SerialPortService>();

        }
        SerialPortServiceNameSpace.SerialPortService SerialPortService { get; set; }

        /// <summary>
        /// back selects Left2Right, otherwise Right2Left; hiding and then re-showing tran is what
        /// makes it play its transition in that direction.
        /// </summary>
        private void AnimateView(bool back = false)
        {
            if (back)
                tran.TransitionMode = TransitionMode.Left2Right;
            else
                tran.TransitionMode = TransitionMode.Right2Left;
            this.tran.Visibility = Visibility.Hidden;
            this.tran.Visibility = Visibility.Visible;
        }
        private async void submitClick(object sender, RoutedEventArgs e)
        {


            // Input that is only spaces counts as empty, but the request below uses the untrimmed
            // text.
            if (string.IsNullOrEmpty(sn_box.Text.Trim()))
            {
                MessageBoxEx.Show((Application.Current.Resources["CHECK_INPUT_FILL_OUT"]).ToString(), ShowType.Error);
                return;
            }
            //查询

            MessageBoxEx.ShowAsync(Application.Current.Resources["LOADING"].ToString());
            try
            {
                // The bearer token from LoginService is attached to this lookup only; the file
                // download below uses a second client without it.
                using var httpClient = new HttpClient() { DefaultRequestHeaders = { { "authorization", $"Bearer {LoginService.Token}" } } };
                var response = await httpClient.GetAsync($"http://webapi.example/api/firTest/motorConfigFile/{sn_box.Text}");
                // Only 404 gets its own message; any other status goes on to deserialization, and
                // an exception from parsing or downloading lands in the catch.
                if (response.StatusCode == System.Net.HttpStatusCode.NotFound)
                {
                    MessageBoxEx.Show((Application.Current.Resources["CONFIGURATION_FILE_NOT_FOUND"]).ToString(), ShowType.Error);
                    return;
                }
                MessageBoxEx.CloseAll();
                var configEntry = JsonConvert.DeserializeObject<Rootobject>(await response.Content.ReadAsStringAsync())?.data;

                // 2. 发送 HTTP GET 请求以获取文本文件内容
                using HttpClient client = new HttpClient();
                byte[] fileBytes = await client.GetByteArrayAsync(configEntry.reserveOne);

                // 将 byte[] 转换为 UTF-8 编码的 C# 字符串
                string fileContent = Encoding.UTF8.GetString(fileBytes);

                Log.Information("配置文本:\r\n" + fileContent);



                // Splits on CRLF only and keeps just the lines beginning with "55"; all other
                // lines are ignored.
                var names = fileContent.Split("\r\n").ToList().Where(item => item.StartsWith("55"));


                // Each kept line is trimmed, split on single spaces, and each token is parsed as
                // base-16, so "55 0A FF" becomes {0x55, 0x0A, 0xFF}. ToList runs the parsing
                // inside the try, so a bad token throws into the catch before CMDS is assigned,
                // and CMDS keeps its earlier value.
                CMDS = names.Select(item =>
                {
                    // 1. 使用 Split 方法，传入空格作为分隔符
                    //    参数 ' ' 表示使用空格进行分割
                    var parts = item.Trim().Split(' ');

                    // 2. 创建一个 List<byte> 来动态添加元素
                    List<byte> cmd = new List<byte>();
                    parts.ToList().ForEach(b => cmd.Add(Convert.ToByte(b, 16)));


                    return cmd.ToArray();
                }).ToList();
            }
            catch (Exception ex)
            {
                Log.Error(ex.ToString());
                MessageBoxEx.Show((Application.Current.Resources["CONFIGURATION_ERROR"]).ToString(), ShowType.Error);
                return;
            }


            //记录输入成功 跳转到写入

            SetStep(step2);



        }

        /// <summary>
        /// Clears all three steps, selects the given one and sets StepIndex from its Tag, so every
        /// StepBarItem's Tag must hold integer text. It always animates forward, including when
        /// backClick calls it.
        /// </summary>
        private void SetStep(StepBarItem step)
        {
            step2.IsSelected = step3.IsSelected = step1.IsSelected = false;
            step.IsSelected = true;
            this.step.StepIndex = int.Parse(step.Tag.ToString());
            this.AnimateView(false);

        }
        /// <summary>
        /// Null until submitClick parses a file; writeClick sends these arrays in list order.
        /// </summary>
        List<byte[]> CMDS = null;
        /// <summary>
        /// On step1 the view is left through MainWindow.Back; on step2 or step3 it moves back one
        /// step.
        /// </summary>
        private void backClick(object sender, RoutedEventArgs e)
        {
            if (step1.IsSelected)
            {
                MainWindow.Back();
                return;
            }
            if (step2.IsSelected)
            {
                SetStep(step1);
                return;
            }
            if (step3.IsSelected)
            {
                SetStep(step2);
                return;
            }
        }

        private async void writeClick(object sender, RoutedEventArgs e)
        {

            //输入电源
            MessageBoxEx.ShowAsync(Application.Current.Resources["LOADING"].ToString());
            List<bool> writeRes = new List<bool>();

            // A fixed frame that goes out ahead of the configuration commands.
            var fixedData = "55 AA 07 51 0C 04 28 02 00 F0 E7 93 90 40 F0";
            // 1. 先发送固定数据
            var hexStrings = fixedData.Split(' ');
            List<byte> sendData = new List<byte>();
            hexStrings.ToList().ForEach(b => sendData.Add(Convert.ToByte(b, 16)));
            // Sent with SendBytes without waiting for a result, then a 200 ms pause before the
            // first command.
            SerialPortService.SendBytes(sendData.ToArray());
            await Task.Delay(200);
            foreach (var b in CMDS)
            {
                // Each command is awaited before the next; the first false shows the power-off tip
                // and leaves the remaining commands unsent.
                var result = await SerialPortService.Functions.SendCustomData(b);

                if (!result)
                {
                    MessageBoxEx.Show((Application.Current.Resources["POWER_OFF_TIP"]).ToString(), ShowType.Error);
                    return;
                }
                writeRes.Add(result);
            }


            // On success step3 is selected, the success message is shown, and the view returns to
            // the previous screen.
            if (writeRes.All(item => item))
            {
                //成功
                SetStep(step3);

                MessageBoxEx.Show((Application.Current.Resources["CHANGE_SUCCESS"]).ToString(), ShowType.Success);
                MainWindow.Back();
            }
            else
            {
                MessageBoxEx.Show((Application.Current.Resources["POWER_OFF_TIP"]).ToString(), ShowType.Error);
                return;

            }

        }
    }
}
