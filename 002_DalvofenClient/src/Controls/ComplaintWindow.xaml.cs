/*
 * Modal dialog for typing a complaint, owned by the main window. The confirm button is enabled
 * only while the text is non-empty. The caller reads ComplaintContent after ShowDialog returns
 * true. Setting DialogResult in either handler closes the dialog.
 */
using System.Windows;
using System.Windows.Controls;
using Dalvofen.Client.Common;

namespace Dalvofen.Client.Controls
{
    /// <summary>
    /// ComplaintWindow.xaml 的交互逻辑
    /// </summary>
    public partial class ComplaintWindow
    {
        public ComplaintWindow()
        {
            InitializeComponent();
            Owner = Application.Current.MainWindow;
            WindowHelper.SetNoBorderRadius(this);
        }

        private void TextChanged(object sender, TextChangedEventArgs e)
        {
            btnConfirm.IsEnabled = !string.IsNullOrEmpty(txtComplaint.Text);
        }

        public string ComplaintContent => txtComplaint.Text;

        private void ConfirmComplaint(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
        }

        private void CancelComplaint(object sender, RoutedEventArgs e)
        {
            DialogResult = false;
        }
    }
}
