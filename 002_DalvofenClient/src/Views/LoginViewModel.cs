/*
 * Holds the fields of the login, register and reset-password forms and runs their four async
 * commands. Each command checks its inputs and shows a localized message through LoginView's
 * static helpers. It then calls a service inside Task.Run and, after the await, reads the result
 * and updates the view. Passwords come from LoginView rather than from properties here, so the
 * view must exist when a command runs. A successful login broadcasts the user type through
 * WeakReferenceMessenger, saves or clears the remembered credentials in Config, then switches the
 * main window to ConnectView.
 */
using CommonSerivces;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using CommunityToolkit.Mvvm.Messaging;
using Dalvofen.Client.Controls;
using static Dalvofen.Core.Global;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Documents;

namespace Dalvofen.Client.Views;

/// <summary>
/// Properties use SetProperty, which raises PropertyChanged only when the new value differs from
/// the old one.
/// </summary>
public class LoginViewModel : ObservableRecipient
{
    private string _country;
    private string _realName;
    private string _mail;
    private string _registerMail;
    private string _companyName;
    private string _companyAddress;
    private string _phoneNumber;
    private bool _loading;
    private bool remberPassword;
    private bool agreePrivacyPolicy;

    public string Country { get => _country; set => SetProperty(ref _country, value); }
    public string RealName { get => _realName; set => SetProperty(ref _realName, value); }
    public string Mail { get => _mail; set => SetProperty(ref _mail, value); }
    public string RegisterMail { get => _registerMail; set => SetProperty(ref _registerMail, value); }
    public string CompanyName { get => _companyName; set => SetProperty(ref _companyName, value); }
    public string CompanyAddress { get => _companyAddress; set => SetProperty(ref _companyAddress, value); }

    public string PhoneNumber { get => _phoneNumber; set => SetProperty(ref _phoneNumber, value); }

    public bool Loading { get => _loading; set => SetProperty(ref _loading, value); }

    public bool RemberPassword { get => remberPassword; set => SetProperty(ref remberPassword, value); }

    public bool AgreePrivacyPolicy { get => agreePrivacyPolicy; set => SetProperty(ref agreePrivacyPolicy, value); }

    private string _verifyCode;
    public string VerifyCode { get => _verifyCode; set => SetProperty(ref _verifyCode, value); }

    public AsyncRelayCommand Login { get; set; }

    public AsyncRelayCommand Register { get; set; }

    public AsyncRelayCommand FoundPass { get; set; }

    public AsyncRelayCommand SendEmail { get; set; }

    public LoginViewModel()
    {
        // Both boxes start checked when credentials were saved earlier, since saving needed an
        // agreed, successful login.
        RemberPassword = !string.IsNullOrEmpty(Config.SavedLoginInfo);
        // Assigning the field skips change notification; bindings attached after construction
        // still read the value.
        agreePrivacyPolicy = !string.IsNullOrEmpty(Config.SavedLoginInfo);

        Login = new AsyncRelayCommand(async () =>
        {
            // The password is read from the view; checks run after it is read.
            string Password = LoginView.GetPassword();
            // Agreement is checked first, so its tip wins when fields are also empty.
            if (!agreePrivacyPolicy)
            {
                LoginView.SetMessage("PRIVACY_POLICY_TIP", MessageType.Login);
                Loading = false;
                return;
            }
            // True if Mail or Password is null or empty.
            if (new[] { Mail, Password }.Any(string.IsNullOrEmpty))
            {
                LoginView.SetMessage("login_nonvalue_tip",MessageType.Login);
                Loading = false;
                return;
            }
            else
            {
                LoginView.SetMessage(null, MessageType.Login);
            }
            Loading = true;
            // The network call runs on the thread pool; the await returns to the caller's context,
            // so the UI updates that follow run there.
            var rootObj = await Task.Run(() =>
            {
                return new LoginService().Login(Mail, Password);
            });

            if (rootObj.success == true)
            {
                // Maps the account category to a user type: "saleAfter" gives Dealer, and "OEM"
                // matches in any case (e.g. "oem"). The three other names must match exactly. Any
                // other category is rejected before anything is broadcast or saved.
                if (rootObj.data.userCategoryName == "saleAfter")
                {
                    WeakReferenceMessenger.Default.Send<UserTypeMessage>(new UserTypeMessage(UserType.Dealer));
                }
                else if (rootObj.data.userCategoryName.ToUpper() == "OEM")
                {
                    WeakReferenceMessenger.Default.Send<UserTypeMessage>(new UserTypeMessage(UserType.OEM));
                }
                else if (rootObj.data.userCategoryName == "PelnenixAdmin")
                {
                    WeakReferenceMessenger.Default.Send<UserTypeMessage>(new UserTypeMessage(UserType.PelnenixAdmin));
                }
                else if (rootObj.data.userCategoryName == "PelnenixService")
                {
                    WeakReferenceMessenger.Default.Send<UserTypeMessage>(new UserTypeMessage(UserType.PelnenixService));
                }
                else if (rootObj.data.userCategoryName == "PelnenixProduction")
                {
                    WeakReferenceMessenger.Default.Send<UserTypeMessage>(new UserTypeMessage(UserType.PelnenixProduction));
                }
                else
                {
                    LoginView.SetMessage("LOGIN_USER_NOT_SUPPORT", MessageType.Login);
                    Loading = false;
                    return;
                }

                LoginView.SetMessage("LOGIN_SUCCESS", MessageType.Login, true);
                // When remember is checked, the email and the protected password are stored as
                // JSON; otherwise the saved info is cleared. Config.Save persists either result.
                if (RemberPassword)
                {
                    Config.SavedLoginInfo = JsonConvert.SerializeObject(new KeyValuePair<string, string>(Mail, ProtectPassword(Password)));
                }
                else
                {
                    Config.SavedLoginInfo = null;
                }
                Config.Save();

                // The one-second pause keeps the success message visible before the view changes.
                await Task.Delay(1000);
                MainWindow.ChangeView(new ConnectView());
            }
            else
            {

                // Each known failure code maps to its own message key. The earlier
                // SetMessage(null) already hid the old text, so an unknown code leaves the message
                // hidden.
                if (rootObj.Message == "nouser")
                {
                    LoginView.SetMessage("LOGIN_USER_NOT_FOUND", MessageType.Login);
                }

                if (rootObj.Message == "passwrong")
                {
                    LoginView.SetMessage("LOGIN_WRONGPASS_TIP", MessageType.Login);
                }

                if (rootObj.Message == "connectfail")
                {
                    LoginView.SetMessage("LOGIN_CONNECT_ERROR", MessageType.Login);
                }

                if (rootObj.Message == "USER_DISABLED")
                {
                    LoginView.SetMessage("USER_DISABLED", MessageType.Login);
                }

                if (rootObj.Message == "ACCOUNT_UNDER_REVIEW")
                {
                    LoginView.SetMessage("ACCOUNT_UNDER_REVIEW", MessageType.Login);
                }

                // Asks the user to complete the tutorial and, on submit, opens it in the default
                // browser with the language and LoginService.UserID. Only "CN" gives "cn"; "CNT"
                // and every other language give "en".
                if (rootObj.Message == "NOT_STUDY")
                {
                    MessageBoxEx.ShowSumbit((Application.Current.Resources["NOT_LEARN_TIP"]).ToString(), () =>
                    {
                        string lang = Config.Language.ToLower() == "cn" ? "cn" : "en";
                        string url = $"https://tutorial.example?lang={lang}&id={LoginService.UserID}";
                        Process.Start(new ProcessStartInfo(url) { UseShellExecute = true });
                    });
                }
            }

            // Loading is cleared on every failure path, as the success path has no return.
            Loading = false;
        });

        // Sends the reset code. It needs a non-empty RegisterMail and asks ChangePasswordService
        // whether the address exists. If it does, a success message shows and both send buttons
        // begin the 60-second cooldown.
        SendEmail = new(async () =>
        {
            if (new[] { RegisterMail}.Any(string.IsNullOrEmpty))
            {
                LoginView.SetMessage("EMAIL_NOVALUE", MessageType.ResetPassword);
                Loading = false;
                return;
            }

            LoginView.SetMessage(null, MessageType.ResetPassword);
            var success = await Task.Run(() =>
            {
                return new ChangePasswordService().QueryEmailExist(RegisterMail);
            });

            if (success)
            {
                LoginView.SetMessage("FOUNDPASS_EMAIL_SEND", MessageType.ResetPassword, true);
                LoginView.RegisterButtonDisable60s();
            }
            else
            {
                LoginView.SetMessage("INVALID_EMAIL_ADDRESS", MessageType.ResetPassword);
            }
        });

        // Resets the password with the emailed code. Email, code and new password must all be
        // filled in. On success the password boxes, RegisterMail and VerifyCode are cleared; any
        // failure is shown as an invalid code.
        FoundPass = new(async () =>
        {
            string pass = LoginView.GetResetPassword();

            if (new[] { RegisterMail, VerifyCode, pass}.Any(string.IsNullOrEmpty))
            {
                LoginView.SetMessage("CHECK_INPUT_FILL_OUT", MessageType.ResetPassword);
                Loading = false;
                return;
            }
            Loading = true;

            var rootObj = await Task.Run(() => new ChangePasswordService().FindChangeMyPassword(VerifyCode, RegisterMail, pass));
            if (rootObj.success == true)
            {
                LoginView.SetMessage("CHANGE_SUCCESS", MessageType.ResetPassword, true);
                LoginView.Clear();
                RegisterMail = string.Empty;
                VerifyCode= string.Empty;
                Loading = false;
            }
            else
            {
                LoginView.SetMessage("INVAILD_VERIFY_CODE", MessageType.ResetPassword);
                Loading = false;
            }
        });

        // Registration checks run in order: agreement, then all eight inputs non-empty, then a
        // matching confirmation. For example, "abc" against "abd" shows PASSWORD_NOT_MATCH and no
        // service call is made.
        Register = new(async () =>
        {
            string pass = LoginView.GetRegisterPassword();
            string confirmPass = LoginView.GetRegisterConfirmPassword();

            if (!agreePrivacyPolicy)
            {
                LoginView.SetMessage("PRIVACY_POLICY_TIP", MessageType.Register);
                Loading = false;
                return;
            }

            if (new[] { RegisterMail, CompanyAddress, CompanyName, PhoneNumber, pass, confirmPass, RealName, Country}.Any(string.IsNullOrEmpty))
            {
                LoginView.SetMessage("CHECK_INPUT_FILL_OUT", MessageType.Register);
                Loading = false;
                return;
            }

            if (confirmPass != pass)
            {
                LoginView.SetMessage("PASSWORD_NOT_MATCH", MessageType.Register);
                Loading = false;
                return;
            }
            else
            {
                LoginView.SetMessage(null, MessageType.Register);
            }

            Loading = true;

            var result = await Task.Run(() =>
            {
                return new LoginService().RegisterUser(RegisterMail, pass, CompanyName, CompanyAddress, PhoneNumber,Country,RealName);
            });

            // Success shows the sent-email notice and starts the shared cooldown; any failed
            // result is reported as an already registered account.
            if (result.success)
            {
                LoginView.SetMessage("REGISTER_EMAIL_SENT", MessageType.Register, true);
                LoginView.RegisterButtonDisable60s();
            }
            else
            {
                LoginView.SetMessage("REGISTER_REGISTERED", MessageType.Register);

            }
            Loading = false;
        });
    }

    /// <summary>
    /// Encrypts the UTF-8 password with the Windows data protection API, so only the current
    /// Windows user can decrypt it. Base64 makes it fit in the JSON string;
    /// LoginView.UnprotectPassword reverses it.
    /// </summary>
    private static string ProtectPassword(string password)
    {
        byte[] data = ProtectedData.Protect(Encoding.UTF8.GetBytes(password), null, DataProtectionScope.CurrentUser);
        return Convert.ToBase64String(data);
    }
}

/// <summary>
/// Carries the logged-in UserType to any recipient registered for it on
/// WeakReferenceMessenger.Default.
/// </summary>
public class UserTypeMessage : CommunityToolkit.Mvvm.Messaging.Messages.ValueChangedMessage<UserType>
{
    public UserTypeMessage(UserType value) : base(value)
    {

    }
}
