/*
 * Lets the user read and overwrite the ODO value in the motor's cycling history through the serial
 * port service of the main window view model. On load the history is fetched once and kept; the
 * box shows its ODO value, or the view goes back if nothing was returned. Submitting writes the
 * parsed number into that same kept object and sends the whole object through SetODO, reporting
 * its true or false result.
 */
using Autofac;
using CommonService;
using Dalvofen.Client.Controls;
using Dalvofen.Core.Models;
using SerialPortServiceNameSpace;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using UserControl = System.Windows.Controls.UserControl;
using TextBox = System.Windows.Controls.TextBox;
using Button = System.Windows.Controls.Button;

namespace Dalvofen.Client.Views.PelnenixViews
{
    /// <summary>
    /// SetODO.xaml 的交互逻辑
    /// </summary>
    public partial class SetODO : UserControl
    {

        private SerialPortService SerialPortService { get; set; }
        private CyclingHistoryInfo CyclingHistoryInfo { get; set; }
        public SetODO()
        {
            InitializeComponent();
            // Uses the port held by the main window view model resolved from the container, not a
            // port of its own.
            SerialPortService = App.IOC.Resolve<MainWindowViewModel>().SerialPort;
            Loaded += SetODO_Loaded;

        }

        private async void SetODO_Loaded(object sender, RoutedEventArgs e)
        {
            CyclingHistoryInfo = await SerialPortService.Functions.GetMotorCyclingHistory();
            if (CyclingHistoryInfo == null)
            {
                // The message text comes from the application resources under the POWER_OFF_TIP
                // key.
                MessageBoxEx.Show(Application.Current.Resources["POWER_OFF_TIP"].ToString(), ShowType.Error);
                MainWindow.Back();
                return;
            }
            odo_box.Text = CyclingHistoryInfo.ODO里程.ToString();
        }


        private void BackClick(object sender, RoutedEventArgs e)
        {
            MainWindow.Back();
        }


  

        private async void submitclick(object sender, RoutedEventArgs e)
        {
            try
            {
                // Empty, non-numeric or beyond-Int32 input throws here and ends in the first
                // catch below. Any other throw, such as from SetODO, shows its own message.
                int odo = int.Parse(odo_box.Text);
                // Only the ODO field changes; every other value read at load is sent back
                // unchanged. If submit runs before loading has set CyclingHistoryInfo, this line
                // throws and the general catch shows that exception's message.
                CyclingHistoryInfo.ODO里程 = odo;
                var result = await SerialPortService.Functions.SetODO(CyclingHistoryInfo);
                if (result)
                {
                    MessageBoxEx.Show("Success", ShowType.Success);

                }
                else
                {
                    MessageBoxEx.Show("Faild",ShowType.Error);
                }
            }
            catch (Exception ex) when (ex is FormatException || ex is OverflowException)
            {
                MessageBoxEx.Show(  "Please fill in the correct ODO value!",ShowType.Error);
            }
            catch (Exception ex)
            {
                MessageBoxEx.Show(ex.Message, ShowType.Error);
            }

        }
    }
}
