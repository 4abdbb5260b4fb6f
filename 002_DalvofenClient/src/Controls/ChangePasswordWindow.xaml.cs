/*
 * Code-behind for the change-password dialog. Success_Click checks the three password boxes in a
 * fixed order: all are filled, the old password matches the stored one, and the new password
 * equals the confirmation. The first check that fails shows a localized error and stops.
 * ChangePasswordService.ChangePassword is called only after every check passes. The other two
 * buttons just close the window.
 */
using System.Linq;
using System.Windows;
using CommonSerivces;
using Dalvofen.Client.Common;

namespace Dalvofen.Client.Controls
{
    /// <summary>
    /// ChangePasswordWindow.xaml 的交互逻辑
    /// </summary>
    public partial class ChangePasswordWindow
    {
        public ChangePasswordWindow()
        {
            InitializeComponent();
            WindowHelper.SetNoBorderRadius(this);
        }

        private void Success_Click(object sender, RoutedEventArgs e)
        {
            if (new[] { old_box.Password, new_box.Password, confirm_box.Password }.Any(string.IsNullOrEmpty))
            {
                MessageBoxEx.Show(Application.Current.Resources["CHECK_INPUT_FILL_OUT"].ToString(), ShowType.Error);
                return;
            }

            // The typed text goes through GetMd5Dec before it is compared, because
            // LoginService.UserData.passWord holds that form, not the plain text.
            if (ChangePasswordService.GetMd5Dec(old_box.Password) != LoginService.UserData.passWord)
            {
                MessageBoxEx.Show(Application.Current.Resources["OLD_PASSWORD_WRONG"].ToString(), ShowType.Error);
                return;
            }

            if (new_box.Password != confirm_box.Password)
            {
                MessageBoxEx.Show(Application.Current.Resources["NEWPASSWORD_NOT_CONFIRM"].ToString(), ShowType.Error);
                return;
            }

            if (new ChangePasswordService().ChangePassword(new_box.Password))
            {
                // The cached value takes the new password's GetMd5Dec form, so a second change in
                // the same session checks against it. If ChangePassword returns false, no message
                // is shown and the window stays open.
                LoginService.UserData.passWord = ChangePasswordService.GetMd5Dec(new_box.Password);
                MessageBoxEx.Show(Application.Current.Resources["CHANGE_SUCCESS"].ToString(), ShowType.Success);
                this.Close();
            }
        }

        private void ButtonBase_OnClick(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        private void Back_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }
    }
}
