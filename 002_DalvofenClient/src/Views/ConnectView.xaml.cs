/*
 * Code-behind for the connection guide page. When the page first loads and the configuration says
 * no driver is installed, it launches the bundled installer elevated, shows a notice for three
 * seconds, and saves the installed flag. Two buttons step the shared imageIndex through the three
 * connect_epl tip images with a direction-specific transition, and a skip button returns to the
 * home view.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Dalvofen.Client.Controls;
using Dalvofen.Core;
using Dalvofen.Core.Models;
using SerialPortServiceNameSpace;
using System;
using System.Diagnostics;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Imaging;

namespace Dalvofen.Client.Views;

public partial class ConnectView : UserControl
{
    /// <summary>
    /// Matches the image number in connect_epl_N.png. The previous and next handlers keep it within
    /// 1 to 3.
    /// </summary>
    private int imageIndex = 1;
    public ConnectView()
    {
        InitializeComponent();
        Loaded += ConnectView_Loaded;
    }
    async void ConnectView_Loaded(object sender, RoutedEventArgs e)
    {
        if (!Global.Config.DriverInstalled)
        {
            var driverSetupInfo = new ProcessStartInfo();
            // The installer is taken from the Driver folder under the application base directory.
            // The "runas" verb only takes effect with UseShellExecute true, and it asks Windows to
            // start the process elevated.
            driverSetupInfo.FileName = AppDomain.CurrentDomain.BaseDirectory + "\\Driver\\SETUP.EXE";
            driverSetupInfo.Arguments = "/s";
            driverSetupInfo.Verb = "runas";
            driverSetupInfo.UseShellExecute = true;
            try
            {
                // Process.Start throws if the installer cannot be started, for example when the
                // elevation prompt is declined. The catch logs the error and returns before the
                // flag is saved, so the next load tries again.
                Process.Start(driverSetupInfo);
                // Awaiting BeginInvoke waits only until the async lambda reaches its first await.
                // The flag is therefore saved while the three-second notice is still open, and the
                // installer itself is never waited for.
                await Application.Current.Dispatcher.BeginInvoke(new Action(async () =>
                {
                    MessageBoxEx.ShowAsync("Driver installing");
                    await Task.Delay(3000);
                    MessageBoxEx.CloseAll();
                }));
            }
            catch (Exception ex)
            {
                Global.Log.Error(ex.ToString());
                MessageBoxEx.Show("Driver Install failed", ShowType.Error);
                return;
            }
            Global.Config.DriverInstalled = true;
            Global.Config.Save();
        }
    }

    private void skip_click(object sender, RoutedEventArgs e)
    {
        MainWindow.BackToHome();
    }

    /// <summary>
    /// From image 2 this moves to 3 and loads connect_epl_3.png. At 3 the click does nothing.
    /// </summary>
    private void next_tip_click(object sender, RoutedEventArgs e)
    {
        if (imageIndex >= 3)
        {
            return;//最后一张图片了
        }
        imageIndex++;
        var image = new BitmapImage(new Uri($"pack://application:,,,/Dalvofen.Client;component/Resource/Image/connect_epl_{imageIndex}.png"));
        tip_image.Source = image;
        ImageWrap.TransitionMode = HandyControl.Data.TransitionMode.Right2Left;
        // Hiding the wrapper and showing it again is what makes it play its transition again, in
        // the direction just set, for the new image.
        ImageWrap.Visibility = Visibility.Hidden;
        ImageWrap.Visibility = Visibility.Visible;
    }

    /// <summary>
    /// From image 2 this moves back to 1 with a left-to-right transition. At 1 the click does
    /// nothing.
    /// </summary>
    private void last_tip_click(object sender, RoutedEventArgs e)
    {
        if (imageIndex <= 1)
        {
            return;//第一张图片了
        }
        imageIndex--;
        var image = new BitmapImage(new Uri($"pack://application:,,,/Dalvofen.Client;component/Resource/Image/connect_epl_{imageIndex}.png"));
        tip_image.Source = image;
        ImageWrap.TransitionMode = HandyControl.Data.TransitionMode.Left2Right;
        ImageWrap.Visibility = Visibility.Hidden;
        ImageWrap.Visibility = Visibility.Visible;
    }
}
