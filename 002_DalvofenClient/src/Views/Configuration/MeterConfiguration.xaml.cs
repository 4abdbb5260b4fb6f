/*
 * Starts the view model's read each time the control loads, and navigates back when the back
 * button is clicked. DataContext must be a MeterConfigurationViewModel; otherwise the cast yields
 * null and the OnActive call throws NullReferenceException.
 */
using Dalvofen.Client.Controls;
using System.Windows;
using System.Windows.Controls;

namespace Dalvofen.Client.Views.Configuration
{
    public partial class MeterConfiguration : UserControl
    {

        public MeterConfiguration()
        {
            InitializeComponent();
            this.Loaded += MeterConfiguration_Loaded;
        }

        private void MeterConfiguration_Loaded(object sender, RoutedEventArgs e)
        {
            (DataContext as MeterConfigurationViewModel).OnActive();
        }


        private void Back_Click(object sender, RoutedEventArgs e)
        {
            MainWindow.Back();
        }
    }
}
