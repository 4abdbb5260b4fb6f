/*
 * Serves as the home screen. At construction it shows one of two root panels, chosen by whether
 * the serial port is linked. On each Loaded it hides menus by user role and asks the shared
 * MainWindowViewModel to query info. Every click handler swaps the whole view through
 * MainWindow.ChangeView, and several of them route through InnerMenu with a number that picks its
 * panel.
 */
using CommonSerivces;
using Dalvofen.Client.Views.Diagnosis;
using System.Net.Http;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using System.Windows.Controls.Primitives;
using Autofac;
using System.Windows.Input;
using Dalvofen.Client.Views.Configuration;
using Dalvofen.Core;
using Newtonsoft.Json;
using Dalvofen.Client.Controls;
using Clipboard = System.Windows.Clipboard;

namespace Dalvofen.Client.Views
{
    /// <summary>
    /// HomeView.xaml 的交互逻辑
    /// </summary>
    public partial class HomeView : System.Windows.Controls.UserControl
    {
        public HomeView()
        {
            InitializeComponent();
            Loaded += HomeView_Loaded;
            // The link state is read only here, so a later change to Global.IsSerialPortLinked has
            // no effect until a new HomeView is built. Exactly one of the two roots is collapsed.
            if (Global.IsSerialPortLinked)
            {
                dislinkRoot.Visibility = Visibility.Collapsed;
            }
            else
            {
                linkRoot.Visibility = Visibility.Collapsed;
            }
        }

        /// <summary>
        /// Applies role rules to the menus, then refreshes the info. The rules only ever set fixed
        /// values, so running again on a repeated Loaded gives the same result. Only PelnenixMenu
        /// is ever made visible here, because the XAML starts it collapsed; every other rule hides
        /// something, so once a rule hides a menu, no later rule shows it again.
        /// </summary>
        private async void HomeView_Loaded(object sender, RoutedEventArgs e)
        {
            var uname = LoginService.UserData.userName;
            var type = App.IOC.Resolve<MainWindowViewModel>().UserType;
            // string.Contains is ordinal and case-sensitive and matches anywhere in the name, so a
            // name that differs from these fragments only in letter case keeps PurchaseMenu.
            if (uname.Contains("retailer-stores.example")|| uname.Contains("retailer.example"))
            {
                PurchaseMenu.Visibility= Visibility.Collapsed;
            }
            // Roles can hit several blocks. For example, PelnenixProduction passes this block, the
            // ConfigMenu block and the UpdateMenu block, which leaves PelnenixMenu as the only
            // visible named menu.
            if (type == UserType.PelnenixAdmin || type == UserType.PelnenixProduction)
            {
                PelnenixMenu.Visibility = Visibility.Visible;
                PurchaseMenu.Visibility = Visibility.Collapsed;
                AfterSalesConfigWriteView.Visibility = Visibility.Collapsed;
            }
            if (type == UserType.PelnenixService || type == UserType.PelnenixProduction)
            {
                ConfigMenu.Visibility = Visibility.Collapsed;
            }
            if (type == UserType.PelnenixProduction)
            {
                UpdateMenu.Visibility = Visibility.Collapsed;
            }
            if (type == UserType.PelnenixService)
            {
                ConfigMenu.Visibility = Visibility.Collapsed;
                PurchaseMenu.Visibility = Visibility.Collapsed;
                AfterSalesConfigWriteView.Visibility = Visibility.Collapsed;
            }
            // All menu visibility is settled before this await, so the menus do not wait on the
            // query result.
            await App.IOC.Resolve<MainWindowViewModel>().QueryInfo();
        }

        private void MotorDiagnosisClick(object sender, MouseButtonEventArgs e)
        {
            // Each navigation handler builds a fresh view instance on every click. Nothing is
            // reused between visits.
            MainWindow.ChangeView(new MotorDiagnosis());
        }

        private async void QueryClick(object sender, RoutedEventArgs e)
        {
            // Runs the same query as on load, but on demand.
            await App.IOC.Resolve<MainWindowViewModel>().QueryInfo();
        }

        private void ConnectClick(object sender, MouseButtonEventArgs e)
        {
            MainWindow.ChangeView(new ConnectView());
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

        private void ButtonDiagnosisClick(object sender, MouseButtonEventArgs e)
        {
            MainWindow.ChangeView(new ButtonDiagnosis());
        }

        private void MotorConfigrationClick(object sender, MouseButtonEventArgs e)
        {
            // The number chooses which panel InnerMenu shows: 1 configuration, 2 update, 3 fault
            // submission, 5 shopping, 6 Pelnenix.
            MainWindow.ChangeView(new InnerMenu(1));
        }

        private void MeterConfigrationClick(object sender, MouseButtonEventArgs e)
        {
            MainWindow.ChangeView(new MeterConfiguration());
        }

        private void HistoryInfoClick(object sender, MouseButtonEventArgs e)
        {
            // Goes to InnerMenu panel 3 (fault submission), not straight to the HistoryInfo view.
            MainWindow.ChangeView(new InnerMenu(3));
        }

        private void HistoryInfoLogClick(object sender, MouseButtonEventArgs e)
        {
            MainWindow.ChangeView(new HistoryInfoLog());
        }

        private void ScrollViewer_ScrollChanged(object sender, ScrollChangedEventArgs e)
        {
            ScrollViewer sv= (ScrollViewer)sender;
            // 获取滚动条的当前位置
            double verticalOffset = sv.VerticalOffset;
            // The hint hides once the view is within 50 units of the bottom. With ScrollableHeight
            // 400, offset 360 leaves 40 and hides it, while offset 300 leaves 100 and shows it.
            // When nothing scrolls, both are 0, so it stays hidden.
            if (sv.ScrollableHeight - verticalOffset <= 50)
            {
                scrolltip.Visibility = Visibility.Collapsed;
            }
            else
            {

                scrolltip.Visibility = Visibility.Visible;
            }
        }

        private void OrderPartsClick(object sender, MouseButtonEventArgs e)
        {
            // Opens InnerMenu panel 5 (shopping) rather than the order view itself.
            MainWindow.ChangeView(new InnerMenu(5));
        }


        private void Update_Click(object sender, MouseButtonEventArgs e)
        {
            // Opens InnerMenu panel 2, the update panel. The direct MC, PBU and HMI handlers above
            // skip that menu.
            MainWindow.ChangeView(new InnerMenu(2));
        }

        private void HistoryInfoWithoutConnectClick(object sender, MouseButtonEventArgs e)
        {
            MainWindow.ChangeView(new HistoryInfoWithoutConnect());
        }

        private void CopyConfigurationClick(object sender, MouseButtonEventArgs e)
        {
            MainWindow.ChangeView(new CopyConfiguration());
        }

        private void PelnenixClick(object sender, MouseButtonEventArgs e)
        {
            // Opens InnerMenu panel 6. PelnenixMenu is only made visible for PelnenixAdmin and
            // PelnenixProduction.
            MainWindow.ChangeView(new InnerMenu(6));
        }
    }
}
