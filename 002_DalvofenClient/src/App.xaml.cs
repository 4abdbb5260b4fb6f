using System;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using Autofac;
using Dalvofen.Client.Views;
using Dalvofen.Client.Views.Configuration;
using Dalvofen.Client.Views.Diagnosis;
using Dalvofen.Core;
using SerialPortServiceNameSpace;

namespace Dalvofen.Client;

/// <summary>
/// Loads the settings, builds the container every view model is resolved from, applies language
/// and theme and opens the main window.
/// </summary>
public partial class App : Application
{
    public static IContainer IOC { get; private set; }

    /// <summary>Raised with the new language tag after the user changes the language.</summary>
    public static Action<string> LanguageChanged;

    protected override void OnStartup(StartupEventArgs e)
    {
        base.OnStartup(e);
        Directory.CreateDirectory(Path.GetDirectoryName(Global.ConfigPath));
        Global.Config = Config.Load() ?? new Config();

        var builder = new ContainerBuilder();
        builder.RegisterType<SerialPortService>().SingleInstance();
        builder.RegisterType<MainWindowViewModel>().SingleInstance();
        builder.RegisterType<ConnectViewModel>().SingleInstance();
        builder.RegisterType<LoginViewModel>();
        builder.RegisterType<MotorDiagnosisViewModel>();
        builder.RegisterType<ButtonDiagnosisViewModel>();
        builder.RegisterType<FirmwareUpdateViewModel>();
        builder.RegisterType<MotorConfigurationViewModel>();
        builder.RegisterType<MeterConfigurationViewModel>();
        builder.RegisterType<MigicMotorConfigurationViewModel>();
        builder.RegisterType<HistoryInfoViewModel>();
        builder.RegisterType<HistoryInfoWithoutConnectViewModel>();
        builder.RegisterType<HistoryInfoLogViewModel>();
        builder.RegisterType<FAQViewViewModel>();
        builder.RegisterType<OrderPartsViewModel>();
        builder.RegisterType<OrderLogViewModel>();
        builder.RegisterType<BatteryInfoViewModel>();
        IOC = builder.Build();

        ChangeLanguage(Global.Config.Language, true);
        ChangeTheme(Global.Config.Theme, true);
        MainWindow = new MainWindow();
        MainWindow.Show();
    }

    /// <summary>
    /// Swaps the language dictionary. Unless called at start, the choice is saved and
    /// LanguageChanged is raised.
    /// </summary>
    public void ChangeLanguage(string tag, bool isStartup = false)
    {
        var dictionaries = Resources.MergedDictionaries;
        var old = dictionaries.FirstOrDefault(d => d.Source?.OriginalString.Contains("/Resource/Language/") == true);
        var language = new ResourceDictionary { Source = new Uri($"pack://application:,,,/Dalvofen.Client;component/Resource/Language/{tag}.xaml") };
        if (old != null) dictionaries.Remove(old);
        dictionaries.Add(language);
        if (isStartup) return;
        Global.Config.Language = tag;
        Global.Config.Save();
        LanguageChanged?.Invoke(tag);
    }

    /// <summary>Sets PrimaryColor and PrimaryBrush from a colour tag such as "#3071B9".</summary>
    public void ChangeTheme(string tag, bool isStartup = false)
    {
        var color = (Color)ColorConverter.ConvertFromString(tag);
        Resources["PrimaryColor"] = color;
        Resources["PrimaryBrush"] = new SolidColorBrush(color);
        if (isStartup) return;
        Global.Config.Theme = tag;
        Global.Config.Save();
    }
}
