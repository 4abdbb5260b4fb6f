/*
 * Gives XAML bindings one property per view model. Each read of a property resolves that type from
 * the Autofac container App.IOC, which also supplies its constructor arguments, such as the
 * SerialPortService taken by MainWindowViewModel and ConnectViewModel. Whether repeated reads
 * return one shared instance or a new one depends on how each type is registered with the
 * container.
 */
using Autofac;
using Dalvofen.Client.Views;
using Dalvofen.Client.Views.Configuration;
using Dalvofen.Client.Views.Diagnosis;

namespace Dalvofen.Client;

public class ViewModelLocator
{
    /// <summary>
    /// Resolution happens on every property read, not once per locator. Two bindings to this
    /// property get the same object only if the container registration makes it shared.
    /// </summary>
    public MainWindowViewModel MainWindowViewModel => App.IOC.Resolve<MainWindowViewModel>();
    public LoginViewModel LoginViewModel => App.IOC.Resolve<LoginViewModel>();
    public ConnectViewModel ConnectViewModel => App.IOC.Resolve<ConnectViewModel>();
    public MotorDiagnosisViewModel MotorDiagnosisViewModel => App.IOC.Resolve<MotorDiagnosisViewModel>();
    public ButtonDiagnosisViewModel ButtonDiagnosisViewModel => App.IOC.Resolve<ButtonDiagnosisViewModel>();
    public FirmwareUpdateViewModel FirmwareUpdateViewModel => App.IOC.Resolve<FirmwareUpdateViewModel>();
    public MotorConfigurationViewModel MotorConfigurationViewModel => App.IOC.Resolve<MotorConfigurationViewModel>();
    public MeterConfigurationViewModel MeterConfigurationViewModel => App.IOC.Resolve<MeterConfigurationViewModel>();
    public MigicMotorConfigurationViewModel MigicMotorConfigurationViewModel => App.IOC.Resolve<MigicMotorConfigurationViewModel>();
    public HistoryInfoViewModel HistoryInfoViewModel => App.IOC.Resolve<HistoryInfoViewModel>();
    public HistoryInfoWithoutConnectViewModel HistoryInfoWithoutConnectViewModel => App.IOC.Resolve<HistoryInfoWithoutConnectViewModel>();
    public HistoryInfoLogViewModel HistoryInfoLogViewModel => App.IOC.Resolve<HistoryInfoLogViewModel>();
    public FAQViewViewModel FAQViewViewModel => App.IOC.Resolve<FAQViewViewModel>();
    public OrderPartsViewModel OrderPartsViewModel => App.IOC.Resolve<OrderPartsViewModel>();
    public OrderLogViewModel OrderLogViewModel => App.IOC.Resolve<OrderLogViewModel>();
    public BatteryInfoViewModel BatteryInfoViewModel => App.IOC.Resolve<BatteryInfoViewModel>();
}
