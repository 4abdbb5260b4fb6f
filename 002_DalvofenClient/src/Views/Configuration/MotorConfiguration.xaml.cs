/*
 * Code-behind for the motor configuration page. It keeps the MotorInfo it was created with. When
 * the page loads, it copies FW, SN, CustomerID and Model into the MotorConfigurationViewModel in
 * DataContext, then awaits OnActive, which reads the rest from the device.
 */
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
            var viewModel = DataContext as MotorConfigurationViewModel;
            // Copying Model here is what enables the view model's WriteCommand.
            viewModel.FW = MotorInfo.FW;
            viewModel.SN = MotorInfo.SN;
            viewModel.CustomerID = MotorInfo.CustomerID;
            viewModel.Model = MotorInfo.Model;
            await viewModel.OnActive();
        }

        private void Back_Click(object sender, RoutedEventArgs e)
        {
            MainWindow.Back();
        }
    }
}
