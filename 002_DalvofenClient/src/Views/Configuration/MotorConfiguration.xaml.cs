using Dalvofen.Client.Controls;
using SerialPortNameSpace.Models;
using System;
using System.Windows;
using Autofac;
using System.Windows.Controls;

namespace Dalvofen.Client.Views.Configuration
{
    /// <summary>
    /// MotorConfiguration.xaml 的交互逻辑
    /// </summary>
    public partial class MotorConfiguration
    {
        private MotorInfo MotorInfo;
        public MotorConfiguration(MotorInfo info)
        {
            InitializeComponent();
            MotorInfo = info;
            Loaded += MotorConfiguration_Loaded;

        }

        private async void MotorConfiguration_Loaded(object sender, RoutedEventArgs e)
        {
            var view = DataContext as MotorConfigurationViewModel;
            view.FW = MotorInfo.FW;
            view.SN = MotorInfo.SN;
            view.CustomerID = MotorInfo.CustomerID;
            view.Model = MotorInfo.Model;
            await view.OnActive();
        }

        private void Back_Click(object sender, RoutedEventArgs e)
        {
            MainWindow.Back();
        }
    }
}
