/*
 * Backs the accessory-order form. When the view loads, OnActive reads motor and meter details
 * through the serial port service and fetches the sellable-goods categories from a web API using
 * the login token. The user edits rows in ErrorInfos, and each row picks a Sellgood and a
 * quantity. Submit looks up order details by SN, turns the rows into Accessory records and posts
 * one AccessoryOrder. The device fields it sends are the ones OnActive filled, so Submit relies on
 * OnActive having run first.
 */
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Net.Http.Json;
using System.Windows;
using System.Windows.Controls;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Dalvofen.Client.Controls;
using SerialPortNameSpace.Models;
using System.Collections.ObjectModel;
using System.Linq;
using System.Text.Json.Serialization;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;
using static Dalvofen.Core.Global;

namespace Dalvofen.Client.Views;

/// <summary>
/// OrderParts.xaml 的交互逻辑
/// </summary>
public partial class OrderPartsView : UserControl
{
    public OrderPartsView()
    {
        InitializeComponent();
        Loaded += OrderPartsView_Loaded;
    }

    private async void OrderPartsView_Loaded(object sender, RoutedEventArgs e)
    {
        await ((OrderPartsViewModel)DataContext).OnActive();
    }

    private void Back_Click(object sender, RoutedEventArgs e)
    {
        MainWindow.Back();
    }
}

public class OrderPartsViewModel : ObservableRecipient
{
    public object MotorDetailInfo;
    private string? _model;
    public string? Model
    {
        get => _model; set => SetProperty(ref _model, value);
    }
    private string? _sn;
    public string? SN
    {
        get => _sn; set => SetProperty(ref _sn, value);
    }
    private string? _meterModel;
    public string? MeterModel
    {
        get => _meterModel; set => SetProperty(ref _meterModel, value);
    }
    private string? _meterSn;
    public string? MeterSn
    {
        get => _meterSn; set => SetProperty(ref _meterSn, value);
    }

    private string? _hardware;
    public string? Hardware
    {
        get => _hardware; set => SetProperty(ref _hardware, value);
    }
    private string? _fw;
    public string? FW
    {
        get => _fw; set => SetProperty(ref _fw, value);
    }

    private string? _contact;
    public string? Contact
    {
        get => _contact; set => SetProperty(ref _contact, value);
    }
    private string? _phone;
    public string? Phone
    {
        get => _phone; set => SetProperty(ref _phone, value);
    }

    private string? _email;
    public string? Email
    {
        get => _email; set => SetProperty(ref _email, value);
    }
    private string? _address;
    public string? Address
    {
        get => _address; set => SetProperty(ref _address, value);
    }
    private string? _remark;
    public string? Remark
    {
        get => _remark; set => SetProperty(ref _remark, value);
    }

    private List<CatlogResData>? _catlogs;
    public List<CatlogResData>? Catlogs { get => _catlogs; set => SetProperty(ref _catlogs, value); }
    /// <summary>
    /// Set once by the constructor and used only by OnActive for the serial reads.
    /// </summary>
    public SerialPortServiceNameSpace.SerialPortService SerialPortService { get; }

    public RelayCommand AddCommand
    {
        get => new RelayCommand(() =>
        {
            // Appends a blank row whose Quantity starts at 1.
            ErrorInfos.Add(new Accessory());
        });
    }
    public AsyncRelayCommand SubmitCommand
    {
        get => new AsyncRelayCommand(Submit);
    }
    public RelayCommand<Accessory> RemoveCommand
    {
        get => new RelayCommand<Accessory>(item =>
        {
            // Accessory does not override Equals, so this removes the exact row instance passed
            // from the view. If every row is removed the list is empty, and Submit then posts no
            // accessories.
            ErrorInfos.Remove(item);
        });
    }

    public AsyncRelayCommand ReQueryCommand
    {
        get => new AsyncRelayCommand(OnActive);
    }
    /// <summary>
    /// Starts with one blank row, so the form shows an entry line before Add is pressed.
    /// </summary>
    public ObservableCollection<Accessory> ErrorInfos { get; set; } = new ObservableCollection<Accessory>(new Accessory[] { new Accessory() });

    public OrderPartsViewModel(SerialPortServiceNameSpace.SerialPortService serialPortService)
    {
        SerialPortService = serialPortService;
    }
    public async Task OnActive()
    {
        // The loading box is not awaited, so the serial reads start while it is showing. It is
        // closed after both reads and before the HTTP request.
        MessageBoxEx.ShowAsync(Application.Current.Resources["LOADING"].ToString());
        var motor = await SerialPortService.Functions.GetMotorInfo();
        // A null or empty FW is taken as no motor answer, and the four motor fields then keep
        // their previous values.
        if (!string.IsNullOrEmpty(motor.FW))
        {
            Model = motor.Model;
            SN = motor.SN;
            FW = motor.FW;
            Hardware = motor.HW;
        }
        var meter = await SerialPortService.Functions.GetPBUInfo();
        if (meter != null)
        {
            MeterModel = meter.Model;
            MeterSn = meter.SN;
        }
        MessageBoxEx.CloseAll();

        using var client = new HttpClient
        {
            DefaultRequestHeaders =
            {
                Authorization = new System.Net.Http.Headers.AuthenticationHeaderValue("Bearer", CommonSerivces.LoginService.Token),
            }
        };
        const string url = "https://api.vendor.example/api/sellGoodsCategory";
        try
        {
            // The language match is case-sensitive: "CN" sends language=CN, while "cn" or any
            // other value sends EN. GetFromJsonAsync throws on a non-success status, which lands
            // in the catch below.
            var response = await client.GetFromJsonAsync<CatlogRes>(url + "?language=" + (Config.Language == "CN" ? "CN" : "EN"));
            Catlogs = response.data.ToList();
        }
        catch (Exception e)
        {
            // On failure, Catlogs keeps whatever it held before.
            Log.Error(e.ToString());
            MessageBoxEx.Show(Application.Current.Resources["LOGIN_CONNECT_ERROR"].ToString(), ShowType.Error);
            return;
        }

    }

    public async Task Submit()
    {
        MessageBoxEx.ShowAsync(Application.Current.Resources["LOADING"].ToString());
        try
        {
            // Stays an empty string when the order lookup returns a non-success status; the order
            // is still posted in that case.
            var BasicInfo = "";
            using var client = new HttpClient();
            var res = await client.GetAsync("https://api.vendor.example:924/api/orderquery?sn=" + SN);
            if (res.IsSuccessStatusCode)
            {
                var content = await res.Content.ReadAsStringAsync();
                // Only the order property of the returned JSON object is kept, as its JSON text.
                BasicInfo =
                    JObject.Parse(content)["order"]
                        .ToString();
            }
            // Rows are rebuilt rather than sent as they are. Only the picture, productModel, name
            // and quantity are copied, so the posted accessories carry no Sellgood object.
            var accessories =
                ErrorInfos
                    .ToList()
                    .Select(item => new Accessory
                    {
                        ImageUrl = item.Sellgood.picture,
                        Model = item.Sellgood.productModel,
                        AccessoryName = item.AccessoryName,
                        Quantity = item.Quantity
                    })
                    .ToList();
            // The token header is added after the order lookup, so only the POST below carries it.
            client.DefaultRequestHeaders.Add("authorization", $"Bearer {CommonSerivces.LoginService.Token}");
            // PostAsJsonAsync serializes with the System.Text.Json web defaults, which give
            // camelCase names and leave out the JsonIgnore properties. EnsureSuccessStatusCode
            // turns a failed status into an exception for the catch. The response body is read but
            // not used.
            await (await client
                      .PostAsJsonAsync("https://api.vendor.example/api/accessoryOrders",
                                       new AccessoryOrder
                                       {
                                           BasicInfo = BasicInfo,
                                           UserId = CommonSerivces.LoginService.UserID,
                                           MotorModel = Model,
                                           MotorSN = SN,
                                           MeterModel = MeterModel,
                                           MeterSN = MeterSn,
                                           Recipient = Contact,
                                           Phone = Phone,
                                           Email = Email,
                                           ShippingAddress = Address,
                                           AddedBy = CommonSerivces.LoginService.UserData.name,
                                           Remarks = Remark,
                                           AccessoryOrderAddTime = DateTime.Now,
                                           Accessories = accessories
                                       })).EnsureSuccessStatusCode()
                      .Content.ReadAsStringAsync();
        }
        catch (Exception e)
        {
            // The order was not sent: the view stays open with what was entered.
            Log.Error(e.ToString());
            MessageBoxEx.Show(e.Message, ShowType.Error);
            return;
        }
        // Reached only after a successful post: the loading box closes and the view navigates
        // back.
        MessageBoxEx.CloseAll();
        MessageBoxEx.Show(Application.Current.Resources["SUBMITED"].ToString(), ShowType.Success);
        MainWindow.Back();
    }
}

/// <summary>
/// Request body for one accessory order. Submit never sets OrderNumber or PostalCode, so they are
/// sent as null.
/// </summary>
public class AccessoryOrder
{
    /// <summary>
    /// JsonIgnore here is the System.Text.Json attribute, which is the serializer PostAsJsonAsync
    /// uses, so Id is not written to the request body.
    /// </summary>
    [System.Text.Json.Serialization.JsonIgnore]
    public Guid? Id { get; set; }

    public Guid? UserId { get; set; }
    public string? OrderNumber { get; set; }
    public string? BasicInfo { get; set; }
    public string? MotorModel { get; set; }
    public string? MotorSN { get; set; }
    public string? MeterModel { get; set; }
    public string? MeterSN { get; set; }
    public string? Recipient { get; set; }
    public string? Phone { get; set; }
    public string? Email { get; set; }
    public string? ShippingAddress { get; set; }
    public string? PostalCode { get; set; }
    public string? AddedBy { get; set; }
    public string? Remarks { get; set; }
    public DateTime AccessoryOrderAddTime { get; set; }
    public ICollection<Accessory>? Accessories { get; set; }
}
/// <summary>
/// Serves two roles. It is the form row bound to the view, holding the chosen Sellgood, and it is
/// the posted order line, where only the copied fields are filled.
/// </summary>
public class Accessory
{
    [System.Text.Json.Serialization.JsonIgnore]
    public Guid? Id { get; set; }

    /// <summary>
    /// As with Id, the link to the parent order is left out of the JSON.
    /// </summary>
    [System.Text.Json.Serialization.JsonIgnore]
    public Guid? AccessoryOrderId { get; set; }
    public string? MaterialCode { get; set; }
    public string? AccessoryName { get; set; }
    public string? Model { get; set; }
    public string? Specification { get; set; }
    public string? ImageUrl { get; set; }

    public Sellgood? Sellgood { get; set; }
    public int Quantity { get; set; } = 1;
}

/// <summary>
/// Response of the category endpoint. The lowercase names match the JSON, and the web defaults read
/// names case-insensitively in any case.
/// </summary>
public class CatlogRes
{
    public bool success { get; set; }
    public CatlogResData[] data { get; set; }
}
#nullable disable
/// <summary>
/// Nullable annotations are off from here on, so these reference properties raise no warnings when
/// the JSON leaves them unset.
/// </summary>
public class CatlogResData
{
    public string id { get; set; }
    public string sellGoodsCategoryName { get; set; }
    public string language { get; set; }
    public object sellGoodsCategoryDescription { get; set; }
    public Sellgood[] sellGoods { get; set; }
}

/// <summary>
/// Properties typed object accept any JSON value, and System.Text.Json stores them as JsonElement.
/// Submit reads only picture and productModel from a chosen item.
/// </summary>
public class Sellgood
{
    public string id { get; set; }
    public string sellGoodsCategoryId { get; set; }
    public object productName { get; set; }
    public object productNumber { get; set; }
    public string productModel { get; set; }
    public string language { get; set; }
    public string describe { get; set; }
    public string interfaceType { get; set; }
    public object lineLength { get; set; }
    public object feature { get; set; }
    public string picture { get; set; }
    public object adaptation { get; set; }
    public object sort { get; set; }
    public string baudRate { get; set; }
    public string ratedPower { get; set; }
    public string ratedVoltage { get; set; }
    public string maxDriveTorque { get; set; }
    public string lampVoltage { get; set; }
    public DateTime addTime { get; set; }
    public object remarks { get; set; }
    public object spareOne { get; set; }
    public object spareTwo { get; set; }
    public object spareThree { get; set; }
}
