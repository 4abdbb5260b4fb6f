using System;
using System.Windows;
using System.Windows.Controls;
using Autofac;
using Dalvofen.Core.Models;
using SerialPortServiceNameSpace;

namespace Dalvofen.Client.Views.Simulate
{
    /// <summary>
    /// Plays the display: sends the assist mode and light the technician picks as the display
    /// would, the display's status every second (MainWindowViewModel), and shows the running info
    /// the motor streams back.
    /// </summary>
    public partial class HMI : UserControl
    {
        readonly SerialPortService SerialPortService = App.IOC.Resolve<SerialPortService>();

        public HMI()
        {
            InitializeComponent();
            Loaded += (s, e) =>
            {
                SerialPortService.Functions.MotorRunningInfoEvent = info => Dispatcher.BeginInvoke(new Action(() => display.DataContext = info));
                SerialPortService.Functions.SetMotorRunningMode(1);
                App.IOC.Resolve<MainWindowViewModel>().SimulateDisplay(true);
            };
            Unloaded += (s, e) =>
            {
                SerialPortService.Functions.MotorRunningInfoEvent = null;
                SerialPortService.Functions.SetMotorRunningMode(0);
                App.IOC.Resolve<MainWindowViewModel>().SimulateDisplay(false);
            };
        }

        private void Send(object sender, RoutedEventArgs e)
        {
            if (mode_box.SelectedItem is not ComboBoxItem mode) return;
            byte level = byte.Parse(mode.Tag.ToString());
            byte light = (byte)(light_box.IsChecked == true ? 1 : 0);
            SerialPortService.SendMessage(new SerialPortMessage(nameof(MessageDatas.OBC设定档位), MessageDatas.OBC设定档位(level, light)));
        }

        private void Back_Click(object sender, RoutedEventArgs e)
        {
            MainWindow.Back();
        }
    }
}
