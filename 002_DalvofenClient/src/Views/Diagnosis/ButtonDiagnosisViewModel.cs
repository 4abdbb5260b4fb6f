using System;
using System.Collections.ObjectModel;
using System.Windows;
using CommunityToolkit.Mvvm.ComponentModel;
using SerialPortServiceNameSpace;

namespace Dalvofen.Client.Views.Diagnosis;

/// <summary>
/// Puts the button unit in test mode while the screen is open and lists each key it reports.
/// </summary>
public class ButtonDiagnosisViewModel : ObservableRecipient
{
    public ButtonDiagnosisViewModel(SerialPortService serialPortService)
    {
        SerialPortService = serialPortService;
    }

    public SerialPortService SerialPortService { get; }

    public ObservableCollection<string> Keys { get; } = new();

    private string _lastKey;
    public string LastKey { get => _lastKey; set => SetProperty(ref _lastKey, value); }

    void KeyDown(byte key)
    {
        Application.Current?.Dispatcher.Invoke(() =>
        {
            LastKey = $"0x{key:X2}";
            Keys.Insert(0, $"{DateTime.Now:HH:mm:ss}  0x{key:X2}");
        });
    }

    public void OnActive()
    {
        Keys.Clear();
        LastKey = string.Empty;
        SerialPortService.Functions.KeyDownEvent += KeyDown;
        SerialPortService.Functions.SetPBUTestMode(true);
    }

    public void OnDeactive()
    {
        SerialPortService.Functions.KeyDownEvent -= KeyDown;
        SerialPortService.Functions.SetPBUTestMode(false);
    }
}
