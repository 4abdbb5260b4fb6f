using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Aliyun.OSS;
using CommonSerivces;
using Microsoft.Win32;
using Dalvofen.Client.Controls;
using Dalvofen.Core;

namespace Dalvofen.Client.Views
{
    /// <summary>
    /// HistoryInfo.xaml 的交互逻辑
    /// </summary>
    public partial class HistoryInfo : UserControl
    {
        public HistoryInfo()
        {
            InitializeComponent();
            Loaded += HistoryInfo_Loaded;
        }


        async void HistoryInfo_Loaded(object sender, RoutedEventArgs e)
        {
            await (DataContext as HistoryInfoViewModel).OnActive();
        }

        private void Back_Click(object sender, RoutedEventArgs e)
        {
            MainWindow.Back();
        }

        /// <summary>
        /// Upload attachments
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private async void Upload_Click(object sender, MouseButtonEventArgs e)
        {
            await UploadAttachment((DataContext as HistoryInfoViewModel).Attachments);
        }

        /// <summary>
        /// Picks one file, uploads it and adds it to attachments. HistoryInfoWithoutConnect uploads
        /// its attachments the same way.
        /// </summary>
        internal static async Task UploadAttachment(System.Collections.Generic.ICollection<AttachmentInfo> attachments)
        {
            OpenFileDialog dialog = new OpenFileDialog();
            dialog.Filter = "Attachments|*.jpg;*.jpeg;*.png;*.gif;*.bmp;*.xls;*.xlsx;*.pdf;*.doc;*.docx;*.ppt;*.pptx";
            dialog.Multiselect = false;
            dialog.ShowDialog();
            // If the dialog is cancelled, FileNames is empty and nothing happens.
            if (dialog.FileNames.Count() > 0)
            {
                var file = dialog.FileNames[0];
                var info = new FileInfo(file);
                var path = info.FullName;
                var attachment = new AttachmentInfo { Name = info.Name, Path = path };
                // 1024 * 1024 * 10 is 10,485,760 bytes. A file of exactly that size is accepted;
                // one byte more is refused before any upload starts.
                if (info.Length > 1024 * 1024 * 10)
                {
                    MessageBoxEx.Show("File size exceeds 10MB is not allowed", ShowType.Error);
                    return;
                }
                MessageBoxEx.ShowAsync(Application.Current.Resources["LOADING"].ToString());
                // The upload runs off the UI thread so the loading message stays responsive.
                await Task.Run(() =>
                {
                    try
                    {
                        // Create an OssClient instance.
                        var client = new OssClient("oss-eu-central-1.aliyuncs.com", "YOUR_ACCESS_KEY_ID", "YOUR_ACCESS_KEY_SECRET");
                        // The GUID prefix keeps two uploads with the same file name on separate
                        // keys. The name is appended with no separator, as in
                        // "attachments/<guid>report.pdf".
                        var key = "attachments/" + Guid.NewGuid().ToString() + attachment.Name;
                        // Upload an object to your bucket.
                        client.PutObject("dalvofen-web", key, file);
                        attachment.Url = "https://www.dalvofen.example/" + key;
                    }
                    catch (Exception ex)
                    {
                        Global.Log.Error(ex.ToString());

                    }
                });
                MessageBoxEx.CloseAll();
                // This runs after the await, back on the UI thread, which the bound Attachments
                // collection needs.
                attachments.Add(attachment);
            }
        }

        /// <summary>
        /// Each row's Delete button inherits that row's AttachmentInfo as its DataContext.
        /// </summary>
        private void Delete_Click(object sender, RoutedEventArgs e)
        {
            (DataContext as HistoryInfoViewModel).Attachments.Remove((sender as Control).DataContext as AttachmentInfo);
        }
    }
}
