using System.Windows;
using System.Windows.Controls;

namespace Dalvofen.Client.Views.Configuration
{
    /// <summary>
    /// The battery's identity, design, live values and history, read when the view opens.
    /// </summary>
    public partial class BatteryConfiguration : UserControl
    {
        public BatteryConfiguration()
        {
            InitializeComponent();
            Loaded += async (s, e) => await (DataContext as BatteryInfoViewModel).OnActive();
        }

        private void Back_Click(object sender, RoutedEventArgs e)
        {
            MainWindow.Back();
        }
    }
}
