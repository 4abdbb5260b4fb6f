using System;
using System.Collections.Generic;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using CommonSerivces;
using CommonService;
using Dalvofen.Client.Controls;

namespace Dalvofen.Client.Views.PelnenixViews
{
    /// <summary>
    /// The company's production records between two dates, exported as CSV like the update log.
    /// </summary>
    public partial class PelnenixBindLog : UserControl
    {
        private List<PelnenixModelReq> logs;

        public PelnenixBindLog()
        {
            InitializeComponent();
            start.SelectedDate = end.SelectedDate = DateTime.Now;
            Loaded += (s, e) => ApplyClick(null, null);
        }

        private async void ApplyClick(object sender, RoutedEventArgs e)
        {
            MessageBoxEx.ShowAsync(Application.Current.Resources["LOADING"].ToString());
            logs = await PelnenixService.GetPelnenixBikeLog(LoginService.UserData.companyId.ToString(),
                start.SelectedDate?.ToString("yyyy-MM-dd") ?? "1970-01-01", end.SelectedDate?.AddDays(1).ToString("yyyy-MM-dd") ?? "2099-01-01");
            MessageBoxEx.CloseAll();
            LogList.ItemsSource = logs;
        }

        private void DownloadClick(object sender, RoutedEventArgs e)
        {
            if (logs == null)
            {
                MessageBoxEx.Show("No Data", ShowType.Error);
                return;
            }
            var dialog = new Microsoft.Win32.SaveFileDialog
            {
                FileName = $"Dalvofen_Production_Record_{start.SelectedDate?.ToString("yyyy-MM-dd")}",
                Filter = "CSV files (*.csv)|*.csv",
            };
            if (dialog.ShowDialog() == true)
            {
                File.WriteAllText(dialog.FileName, PelnenixUpdateLog.ListToCsv(logs));
                MessageBoxEx.Show("Download Success", ShowType.Success);
            }
        }

        private void BackClick(object sender, RoutedEventArgs e)
        {
            MainWindow.Back();
        }
    }
}
