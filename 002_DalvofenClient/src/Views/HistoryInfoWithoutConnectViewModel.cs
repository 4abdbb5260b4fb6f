/*
 * Collects a fault report entered by hand when no motor is connected and posts it to the report
 * service. The user types the model, serial number, versions, contact details and fault
 * description. Submit requires all of these except the two versions. It sends an empty error log
 * and an empty motor detail object, and adds the logged-in user's company data before posting on a
 * worker thread.
 */
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using CommonSerivces;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Dalvofen.Client.Controls;
using Dalvofen.Core.Models;
using Newtonsoft.Json;
using SerialPortNameSpace;
using SerialPortServiceNameSpace.Models;

namespace Dalvofen.Client.Views;

public class HistoryInfoWithoutConnectViewModel : ObservableRecipient
{

    #region
    private string _model;


    public object MotorDetailInfo;

    private int _type;
    /// <summary>
    /// In Submit, 0 selects the after-sales work-order label and any other value selects the test
    /// work-order label.
    /// </summary>
    public int Type
    {
        get => _type;
        set => SetProperty(ref _type, value);
    }

    private string _sn;
    #endregion


    public string Model
    {
        get => _model;
        set => SetProperty(ref _model, value);
    }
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

    private string _faultDescription;

    public string FaultDescription
    {
        get => _faultDescription;
        set => SetProperty(ref _faultDescription, value);
    }

    private int _errorCategoryIndex;

    public int ErrorCategoryIndex
    {
        get => _errorCategoryIndex;
        set => SetProperty(ref _errorCategoryIndex, value);
    }
    /// <summary>
    /// Maps ErrorCategoryIndex 0 to 10 to a fault category label; any other index gives
    /// UnKnowError.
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
    public ObservableCollection<AttachmentInfo> Attachments { get; set; } = new();

    public AsyncRelayCommand SubmitCommand => new(() => Submit());
    public async Task Submit()
    {
        // With no device to read from, SN and Model come from user input and so are required as
        // well; Hardware and FW may stay empty.
        if (new string[] { Contact, Phone, FaultDescription, SN,Model}.Any(string.IsNullOrEmpty))
        {
            MessageBoxEx.Show(Application.Current.Resources["CHECK_INPUT_FILL_OUT"].ToString(), ShowType.Error);
            return;
        }

        // No log can be read without a device, so the report carries an empty error string.
        string errordata = string.Empty;

        // The motor detail JSON is built from a newly created, empty MotorDetailInfo, and the
        // running, meter and battery fields are not set.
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
            motorInfo = JsonConvert.SerializeObject(new SerialPortServiceNameSpace.Models.MotorDetailInfo()),
            attachments = Attachments.ToList(),
            errorReporType = this.Type == 0 ? "售后工单" : "测试工单",
            errorCategory=ErrorCategory

        };

        // On success the user is told the report was submitted and is returned to the previous
        // view; on failure the connection error message is shown.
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
