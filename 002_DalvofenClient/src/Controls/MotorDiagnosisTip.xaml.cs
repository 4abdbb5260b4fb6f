namespace Dalvofen.Client.Controls
{
    /// <summary>
    /// MotorDiagnosisTip.xaml 的交互逻辑
    /// </summary>
    public partial class MotorDiagnosisTip
    {
        public MotorDiagnosisTip()
        {
            // This only loads the XAML: the preparation tip shown before the motor test.
            InitializeComponent();
        }
    }
}
