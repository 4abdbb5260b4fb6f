/*
 * Lists the logged-in user's past fault reports page by page, opens one report's feedback detail,
 * and sends a complaint about the opened report. ToPage runs the report query on a worker thread,
 * then replaces the list and the paging values. ShowDetailCommand stores the chosen report, and
 * Complaint reads it later, so a report must be opened before a complaint can be sent.
 * ShowDetailCommand and BackCommand switch ShowDetail and call the main window animation in
 * opposite directions.
 */
using System;
using System.Collections.Generic;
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

public class HistoryInfoLogViewModel : ObservableRecipient
{
    #region FIELDS
    private List<ErrorReportedData> errorReportedData;
    private List<Oemerrorfeedback> oemerrorfeedbacks;
    private bool showDetail = false;
    private string recordSn;
    private string progress;
    private int currentPage = 0;
    private int pageCount = 0;

    #endregion
    #region property
    public List<ErrorReportedData> ErrorReportedData
    {
        get => errorReportedData;
        set => SetProperty(ref errorReportedData, value);
    }

    public List<Oemerrorfeedback> Oemerrorfeedbacks
    {
        get => oemerrorfeedbacks;
        set => SetProperty(ref oemerrorfeedbacks, value);
    }
    public bool ShowDetail
    {
        get => showDetail;
        set => SetProperty(ref showDetail, value);
    }

    public string RecordSN
    {
        get => recordSn;
        set => SetProperty(ref recordSn, value);
    }

    public string Progress
    {
        get => progress;
        set => SetProperty(ref progress, value);
    }

    public int CurrentPage
    {
        get => currentPage;
        set => SetProperty(ref currentPage, value);
    }
    public int PageCount
    {
        get => pageCount;
        set => SetProperty(ref pageCount, value);
    }
    #endregion
    /// <summary>
    /// Copies the chosen report's feedback list and serial number for the detail view, and keeps
    /// the report in _selectedErrorReportData for Complaint. Progress comes from the first
    /// feedback's state: 2 gives PROCESSING, 3 gives COMPLETED, and any other value gives SUBMITED.
    /// An empty feedback list also leaves it at SUBMITED.
    /// </summary>
    public RelayCommand<ErrorReportedData> ShowDetailCommand => new(async (item) =>
    {
        Func<int, string> progressText = (int state) => state switch
        {
            2 => "PROCESSING",
            3 => "COMPLETED",
            _ => "SUBMITED"
        };
        _selectedErrorReportData = item;
        Oemerrorfeedbacks = item.oemErrorFeedbacks.ToList();
        RecordSN = item.errorReportSn;
        Progress = "SUBMITED";
        if (oemerrorfeedbacks.Any())
        {
            Progress = progressText(Oemerrorfeedbacks.FirstOrDefault().state);
        }

        ShowDetail = true;
        MainWindow.Animation(false);

    });
    public RelayCommand BackCommand => new(() =>
    {
        ShowDetail = false;
        MainWindow.Animation(true);

    });
    public AsyncRelayCommand ComplaintCommand => new(() => Complaint());


    private ErrorReportedData _selectedErrorReportData;

    /// <summary>
    /// Expects ShowDetailCommand to have set _selectedErrorReportData, and Guid.Parse throws if its
    /// id is not a valid Guid. The text typed in the modal dialog is sent only when the dialog
    /// closes with a true result. The service call runs on a worker thread so the window stays
    /// responsive.
    /// </summary>
    public async Task Complaint()
    {
        var dialog = new ComplaintWindow();
        dialog.ShowDialog();
        string inputdata = dialog.ComplaintContent;
        if (dialog.DialogResult == true)
        {
            var result = await Task.Run(() => new MotorErrorReportService().Complaint(Guid.Parse(_selectedErrorReportData.id), LoginService.UserData.userName, inputdata));
            if (result.success)
                MessageBoxEx.Show(Application.Current.Resources["COMPLAINT_ACCEPTED"].ToString(), ShowType.Success);
            else
                MessageBoxEx.Show(Application.Current.Resources["LOGIN_CONNECT_ERROR"].ToString(), ShowType.Error);

        }

    }

    public HistoryInfoLogViewModel(SerialPortService serialPortService)
    {
    }
    /// <summary>
    /// Clears the list first so the view empties while the query runs. PageCount rounds the total
    /// up to pages of ten: a total of 23 gives (23 + 9) / 10 = 3, 20 gives 2, and 0 gives 0.
    /// </summary>
    public async Task ToPage(int page = 1)
    {

        ErrorReportedData = null;
        var data = await Task.Run(() => new MotorErrorReportService().QueryReports(LoginService.UserID.ToString(), page).data);
        ErrorReportedData = data.list.ToList();
        CurrentPage = page;
        PageCount = (data.total + 9) / 10;

    }



}
