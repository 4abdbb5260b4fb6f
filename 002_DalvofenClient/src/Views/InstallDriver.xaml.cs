/*
 * Runs the bundled driver installer with elevation and the /s argument, waits for it to exit, then
 * reports the outcome.
 */
using Dalvofen.Client.Controls;
using System;
using System.Diagnostics;
using System.Windows;
using System.Windows.Controls;

namespace Dalvofen.Client.Views
{
    /// <summary>
    /// InstallDriver.xaml 的交互逻辑
    /// </summary>
    public partial class InstallDriver : UserControl
    {
        public InstallDriver()
        {
            InitializeComponent();
        }

        private async void installclick(object sender, RoutedEventArgs e)
        {
            ProcessStartInfo info = new ProcessStartInfo();
            info.UseShellExecute = true;
            // The "runas" verb with shell execute requests administrator rights. Declining the
            // prompt makes Process.Start throw, which lands in the catch.
            info.Verb = "runas";
            info.FileName = AppDomain.CurrentDomain.BaseDirectory + @"\Driver\SETUP.EXE";
            info.ArgumentList.Add("/s");
			try
			{
				MessageBoxEx.ShowAsync("installing driver");
				await
				 Process.Start(info).WaitForExitAsync();
				// Success is reported once the installer process exits, and the main window is
				// then brought back to the front.
				MessageBoxEx.Show("Success", ShowType.Success);
				Application.Current.MainWindow.Activate();
			}
			catch (Exception)
			{
				MessageBoxEx.Show("Driver install failed", ShowType.Error);
				return;
			}
            
        }
    }
}
