using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Dalvofen.Client.Views
{
    /// <summary>
    /// A fault report without a connected motor: the technician types the identity.
    /// </summary>
    public partial class HistoryInfoWithoutConnect : UserControl
    {
        public HistoryInfoWithoutConnect()
        {
            InitializeComponent();
        }

        private void Back_Click(object sender, RoutedEventArgs e)
        {
            MainWindow.Back();
        }

        private async void Upload_Click(object sender, MouseButtonEventArgs e)
        {
            await HistoryInfo.UploadAttachment((DataContext as HistoryInfoWithoutConnectViewModel).Attachments);
        }

        private void Delete_Click(object sender, RoutedEventArgs e)
        {
            (DataContext as HistoryInfoWithoutConnectViewModel).Attachments.Remove((sender as Control).DataContext as CommonSerivces.AttachmentInfo);
        }
    }
}
