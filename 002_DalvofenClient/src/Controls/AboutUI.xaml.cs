/*
 * Code-behind for a borderless About window: the constructor loads the XAML and calls
 * WindowHelper.SetNoBorderRadius, and the back button closes the window.
 */
using Dalvofen.Client.Common;
using System.Windows;

namespace Dalvofen.Client.Controls
{
    /// <summary>
    /// AboutUI.xaml 的交互逻辑
    /// </summary>
    public partial class AboutUI
    {
        public AboutUI()
        {
            InitializeComponent();
            WindowHelper.SetNoBorderRadius(this);
        }

        private void Back_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }
    }
}
