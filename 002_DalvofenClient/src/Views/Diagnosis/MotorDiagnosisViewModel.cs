using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Dalvofen.Client.Controls;
using Dalvofen.Core.Models;
using SerialPortServiceNameSpace;
using SerialPortServiceNameSpace.Models;

namespace Dalvofen.Client.Views.Diagnosis;

/// <summary>
/// Runs the motor test: reads identity and ride history, checks assist, turns the motor through
/// three speeds in running mode 1 while collecting running info and fault codes, asks the
/// technician about noise and opens the report with the seven fault flags in its order: motor,
/// controller, speed sensor, temperature sensor, torque sensor, cadence sensor, noise.
/// </summary>
public class MotorDiagnosisViewModel : ObservableRecipient
{
    static readonly int[] TestSpeeds = { 20, 50, 80 };

    public MotorDiagnosisViewModel(SerialPortService serialPortService)
    {
        SerialPortService = serialPortService;
    }

    public SerialPortService SerialPortService { get; }

    private string _status;
    public string Status { get => _status; set => SetProperty(ref _status, value); }

    private double _progress;
    public double Progress { get => _progress; set => SetProperty(ref _progress, value); }

    private bool _isRunning;
    public bool IsRunning { get => _isRunning; set => SetProperty(ref _isRunning, value); }

    public AsyncRelayCommand StartCommand => new(Start);

    public async Task Start()
    {
        var functions = SerialPortService.Functions;
        IsRunning = true;
        Progress = 0;
        Status = "READING_MOTOR";
        var info = await functions.GetMotorInfo();
        if (string.IsNullOrEmpty(info.FW))
        {
            IsRunning = false;
            MessageBoxEx.Show(Application.Current.Resources["POWER_OFF_TIP"].ToString(), ShowType.Error);
            return;
        }
        var history = await functions.GetMotorCyclingHistory() ?? new CyclingHistoryInfo();
        bool ready = false;
        CustomMessageBox.ShowSumbit(new MotorDiagnosisTip(), () => ready = true);
        if (!ready)
        {
            IsRunning = false;
            return;
        }

        Status = "CHECKING_ASSIST";
        bool assistOn = await functions.GetMomentStatus();
        Progress = 20;

        var samples = new List<MotorRunningInfo>();
        var faults = new List<int>();
        functions.MotorRunningInfoEvent = info => { lock (samples) samples.Add(info); };
        functions.MotorErrorEvent = code => { lock (faults) faults.Add(code); };
        Status = "RUNNING_MOTOR";
        functions.SetMotorRunningMode(1);
        foreach (var speed in TestSpeeds)
        {
            functions.AdjustMotorSpeed(speed);
            await Task.Delay(1500);
            Progress += 20;
        }
        functions.AdjustMotorSpeed(0);
        functions.SetMotorRunningMode(0);
        functions.MotorRunningInfoEvent = null;
        functions.MotorErrorEvent = null;

        bool noisy = false;
        MessageBoxEx.ShowSumbit(Application.Current.Resources["MOTOR_NOISE_QUESTION"].ToString(), () => noisy = true);
        Progress = 100;
        IsRunning = false;

        List<MotorRunningInfo> run;
        lock (samples) run = samples.ToList();
        bool turned = run.Any(s => s.电机转速 > 0);
        var isFault = new List<bool>
        {
            !turned,
            faults.Any(),
            turned && run.All(s => s.车速 == 0),
            run.Any(s => s.温度 < -20 || s.温度 > 120),
            !assistOn,
            turned && run.All(s => s.踏频 == 0),
            noisy,
        };
        MainWindow.ChangeView(new MotorDiagnosisReportView(history, info, isFault));
    }
}
