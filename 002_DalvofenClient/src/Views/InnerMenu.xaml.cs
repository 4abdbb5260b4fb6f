/*
 * Acts as a submenu host that HomeView opens with a panel number. The constructor makes one of six
 * panels visible and then sets role-based visibility for the battery update, extra configuration
 * and Pelnenix log entries, using the MainWindowViewModel resolved from App.IOC. The click
 * handlers replace the view through MainWindow.ChangeView, or go back with MainWindow.Back. The
 * motor configuration handler first reads motor info over the SerialPortService and then picks a
 * view from Global.MotorType.
 */
using CommonSerivces;
using Dalvofen.Client.Controls;
using Dalvofen.Client.Views.Configuration;
using Dalvofen.Client.Views.Diagnosis;
using Dalvofen.Core;
using Dalvofen.Core.Models;
using SerialPortNameSpace.Models;
using SerialPortServiceNameSpace;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Net.Http;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Autofac;

namespace Dalvofen.Client.Views
{
    /// <summary>
    /// InnerMenu.xaml 的交互逻辑
    /// </summary>
    public partial class InnerMenu : UserControl
    {
      
        MainWindowViewModel ViewModel;
        SerialPortService SerialPortService;
        public InnerMenu(int type)
        {
            InitializeComponent();
            var viewmodel= App.IOC.Resolve<MainWindowViewModel>();
            // Kept in a field so MotorConfigrationClick can query the motor later.
            SerialPortService = App.IOC.Resolve<SerialPortService>();
            ViewModel = viewmodel;
            // Each value only makes its own panel visible and nothing is collapsed here, so a
            // value outside 1–6 changes none of the panels. For example, 4 (diagnosis) is never
            // passed by HomeView.
            if(type == 1)
            {
                configView.Visibility= Visibility.Visible;
            }
            if (type == 2)
            {
                updateview.Visibility = Visibility.Visible;
            }
            if (type == 3)
            {
                faultsubmmsion.Visibility= Visibility.Visible;
            }

            if (type == 4)
            {
                dignosisView.Visibility= Visibility.Visible;
            }
            if (type == 5)
            {
                shoppingView.Visibility = Visibility.Visible;
            }
            if (type == 6)
            {
                pelnenixView.Visibility = Visibility.Visible;
            }

            // None of the three Pelnenix roles ever gets the battery firmware entry.
            List<UserType> types = new List<UserType>() {
                UserType.PelnenixService,
                UserType.PelnenixAdmin,
                UserType.PelnenixProduction,
            };
            // Roles outside this list leave batteryUpdateMenu as the XAML sets it.
            if(types.Contains(viewmodel.UserType))
            {
                batteryUpdateMenu.Visibility = Visibility.Collapsed;
            }


            // Set explicitly in both branches, since the XAML leaves moreConfig visible by
            // default. Only OEM and PelnenixAdmin keep it.
            List<UserType> moreconfig = new List<UserType>()
            {
                UserType.OEM,
                UserType.PelnenixAdmin,

            };
            if(moreconfig.Contains(viewmodel.UserType))
            {
                moreConfig.Visibility = Visibility.Visible;
            }
            else
            {
                 moreConfig.Visibility = Visibility.Collapsed;
            }


            // Both Pelnenix log entries are shown to PelnenixAdmin only.
            if(viewmodel.UserType == UserType.PelnenixAdmin)
            {
                PelnenixProductLogMenu.Visibility = Visibility.Visible;
                PelnenixUpdateLogMenu.Visibility = Visibility.Visible;
            }
            else
            {

                PelnenixProductLogMenu.Visibility = Visibility.Collapsed;
                PelnenixUpdateLogMenu.Visibility = Visibility.Collapsed;
            }
        }

        private void backClick(object sender,RoutedEventArgs e)
        {
            // Returns to the view shown before this menu, which keeps the navigation order of
            // ChangeView.
            MainWindow.Back();
        }

        private void MC_Update_Click(object sender, MouseButtonEventArgs e)
        {
            MainWindow.ChangeView(new FirmwareUpdate(UpdateType.MC));
        }

        private void PBU_Update_Click(object sender, MouseButtonEventArgs e)
        {
            MainWindow.ChangeView(new FirmwareUpdate(UpdateType.PBU));
        }

        private void HMI_Update_Click(object sender, MouseButtonEventArgs e)
        {
            MainWindow.ChangeView(new FirmwareUpdate(UpdateType.HMI));
        }

        private void Battery_Update_Click(object sender, MouseButtonEventArgs e)
        {
            // Reached only when batteryUpdateMenu is visible, which excludes the three Pelnenix
            // roles.
            MainWindow.ChangeView(new FirmwareUpdate(UpdateType.BMS));
        }

        private void ButtonDiagnosisClick(object sender, MouseButtonEventArgs e)
        {
            MainWindow.ChangeView(new ButtonDiagnosis());
        }

        
        private void MotorDiagnosisClick(object sender, MouseButtonEventArgs e)
        {
            MainWindow.ChangeView(new MotorDiagnosis());
        }

        private async void MotorConfigrationClick(object sender, MouseButtonEventArgs e)
        {
            // The loading box is not awaited, so it stays up during GetMotorInfo, and CloseAll
            // removes it once the reply is in.
            MessageBoxEx.ShowAsync(System.Windows.Application.Current.Resources["LOADING"].ToString());
            var info = await SerialPortService.Functions.GetMotorInfo();
            MessageBoxEx.CloseAll();
            // A null or empty firmware string counts as no answer from the motor. The power-off
            // tip is shown and no view opens.
            if (string.IsNullOrEmpty(info.FW))
            {
                MessageBoxEx.Show(System.Windows.Application.Current.Resources["POWER_OFF_TIP"].ToString(), ShowType.Error);
                return;
            }
            
            // Both Magic types open MigicMotorConfiguration and Classic opens MotorConfiguration.
            // Any other MotorType falls through, leaving the current view with no message.
            if (Global.MotorType == MotorType.Dalvofen_MIGIC)
            {
                MainWindow.ChangeView(new MigicMotorConfiguration(info));
                return;
            }
            if (Global.MotorType == MotorType.MagicWithoutBattery)
            {
                MainWindow.ChangeView(new MigicMotorConfiguration(info));
                return;
            }
            if (Global.MotorType == MotorType.Dalvofen_Classic)
            {
                MainWindow.ChangeView(new MotorConfiguration(info));
                return;
            }
        }

        private void MeterConfigrationClick(object sender, MouseButtonEventArgs e)
        {
            MainWindow.ChangeView(new MeterConfiguration());
        }

        private void HistoryInfoClick(object sender, MouseButtonEventArgs e)
        {
            MainWindow.ChangeView(new HistoryInfo());
        }

        private void HistoryInfoLogClick(object sender, MouseButtonEventArgs e)
        {
            MainWindow.ChangeView(new HistoryInfoLog());
        }
        private void BatteryInfo_Click(object sender, MouseButtonEventArgs e)
        {
            MainWindow.ChangeView(new BatteryConfiguration());
        }

        private void OrderPartsClick(object sender, MouseButtonEventArgs e)
        {
            MainWindow.ChangeView(new OrderPartsView());
        }

        private void OrderLogClick(object sender, MouseButtonEventArgs e)
        {
            MainWindow.ChangeView(new OrderLog());
        }

        private void BeneluxOrderPartsClick(object sender, MouseButtonEventArgs e)
        {
            // UseShellExecute true hands the address to the shell, so it opens in the default
            // browser. Without it, starting a URL as a process fails on .NET.
            ProcessStartInfo psi = new ProcessStartInfo("https://www.dealer.example/nl_NL/page/1119/")
            {
                UseShellExecute = true
            };
            Process.Start(psi);
        }

        private void DownloadConfiguration_Click(object sender, MouseButtonEventArgs e)
        {
            MainWindow.ChangeView(new DownloadConfiguration());
        }

        private void PelnenixAddInformationClick(object sender, MouseButtonEventArgs e)
        {
            MainWindow.ChangeView(new PelnenixViews.PelnenixProductionInfoView());
        }

        private void PelnenixProductLogClick(object sender, MouseButtonEventArgs e)
        {
            MainWindow.ChangeView(new PelnenixViews.PelnenixBindLog());
        }

        private void PelnenixAdminClick(object sender, MouseButtonEventArgs e)
        {
            // The role is checked again on click, so reaching this handler is not enough on its
            // own. Every role other than PelnenixAdmin gets the error box.
            if(App.IOC.Resolve<MainWindowViewModel>().UserType!= UserType.PelnenixAdmin)
            {
                // Unlike the other messages, this text is written in English in the code instead
                // of coming from Application.Current.Resources.
                MessageBoxEx.Show("You do not have permission to access.", ShowType.Error);
                return ;
            }
            MainWindow.ChangeView(new PelnenixViews.PelnenixAdminBikeMangeView());
        }

        private void SetODOClick(object sender, MouseButtonEventArgs e)
        {
            // No role check is made here. Access depends only on the menu entry being visible.
            MainWindow.ChangeView(new PelnenixViews.SetODO());
        }
        private void PelnenixUpdateLogClick(object sender, MouseButtonEventArgs e)
        {
            MainWindow.ChangeView(new PelnenixViews.PelnenixUpdateLog());
        }

        private void SimulateClick(object sender, MouseButtonEventArgs e)
        {
            // Opens the HMI view from the Simulate namespace.
            MainWindow.ChangeView(new Simulate.HMI());
        }
    }
}
