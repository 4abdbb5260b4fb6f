using System.Windows;
using System.Windows.Controls;

namespace Dalvofen.Client.Views.Diagnosis
{
    public partial class MotorDiagnosis : UserControl
    {
        public MotorDiagnosis()
        {
            InitializeComponent();
        }

        private void Back_Click(object sender, RoutedEventArgs e)
        {
            MainWindow.Back();
        }
    }
}
