/*
 * Drives the connection page. ConnectCommand sets CanConnect false, shows a loading notice and
 * awaits SerialPort.Connect. It then sets IsConnected and returns home on success, or shows a
 * message for the failure state. DisConnectCommand closes the port and clears IsConnected, and
 * Disposed runs that same command so leaving the page also disconnects.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Dalvofen.Client.Controls;
using Dalvofen.Core.Models;
using SerialPortServiceNameSpace;
using System.Windows;

namespace Dalvofen.Client.Views;

public class ConnectViewModel : ObservableRecipient
{
    private bool _isConnected;
    public bool IsConnected
    {
        get => _isConnected;
        set => SetProperty(ref _isConnected, value);
    }

    private bool _canConnect = true;
    public bool CanConnect
    {
        get => _canConnect;
        set => SetProperty(ref _canConnect, value);
    }

    public AsyncRelayCommand ConnectCommand { get; set; }
    public RelayCommand DisConnectCommand { get; set; }
    private readonly SerialPortService SerialPort;
    public ConnectViewModel(SerialPortService serialPort)
    {
        SerialPort = serialPort;

        // The command's can-execute check reads CanConnect, which the body sets false while
        // Connect runs and true again afterwards.
        ConnectCommand = new AsyncRelayCommand(
            async () =>
            {
                CanConnect = false;
                // ShowAsync is not awaited, so the connection attempt starts while the loading
                // notice is on screen.
                MessageBoxEx.ShowAsync(Application.Current.Resources["LOADING"].ToString());
                ConnectMessage connectMessage = await SerialPort.Connect();
                // CanConnect is set true again before the outcome is checked, so a retry is
                // possible after either success or failure.
                CanConnect = true;
                if (connectMessage.OpenSuccess)
                {
                    IsConnected = true;
                    MessageBoxEx.Show(Application.Current.Resources["LINK_SUCCESS"].ToString(), ShowType.Success);
                    MainWindow.BackToHome();
                }
                else
                {
                    // Only these three failure states produce a message. Any other state returns
                    // without showing anything.
                    switch (connectMessage.ConnectedFailedState)
                    {
                        case ConnectedState.COM_NOT_FOUND:
                            MessageBoxEx.Show(Application.Current.Resources["PORT_NOT_FOUND"].ToString(), ShowType.Error);
                            break;
                        case ConnectedState.COM_OPEN_FAILED:
                            MessageBoxEx.Show(Application.Current.Resources["PORT_OPEN_FAILED"].ToString(), ShowType.Error);
                            break;
                        case ConnectedState.MOTOR_QUERY_FAILED:
                            MessageBoxEx.Show(Application.Current.Resources["MOTOR_QUERY_FAILED"].ToString(), ShowType.Error);
                            break;
                    }
                }
            },
            () => CanConnect);
        DisConnectCommand = new RelayCommand(
            () =>
            {
                // Uses the constructor parameter, the same object stored in SerialPort. The
                // null-conditional call skips Close when it is null, and IsConnected is cleared
                // either way.
                serialPort?.Close();
                IsConnected = false;
            }
            );
    }

    internal void Disposed()
    {
        // RelayCommand without a parameter ignores the null argument, so this runs the same
        // disconnect steps as the button.
        DisConnectCommand.Execute(null);
    }
}
