namespace Dalvofen.Client.Controls
{
    /// <summary>
    /// MotorDiagnosisTip.xaml 的交互逻辑
    /// </summary>
    public partial class MotorDiagnosisTip
    {
        public MotorDiagnosisTip()
        {
            // This only loads the XAML, which holds an empty Grid.
            InitializeComponent();
        }
    }
}
