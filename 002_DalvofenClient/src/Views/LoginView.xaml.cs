/*
 * Drives the login screen: it switches between the login, register and reset-password panels,
 * shows localized status messages with an animation, and restores a remembered email and password.
 * The constructor stores itself in a static field. The view model's static calls (SetMessage,
 * RegisterButtonDisable60s, the password getters and Clear) all act on that last-built instance,
 * so a LoginView must exist before they run. On load, the saved login info from Config is
 * decrypted with the Windows data protection API. The email goes to the view model's Mail and the
 * password into the password box.
 */
using Dalvofen.Client.Controls;
using static Dalvofen.Core.Global;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Resources;
using System.Windows.Threading;

namespace Dalvofen.Client.Views;

/// <summary>
/// Interaction logic for LoginView.xaml
/// </summary>
public partial class LoginView : UserControl
{
    /// <summary>
    /// Last constructed view; every static member below reads its named controls through this
    /// field.
    /// </summary>
    private static LoginView _instance;
    /// <summary>
    /// Seconds left on the send-email cooldown; the timer tick counts it down and sets it back to
    /// 60 when it reaches zero.
    /// </summary>
    private int _second = 60;

    public LoginView()
    {
        InitializeComponent();
        _instance = this;
        // Preselects the language item whose Tag equals Config.Language; if no item matches, the
        // selection is left as it is.
        var item = lang_box.Items.Cast<ComboBoxItem>().FirstOrDefault(item => (string)item.Tag == Config.Language);
        if (item != null)
        {
            lang_box.SelectedItem = item;
        }
        this.Loaded += LoginView_Loaded;
    }

    private void LoginView_Loaded(object sender, RoutedEventArgs e)
    {
        // SavedLoginInfo is the JSON of a KeyValuePair: the email is the Key and the Value is the
        // base64 protected password written by LoginViewModel after a login with remember enabled.
        if (!string.IsNullOrEmpty(Config.SavedLoginInfo))
        {
            var info = JsonConvert.DeserializeObject<KeyValuePair<string, string>>(Config.SavedLoginInfo);
            Login_Pass_Control.Password = UnprotectPassword(info.Value);
            (((sender as FrameworkElement).DataContext as LoginViewModel)).Mail = info.Key;
        }
    }

    /// <summary>
    /// Reverses LoginViewModel.ProtectPassword: base64-decode, unprotect for the current Windows
    /// user, then UTF-8 decode. Null or empty input comes back unchanged. If the value is not
    /// base64, or cannot be decrypted under this user, the stored string itself is returned instead
    /// of throwing.
    /// </summary>
    private static string UnprotectPassword(string value)
    {
        if (string.IsNullOrEmpty(value))
            return value;
        try
        {
            byte[] data = ProtectedData.Unprotect(Convert.FromBase64String(value), null, DataProtectionScope.CurrentUser);
            return Encoding.UTF8.GetString(data);
        }
        catch (Exception ex) when (ex is FormatException || ex is CryptographicException)
        {
            return value;
        }
    }

    private void RegisterClick(object sender, MouseButtonEventArgs e)
    {
        RegisterContainer.Visibility = Visibility.Visible;
        LoginContainer.Visibility = Visibility.Collapsed;
        // LoadAnimation2 plays for the register panel, LoadAnimation for login and LoadAnimation3
        // for reset.
        var storyboard = (Storyboard)FindResource("LoadAnimation2");
        // A null key hides the register panel's message so an old one does not carry over.
        SetMessage(null, MessageType.Register);
        storyboard.Begin();
    }

    private void BackToLoginClick(object sender, MouseButtonEventArgs e)
    {
        FoundPassContainer.Visibility = Visibility.Collapsed;
        RegisterContainer.Visibility = Visibility.Collapsed;
        LoginContainer.Visibility = Visibility.Visible;
        var storyboard = (Storyboard)FindResource("LoadAnimation");
        SetMessage(null, MessageType.Login);
        storyboard.Begin();
    }

    /// <summary>
    /// Picks the message TextBlock for the panel given by type and aims the shared
    /// ShowMessageAnimation at it by name. A null or empty key hides it. Otherwise the text is dark
    /// green when success is true and dark red when not, and the animation replays. For example,
    /// SetMessage("LOGIN_SUCCESS", MessageType.Login, true) shows textblock_message in green.
    /// </summary>
    public static void SetMessage(string i18n_key, MessageType type, bool success = false)
    {
        TextBlock textblock = null;
        Storyboard storyboard = (Storyboard)_instance.FindResource("ShowMessageAnimation");
        switch (type)
        {
            case MessageType.Login:
                textblock = _instance.textblock_message;
                // The target name must match the element's x:Name, or the storyboard cannot
                // resolve its target.
                Storyboard.SetTargetName(storyboard, "textblock_message");
                break;
            case MessageType.Register:
                textblock = _instance.register_Message;
                Storyboard.SetTargetName(storyboard, "register_Message");
                break;
            case MessageType.ResetPassword:
                textblock = _instance.found_Message;
                Storyboard.SetTargetName(storyboard, "found_Message");
                break;
        }
        if (string.IsNullOrEmpty(i18n_key))
        {
            textblock.Visibility = Visibility.Hidden;
            return;
        }
        if (success)
        {
            textblock.Foreground = new SolidColorBrush(Colors.DarkGreen);
        }
        else
        {
            textblock.Foreground = new SolidColorBrush(Colors.DarkRed);

        }
        textblock.Visibility = Visibility.Visible;
        // A resource reference rather than a copied string, so the text follows later language
        // switches without another call.
        textblock.SetResourceReference(TextBlock.TextProperty, i18n_key);

        storyboard.Begin();
    }

    /// <summary>
    /// Disables both send buttons for 60 seconds with a countdown shown as their content. Each
    /// one-second tick lowers _second and shows it: 59, 58 … 1. At 0 the buttons are enabled again,
    /// _second goes back to 60, the SEND_EMAIL text is restored and the timer stops.
    /// </summary>
    public static void RegisterButtonDisable60s()
    {
        _instance.Register_Button.IsEnabled = false;
        _instance.Found_Button.IsEnabled = false;
        DispatcherTimer timer = new DispatcherTimer();
        timer.Interval = TimeSpan.FromSeconds(1);
        _instance.Register_Button.Content = 60;
        _instance.Found_Button.Content = 60;

        timer.Tick += (s, e) =>
        {
            _instance._second--;
            _instance.Register_Button.Content = _instance._second;
            _instance.Found_Button.Content = _instance._second;
            if (_instance._second < 1)
            {
                _instance.Register_Button.IsEnabled = true;
                _instance.Found_Button.IsEnabled = true;
                _instance._second = 60;
                // The localized caption is restored by resource reference because the countdown
                // replaced the content with a number.
                _instance.Register_Button.SetResourceReference(ContentControl.ContentProperty, "SEND_EMAIL");
                _instance.Found_Button.SetResourceReference(ContentControl.ContentProperty, "SEND_EMAIL");
                timer.Stop();
            }
        };

        timer.Start();
    }

    /// <summary>
    /// Passwords are read straight from the PasswordBox controls, because the view model has no
    /// bound property for them.
    /// </summary>
    public static string GetPassword()
    {
        return _instance.Login_Pass_Control.Password;
    }

    public static string GetRegisterPassword() => _instance.TextBox_RegisterPassword.Password;

    public static string GetRegisterConfirmPassword() => _instance.TextBox_RegisterConfirmPassword.Password;

    /// <summary>
    /// Only the reset panel's confirm box is read; it is the new password sent to the service.
    /// </summary>
    public static string GetResetPassword() => _instance.TextBox_foundConfirmPassword.Password;

    /// <summary>
    /// Empties the register and reset password boxes; the login password box is left as is.
    /// </summary>
    public static void Clear()
    {
        _instance.TextBox_RegisterConfirmPassword.Password = string.Empty;
        _instance.TextBox_RegisterPassword.Password = string.Empty;
        _instance.TextBox_foundConfirmPassword.Password = string.Empty;
    }

    private void LanguageChanged(object sender, SelectionChangedEventArgs e)
    {
        (Application.Current as App).ChangeLanguage(((FrameworkElement)(sender as HandyControl.Controls.ComboBox).SelectedItem).Tag.ToString());
    }

    private void AboutClick(object sender, MouseButtonEventArgs e)
    {
        AboutUI _about = new AboutUI()
        {
            Owner = Application.Current.MainWindow,
            WindowStartupLocation = WindowStartupLocation.CenterOwner
        };
        _about.ShowDialog();
        // Marks the click handled so it goes no further up the element tree.
        e.Handled = true;
    }

    private void open_PRIVACY_POLICY_window(object sender, RoutedEventArgs e)
    {
        RichTextBox textBox = new RichTextBox
        {
            Padding = new Thickness(20, 0, 20, 0),
            BorderThickness = new Thickness(0),
            IsReadOnly = true,
        };

        string readmeFile = "";
        // Chooses the policy RTF by language code; CN and CNT share the Chinese file.
        if (Config.Language == "CN" || Config.Language == "CNT")
            readmeFile = "PRIVACY_POLICY_CN.rtf";
        else if (Config.Language == "EN")
            readmeFile = "PRIVACY_POLICY_EN.rtf";
        else if (Config.Language == "JP")
            readmeFile = "PRIVACY_POLICY_JP.rtf";
        else if (Config.Language == "KO")
            readmeFile = "PRIVACY_POLICY_KO.rtf";
        else if (Config.Language == "NL")
            readmeFile = "PRIVACY_POLICY_NL.rtf";

        // The RTF is read from a resource compiled into the client assembly through a pack URI.
        StreamResourceInfo mystream = Application.GetResourceStream(new Uri("pack://application:,,,/Dalvofen.Client;component/Resource/" + readmeFile));
        // Loading into the range spanning the whole document replaces its content with the parsed
        // RTF.
        new TextRange(textBox.Document.ContentStart, textBox.Document.ContentEnd).Load(mystream.Stream, DataFormats.Rtf);
        mystream.Stream.Close();

        HandyControl.Controls.ScrollViewer viewer = new HandyControl.Controls.ScrollViewer()
        {
            Content = textBox,
            VerticalAlignment = VerticalAlignment.Stretch,
            HorizontalAlignment = HorizontalAlignment.Stretch,
            Margin = new Thickness(0, 30, 0, 0)
        };

        // The read-only scrolling viewer is shown as a modal dialog centred on the main window.
        CustomMessageBox box = new CustomMessageBox(viewer, 5)
        {
            WindowStartupLocation = WindowStartupLocation.CenterOwner,
            Owner = Application.Current.MainWindow
        };
        box.ShowDialog();
    }

    private void Found_pass_Click(object sender, RoutedEventArgs e)
    {
        FoundPassContainer.Visibility = Visibility.Visible;
        LoginContainer.Visibility = Visibility.Collapsed;
        var storyboard = (Storyboard)FindResource("LoadAnimation3");
        SetMessage(null, MessageType.ResetPassword);
        storyboard.Begin();
    }

    private void Email_focus(object sender, RoutedEventArgs e)
    {
        // The email tooltip stays open only while the field has focus.
        MyToolTip.IsOpen = true;
    }

    private void Email_unfocus(object sender, RoutedEventArgs e)
    {
        MyToolTip.IsOpen = false;
    }
}
