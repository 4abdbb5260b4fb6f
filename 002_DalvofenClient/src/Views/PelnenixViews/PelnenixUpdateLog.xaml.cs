/*
 * Shows update-log records fetched from PelnenixService for a date range picked in two date
 * pickers, and saves the shown records as a CSV file. Both pickers start at today, and the Loaded
 * handler runs the same query as the Apply button, so records appear without a click. Query keeps
 * the fetched list in updateLogs, which both the list view and DownloadClick read. ListToCsv turns
 * that list into text, using only properties marked with CsvExportAttribute as columns.
 */
using CommonSerivces;
using CommonService;
using Dalvofen.Client.Controls;
using Dalvofen.Core.Attributes;
using Dalvofen.Core.Models;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using Button = System.Windows.Controls.Button;
using UserControl = System.Windows.Controls.UserControl;

namespace Dalvofen.Client.Views.PelnenixViews
{
    /// <summary>
    /// PelnenixUpdateLog.xaml 的交互逻辑
    /// </summary>
    public partial class PelnenixUpdateLog : UserControl
    {
        /// <summary>
        /// Null until the first query returns; DownloadClick treats null as no data, while an empty
        /// list would still export a file holding only the header row.
        /// </summary>
        private List<UpdateLogReq> updateLogs;
        public PelnenixUpdateLog()
        {
            InitializeComponent();
            start.SelectedDate = DateTime.Now;
            end.SelectedDate = DateTime.Now;
            this.Loaded += PelnenixUpdateLog_Loaded;

        }

        private void PelnenixUpdateLog_Loaded(object sender, RoutedEventArgs e)
        {
            // Passing nulls works because ApplyClick reads only the two pickers, never its
            // arguments.
            ApplyClick(null, null);
        }

        public async Task Query(string? startTime = "1970-01-01", string? endTime = "2099-01-01")
        {
            // Callers can pass null explicitly, which bypasses the parameter defaults, so the wide
            // range is applied again here.
            startTime ??= "1970-01-01";
            endTime ??= "2099-01-01";
            MessageBoxEx.ShowAsync("Loading...");
            updateLogs = await PelnenixService.GetPelnenixUpdateLog(startTime, endTime);
            MessageBoxEx.CloseAll();
            ReportedList.ItemsSource = updateLogs;
        }

        private void BackClick(object sender, RoutedEventArgs e)
        {
            MainWindow.Back();
        }





        public static string ListToCsv<T>(List<T> list)
        {
            // The culture's list separator is used rather than a fixed comma, so a culture whose
            // separator is ';' gets semicolon-separated columns.
            string listSeparator = CultureInfo.CurrentCulture.TextInfo.ListSeparator;
            var sb = new StringBuilder();

            // 获取属性，过滤掉没有CsvExportAttribute的
            var props = typeof(T)
                .GetProperties()
                .Where(p => p.GetCustomAttributes(typeof(CsvExportAttribute), false).Length > 0)
                .ToArray();

            // 添加表头
            sb.AppendLine(string.Join(listSeparator, props.Select(p =>
            {
                // The Where above kept only properties carrying the attribute, so index 0 always
                // exists here.
                var attr = ((CsvExportAttribute)p.GetCustomAttributes(typeof(CsvExportAttribute), false)[0]);
                return attr.Name;
            })));

            // A field holding the separator, a quote or a line break is quoted, its quotes doubled.
            string Quote(string v) => v != null && (v.Contains(listSeparator) || v.IndexOfAny(new[] { '"', '\r', '\n' }) >= 0)
                ? "\"" + v.Replace("\"", "\"\"") + "\"" : v;

            foreach (var item in list)
            {
                // A null property value gives a null field, which string.Join writes as an empty
                // column.
                var values = props.Select(p => Quote(p.GetValue(item, null)?.ToString()));
                sb.AppendLine(string.Join(listSeparator, values));
            }

            return sb.ToString();
        }



        private void DownloadClick(object sender, RoutedEventArgs e)
        {
            
            if (updateLogs == null)
            {
                MessageBoxEx.Show("No Data",ShowType.Error);
                return;
            }

            var csv = ListToCsv(updateLogs);

            var dialog = new Microsoft.Win32.SaveFileDialog
            {
                FileName = $"Dalvofen_Update_Record_{start.SelectedDate?.ToString("yyyy-MM-dd")}",
                Filter = "CSV files (*.csv)|*.csv",
                RestoreDirectory = true
            };

            if (dialog.ShowDialog() == true)
            {

                File.WriteAllText(dialog.FileName, csv);
                MessageBoxEx.Show("Download Success",ShowType.Success);
            }
        }

        private async void ApplyClick(object sender, RoutedEventArgs e)
        {
            string? startTime = start.SelectedDate?.ToString("yyyy-MM-dd");
            // The end bound sent is the day after the picked end date, so picking the same day in
            // both pickers queries from that day to the next one.
            string? endTime = end.SelectedDate?.AddDays(1).ToString("yyyy-MM-dd");
            await Query(startTime, endTime);
        }
    }
}
