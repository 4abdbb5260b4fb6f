using System.Windows;
using System.Windows.Controls;
using HandyControl.Data;

namespace Dalvofen.Client.Views
{
    /// <summary>
    /// The technician's fault reports, a page at a time, with the feedback on each and a complaint.
    /// </summary>
    public partial class HistoryInfoLog : UserControl
    {
        public HistoryInfoLog()
        {
            InitializeComponent();
            Loaded += async (s, e) => await ((HistoryInfoLogViewModel)DataContext).ToPage();
        }

        private void Back_Click(object sender, RoutedEventArgs e)
        {
            MainWindow.Back();
        }

        private async void PageChanged(object sender, FunctionEventArgs<int> e)
        {
            await ((HistoryInfoLogViewModel)DataContext).ToPage(e.Info);
        }
    }
}
