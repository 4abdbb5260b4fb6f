/*
 * Shows the order log. The view asks its view model to load the list when the view is loaded and
 * again whenever the pager changes. The view model switches between the list and the detail of one
 * order, and its two commands toggle ShowDetail together with the MainWindow.Animation calls.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using HandyControl.Data;

namespace Dalvofen.Client.Views;

/// <summary>
/// OrderLog.xaml 的交互逻辑
/// </summary>
public partial class OrderLog : UserControl
{
    public OrderLog()
    {
        InitializeComponent();
        Loaded += OrderLog_Loaded;
    }

    private async void OrderLog_Loaded(object sender, RoutedEventArgs e)
    {
        await ((OrderLogViewModel)DataContext).ToPage();
    }

    private void Back_Click(object sender, RoutedEventArgs e)
    {
        MainWindow.Back();
    }

    /// <summary>
    /// The page number in e is not used: ToPage takes no argument and reloads the whole log.
    /// </summary>
    private async void PageChanged(object sender, FunctionEventArgs<int> e)
    {
        var vm = (OrderLogViewModel)DataContext;
        await vm.ToPage();
    }
}

public class OrderLogViewModel : ObservableRecipient
{
    private List<CommonService.OrderLogModel> orderLogModel;
    public List<CommonService.OrderLogModel> OrderLogModel
    {
        get => orderLogModel;
        set => SetProperty(ref orderLogModel, value);
    }

    private CommonService.OrderLogModel _order;

    public CommonService.OrderLogModel Order
    {
        get => _order;
        set => SetProperty(ref _order, value);
    }

    private bool showDetail;

    public bool ShowDetail
    {
        get => showDetail;
        set => SetProperty(ref showDetail, value);
    }

    public RelayCommand<CommonService.OrderLogModel> ShowDetailCommand
    {
        // Order is set before ShowDetail, so the detail panel already has its data when it becomes
        // visible.
        get => new RelayCommand<CommonService.OrderLogModel>(async item =>
        {
            Order = item;
            ShowDetail = true;
            MainWindow.Animation(false);
        });
    }

    public RelayCommand BackCommand
    {
        get => new RelayCommand(() =>
        {
            ShowDetail = false;
            MainWindow.Animation(true);
        });
    }

    public OrderLogViewModel(SerialPortServiceNameSpace.SerialPortService serialPortService)
    {
    }

    public async Task ToPage()
    {
        // QueryLog is called synchronously. Its data list replaces OrderLogModel as a whole, which
        // raises one change notification for the bound list.
        OrderLogModel = (new CommonService.OrderPartsService().QueryLog()).data;
    }
}
