/*
 * Receives the motor's identity when built and hides the write button when the global motor type
 * is MigicMotorG04. On each load it copies FW, SN, customer ID and model into the view model, then
 * awaits the view model's read of the user settings. The back button navigates back.
 */
using SerialPortNameSpace.Models;
using System;
using System.Windows;
using System.Windows.Controls;

namespace Dalvofen.Client.Views.Configuration
{
    public partial class MigicMotorConfiguration : UserControl
    {
        SerialPortNameSpace.Models.MotorInfo MotorInfo;
        public MigicMotorConfiguration(SerialPortNameSpace.Models.MotorInfo info)
        {
            InitializeComponent();
            this.MotorInfo = info;
            Loaded += MigicMotorConfiguration_Loaded;
            if (Core.Global.MotorType== Core.MotorType.MigicMotorG04)
            {
                WriteButton.Visibility = Visibility.Collapsed;
            }
        }

        /// <summary>
        /// DataContext must be a MigicMotorConfigurationViewModel. The identity is set before
        /// OnActive runs, and OnActive does not reset it.
        /// </summary>
        private async void MigicMotorConfiguration_Loaded(object sender, RoutedEventArgs e)
        {
            var viewModel = DataContext as MigicMotorConfigurationViewModel;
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
