using System.Windows;
using System.Windows.Controls;

namespace Dalvofen.Client.Views.Diagnosis
{
    public partial class ButtonDiagnosis : UserControl
    {
        public ButtonDiagnosis()
        {
            InitializeComponent();
            Loaded += (s, e) => (DataContext as ButtonDiagnosisViewModel).OnActive();
            Unloaded += (s, e) => (DataContext as ButtonDiagnosisViewModel).OnDeactive();
        }

        private void Back_Click(object sender, RoutedEventArgs e)
        {
            MainWindow.Back();
        }
    }
}
