/*
 * Reads a connected motor's identity, error log and detail data through the serial port service,
 * then sends them with the user's contact details as a fault report. OnActive must run first. It
 * fills Model, SN, FW, Hardware, ErrorInfos and the stored detail objects, and it navigates back
 * without reading any log if the device returns no firmware version. Submit checks the typed
 * fields, serializes the stored detail objects to JSON, adds the logged-in user's company data and
 * posts the request on a worker thread. DisplayError gives the view a short list taken from
 * ErrorInfos.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using Autofac;
using CommonSerivces;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Dalvofen.Client.Controls;
using Dalvofen.Core.Models;
using Newtonsoft.Json;
using SerialPortNameSpace;
using SerialPortService = SerialPortServiceNameSpace.SerialPortService;

namespace Dalvofen.Client.Views;

public class HistoryInfoViewModel : ObservableRecipient
{
    #region field
    private List<string> _errorInfos;
    #endregion

    #region property

    /// <summary>
    /// Setting the list raises change notification for DisplayError, which is computed from it, so
    /// the view re-reads the filtered errors.
    /// </summary>
    public List<string> ErrorInfos
    {
        get => _errorInfos;
        set
        {
            _errorInfos = value;
            OnPropertyChanged("DisplayError");
        }
    }

    private string _model;

    public string Model
    {
        get => _model;
        set => SetProperty(ref _model, value);
    }

    private string _sn;

    public string SN
    {
        get => _sn;
        set => SetProperty(ref _sn, value);
    }


    private string _hardware;

    public string Hardware
    {
        get => _hardware;
        set => SetProperty(ref _hardware, value);
    }

    private string _fw;

    public string FW
    {
        get => _fw;
        set => SetProperty(ref _fw, value);
    }
    private string _contact;

    public string Contact
    {
        get => _contact;
        set => SetProperty(ref _contact, value);
    }

    private string _phone;

    public string Phone
    {
        get => _phone;
        set => SetProperty(ref _phone, value);
    }

    private int _type;

    /// <summary>
    /// Chooses the report label in Submit: 0 gives the after-sales work-order label, and any other
    /// value gives the test work-order label.
    /// </summary>
    public int Type
    {
        get => _type;
        set => SetProperty(ref _type, value);
    }

    private int _errorCategoryIndex;

    public int ErrorCategoryIndex
    {
        get => _errorCategoryIndex;
        set => SetProperty(ref _errorCategoryIndex, value);
    }
    /// <summary>
    /// Maps ErrorCategoryIndex 0 to 10 to a fault category label, which is sent as errorCategory;
    /// any other index gives UnKnowError. The value is read at the moment Submit builds the
    /// request.
    /// </summary>
    public string ErrorCategory => _errorCategoryIndex switch
    {
        0 => "电机故障",
        1 => "程序故障",
        2 => "码表故障",
        3 => "电缆线故障",
        4 => "马达座故障",
        5 => "力矩中轴故障",
        6 => "控制器故障",
        7 => "配件故障",
        8 => "显示故障",
        9 => "电池故障",
        10 => "其他故障",
        _ => "UnKnowError"
    };

    private string _faultDescription;

    public string FaultDescription
    {
        get => _faultDescription;
        set => SetProperty(ref _faultDescription, value);
    }
    #endregion
    #region Computed
    /// <summary>
    /// Keeps the entries at positions 0 to 5 before dropping null or empty ones, so blank entries
    /// still count towards the six. Each remaining entry is split on commas and only its fifth
    /// field is kept, so "a,b,c,d,E12,x" gives "E12". An entry with fewer than five fields makes
    /// the index throw.
    /// </summary>
    public List<string> DisplayError => ErrorInfos?
        .Where((item, index) => index < 6)
        .Where(item => !string.IsNullOrEmpty(item))
        .Select(item => item.Split(',')[4])
        .ToList();

    #endregion

    #region
    public object MotorDetailInfo;
    private SerialPortServiceNameSpace.Models.MotorRunningInfo MotorRunningInfo;
    private SerialPortServiceNameSpace.Models.BsmDetailInfo BsmDetailInfo;
    private SerialPortNameSpace.Models.MeterDetailInfo MeterDetailInfo;

    private List<string> BmsErrorInfo;
    #endregion
    public SerialPortService SerialPortService { get; }
    public AsyncRelayCommand SubmitCommand => new(() => Submit());

    public AsyncRelayCommand ReQueryCommand => new(() => OnActive());

    public ObservableCollection<AttachmentInfo> Attachments { get; set; } = new();

    public HistoryInfoViewModel(SerialPortService serialPortService)
    {
        this.SerialPortService = serialPortService;
    }

    public async Task OnActive()
    {
        MessageBoxEx.ShowAsync(Application.Current.Resources["SCANNING_DATA"].ToString());
        var motorInfo = await this.SerialPortService.Functions.GetMotorInfo();
        // An empty firmware version is treated as no reply from the motor. The POWER_OFF_TIP
        // message is shown and the view goes back before any log or detail data is read.
        if (string.IsNullOrEmpty(motorInfo.FW))
        {
            MessageBoxEx.Show(Application.Current.Resources["POWER_OFF_TIP"].ToString(), ShowType.Error);
            MainWindow.Back();
            return;
        }
        Model = motorInfo.Model;
        SN = motorInfo.SN;
        FW = motorInfo.FW;
        Hardware = motorInfo.HW;

        var errorAddress = await this.SerialPortService.Functions.GetMotorErrorAddress();
        // A null error address selects the older log reader; otherwise the log is read starting
        // from the returned address.
        if (errorAddress == null)
        {
            ErrorInfos = await this.SerialPortService.Functions.GetErrorLogOLDFunction();

        }
        else
        {
            ErrorInfos = await this.SerialPortService.Functions.GetErrorLog(errorAddress);
        }
        // These four objects are kept only so that Submit can serialize them into the report.
        MotorDetailInfo = await this.SerialPortService.Functions.GetMotorDetailInfo();
        MotorRunningInfo = await this.SerialPortService.Functions.GetMotorRunningInfo(false);
        BsmDetailInfo = await this.SerialPortService.Functions.GetBsmDetailInfo();
        MeterDetailInfo = await this.SerialPortService.Functions.GetMeterDetailInfo();
        MessageBoxEx.CloseAll();
    }

    public async Task Submit()
    {
        // Model and SN are not checked here because OnActive fills them from the device.
        if (new string[] { Contact, Phone, FaultDescription }.Any(string.IsNullOrEmpty))
        {
            MessageBoxEx.Show(Application.Current.Resources["CHECK_INPUT_FILL_OUT"].ToString(), ShowType.Error);
            return;
        }

        string errordata = string.Empty;
        // Adds a newline after every entry, including the last, so ["A", "B"] gives "A\nB\n".
        // ErrorInfos must already have been set by OnActive.
        ErrorInfos.ForEach(x => errordata += x + "\n");
        MotorErrorReq data = new()
        {
            companyName = LoginService.UserData.companyName,
            companySn = LoginService.UserData.companySn,
            companyId = LoginService.UserData.companyId.ToString(),
            addUserId = LoginService.UserData.id.ToString(),
            addUser = LoginService.UserData.userName,
            userCategroy = LoginService.UserData.userCategory.userCategoryName,
            model = Model,
            motorSn = SN,
            hardwareVersion = Hardware,
            softwareVersion = FW,
            errorData = errordata,
            contacts = Contact,
            contactsNumber = Phone,
            notes = FaultDescription,
            motorInfo = JsonConvert.SerializeObject(MotorDetailInfo),
            errorReporType = this.Type == 0 ? "售后工单" : "测试工单",
            motorRunningInfo = JsonConvert.SerializeObject(MotorRunningInfo),
            meterInfo = JsonConvert.SerializeObject(MeterDetailInfo),
            batteryInfo = JsonConvert.SerializeObject(BsmDetailInfo),
            attachments = Attachments.ToList(),
            errorCategory=ErrorCategory

        };

        // Sends the report on a worker thread. On success the submitted message is shown and the
        // view goes back; on failure the connection error message is shown.
        var rootobject = await Task.Run(() => new MotorErrorReportService().SendReport(data));
        if (rootobject.success)
        {
            MessageBoxEx.Show(Application.Current.Resources["SUBMITED"].ToString(), ShowType.Success);
            MainWindow.Back();
            return;
        }
        else
        {
            MessageBoxEx.Show(Application.Current.Resources["LOGIN_CONNECT_ERROR"].ToString(), ShowType.Error);
            return;
        }
    }


}
