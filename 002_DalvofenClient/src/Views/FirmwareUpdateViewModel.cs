/*
 * Takes one unit (motor controller, HMI, PBU or BMS, chosen by UpdateType) through a firmware
 * update over the serial port service, with ShowView as the index of the visible step. QueryInfo
 * reads the unit's model, version and IDs. QueryFirmware fetches candidate firmwares from
 * FirmwaresService, or lets the user pick a local .bin for model "upload". DownloadFile compares
 * versions and loads bytes into the shared file field, which UpdateFirmware sends after
 * subscribing to UpdateEvent. Functions_UpdateEvent then moves the phase flags and progress, and
 * unsubscribes on completion or failure, as do the cancel command and OnDeactive.
 */
using CommonSerivces;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Microsoft.Win32;
using Dalvofen.Client.Controls;
using static Dalvofen.Core.Global;
using Dalvofen.Core.Models;
using SerialPortNameSpace.Models;
using SerialPortServiceNameSpace;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using System.Windows;

namespace Dalvofen.Client.Views
{
    public class FirmwareUpdateViewModel : ObservableRecipient
    {
        /// <summary>
        /// Firmware image shared between the steps: set by the file dialogs or by DownloadFile,
        /// read by UpdateFirmware, and null until one of those succeeds.
        /// </summary>
        byte[] file;
        string _model = "";
        private int _showView;

        /// <summary>
        /// Step index of the wizard; the event handler jumps it straight to 4 when an update
        /// completes.
        /// </summary>
        public int ShowView
        {
            get { return _showView; }
            set
            {
                if (value != _showView)
                {
                    // A forward move calls FirmwareUpdate.AnimateView(false) and a backward move
                    // uses its default argument, both before the new value is stored; setting the
                    // same value animates nothing.
                    if (value > _showView)
                    {
                        FirmwareUpdate.AnimateView(false);
                    }
                    else
                    {
                        FirmwareUpdate.AnimateView();
                    }
                }
                SetProperty(ref _showView, value);
            }
        }

        public string Model
        {
            get => _model;
            set => SetProperty(ref _model, value);
        }

        /// <summary>
        /// Plain property without change notification; QueryInfo fills it and the completion log
        /// sends it as unitSN.
        /// </summary>
        public string SN { get; set; }

        private string _currentFW;

        public string CurrentFW
        {
            get => _currentFW;
            set => SetProperty(ref _currentFW, value);
        }

        private List<FirmwareData> _firmwares;

        public List<FirmwareData> Firmwares
        {
            get => _firmwares;
            set => SetProperty(ref _firmwares, value);
        }

        private FirmwareData _selectedFirmware;

        public FirmwareData SelectedFirmware
        {
            get => _selectedFirmware;
            set => SetProperty(ref _selectedFirmware, value);
        }


        /// <summary>
        /// The three phase flags are switched together by the event handler and the cancel command,
        /// starting in the before-update phase.
        /// </summary>
        private bool _beforeUpdateView = true;

        public bool BeforeUpdateView
        {
            get => _beforeUpdateView;
            set => SetProperty(ref _beforeUpdateView, value);
        }

        private bool _waitForUpdatingView;

        public bool WaitForUpdatingView
        {
            get => _waitForUpdatingView;
            set => SetProperty(ref _waitForUpdatingView, value);
        }

        private bool _updatingView;

        public bool UpdatingView
        {
            get => _updatingView;
            set => SetProperty(ref _updatingView, value);
        }

        private double _updateProgress;

        public double UpdateProgress
        {
            get => _updateProgress;
            set => SetProperty(ref _updateProgress, value);
        }


        /// <summary>
        /// Read from application resources when the view model is built, so Application.Current
        /// must hold this key by then; failure and cancel reset the tip to the same key.
        /// </summary>
        private string _updateTip = Application.Current.Resources["BEFORE_UPDATE_TIP"].ToString();

        public string UpdateTip
        {
            get => _updateTip;
            set => SetProperty(ref _updateTip, value);
        }

        /// <summary>
        /// Has no change notification, so QueryInfo raises it for the two properties computed from
        /// it.
        /// </summary>
        public UpdateType UpdateType { get; set; }

        /// <summary>
        /// 是否是Beta固件升级
        /// </summary>
        private bool _isBetaFirmwareUpdate = false;

        public bool IsBetaFirmwareUPdate
        {
            get => _isBetaFirmwareUpdate;
            set => SetProperty(ref _isBetaFirmwareUpdate, value);
        }

        /// <summary>
        /// Beta固件升级码
        /// </summary>
        private string? _betaUpdateCode;

        public string? BetaUpdateCode
        {
            get => _betaUpdateCode;
            set => SetProperty(ref _betaUpdateCode, value);
        }

        private string? _bikeID;

        public string? BikeID
        {
            get => _bikeID;
            set => SetProperty(ref _bikeID, value);
        }

        private string? _customerID;

        public string? CustomerID
        {
            get => _customerID;
            set => SetProperty(ref _customerID, value);
        }

        public SerialPortServiceNameSpace.SerialPortService SerialPortService { get; }

        /// <summary>
        /// 是否显示客户编码和车辆编码
        /// </summary>
        public bool Show_CustomerID_BikeID => UpdateType == UpdateType.MC;

        /// <summary>
        /// Gives an uppercase name for each unit type and the literal "NULL" for any other value.
        /// </summary>
        public string TitleText
        {
            get
            {
                switch (UpdateType)
                {
                    case UpdateType.MC:
                        return "MOTOR_FIRMWARE_UPDATE";
                    case UpdateType.HMI:
                        return "HMI_FIRMWARE_UPDATE";
                    case UpdateType.PBU:
                        return "PBU_FIRMWARE_UPDATE";
                    case UpdateType.BMS:
                        return "BMS_FIRMWARE_UPDATE";
                    default:
                        return "NULL";
                }
            }
        }

        public FirmwareUpdateViewModel(SerialPortServiceNameSpace.SerialPortService serialPortService)
        {
            SerialPortService = serialPortService;
        }

        /// <summary>
        /// Must run after UpdateType is set; an UpdateType outside the four cases leaves unitInfo
        /// null and takes the empty-info path below.
        /// </summary>
        public async Task QueryInfo()
        {
            OnPropertyChanged("Show_CustomerID_BikeID");
            OnPropertyChanged("TitleText");
            MotorInfo unitInfo = null;
            switch (UpdateType)
            {
                case UpdateType.MC:
                    unitInfo = await SerialPortService.Functions.GetMotorInfo();
                    break;
                case UpdateType.HMI:
                    unitInfo = await SerialPortService.Functions.GetHMIInfo();
                    break;
                case UpdateType.PBU:
                    unitInfo = await SerialPortService.Functions.GetPBUInfo();
                    break;
                case UpdateType.BMS:
                    unitInfo = await SerialPortService.Functions.GetBSMInfo();
                    break;
                default:
                    break;
            }

            if (unitInfo == null)
            {
                // The chained assignment clears four fields but not SN, which keeps whatever an
                // earlier query stored.
                BikeID = CustomerID = CurrentFW = Model = string.Empty;
                return;
            }
            Model = unitInfo.Model;
            CurrentFW = unitInfo.FW;
            BikeID = unitInfo.BikeID;
            CustomerID = unitInfo.CustomerID;
            SN = unitInfo.SN;
        }

        public async Task QueryFirmware()
        {
            // Cleared on every search, so a later update log records a regular update unless the
            // beta command sets the flag again.
            IsBetaFirmwareUPdate = false;
            // Case-insensitive check; on a chosen file, ShowView jumps by 3 past the list and
            // download steps, and if the dialog is closed without a file, execution continues to
            // the server query below with Model "upload".
            if ((Model ?? "").ToLower() == "upload")
            {
                OpenFileDialog openFileDialog = new OpenFileDialog();
                openFileDialog.Filter = "Binary files (*.bin)|*.bin|All files (*.*)|*.*";
                if (openFileDialog.ShowDialog().GetValueOrDefault())
                {
                    string path = openFileDialog.FileName;
                    try
                    {
                        file = File.ReadAllBytes(path);
                        ShowView += 3;
                    }
                    catch (Exception)
                    {
                        MessageBoxEx.Show("open file error", ShowType.Error);
                    }
                    return;
                }
            }
            // An empty Model, as QueryInfo leaves it when no unit info came back, stops the search
            // with an error box.
            if (string.IsNullOrEmpty(Model))
            {
                MessageBoxEx.Show(Application.Current.Resources["POWER_OFF_TIP"].ToString()!, ShowType.Error);
                return;
            }
            // From step 0 this moves to step 1; when already at step 1 it stays, so repeating the
            // search does not push past the list.
            if (ShowView != 1) ShowView++;


            // Not awaited; the loading box stays open until CloseAll after the query and a 500 ms
            // pause.
            MessageBoxEx.ShowAsync(Application.Current.Resources["LOADING"].ToString()!);
            // The service call runs on a thread-pool thread and reads Model, CustomerID and BikeID
            // there.
            List<FirmwareData> data = await Task.Run(() =>
            {
                FirmwaresService firmwaresService = new FirmwaresService();

                return firmwaresService.GetFirmwares(Model, CustomerID, BikeID);
            });

            await Task.Delay(500);
            MessageBoxEx.CloseAll();

            // No firmware counts as already up to date: the success box is shown and the view
            // steps back one.
            if (data == null || data.Count <= 0)
            {
                MessageBoxEx.Show(Application.Current.Resources["LATEST_VERSION"].ToString()!, ShowType.Success);
                ShowView--;
                return;
            }

            // The first entry of the returned list becomes the preselected firmware.
            var d = data?.FirstOrDefault();
            if (d != null)
            {
                Firmwares = data;
                SelectedFirmware = d;
            }
        }

        /// <summary>
        /// On success ShowView advances twice, once before and once after the download; with
        /// isForce the version check is skipped.
        /// </summary>
        public async Task DownloadFile(string url, bool isForce = false)
        {
            if (!isForce)//如果不是强制升级才会判断当前固件版本和服务器上的固件版本关系，然后跳过升级
            {
                if (!string.IsNullOrEmpty(CurrentFW))
                {
                    if (SelectedFirmware != null)
                        try
                        {
                            // Takes the part before the first underscore and drops every "V", so
                            // "V1.2.3_x" becomes "1.2.3" for VersionCompare.
                            string currentVersion = CurrentFW.Split('_')[0].Replace("V", string.Empty);
                            string selectedVersion = SelectedFirmware.firmwareVer.Split('_')[0].Replace("V", string.Empty);
                            int compared = VersionCompare(currentVersion, selectedVersion);
                            // 0 or 1 means the unit's version is equal to or newer than the
                            // selected one, so nothing is downloaded.
                            if (compared == 0 || compared == 1)
                            {
                                MessageBoxEx.Show(Application.Current.Resources["LATEST_VERSION"].ToString()!, ShowType.Success);
                                return;
                            }
                        }
                        catch (Exception)
                        {
                            // A split or parse exception, such as int.Parse on a non-numeric part,
                            // is only logged and the download then proceeds.
                            Log.Error($"{CurrentFW} {SelectedFirmware.firmwareVer} 分割错误");
                        }
                }
            }
            ShowView++;
            MessageBoxEx.ShowAsync(Application.Current.Resources["DOWNLOAD_FIRMWARE"].ToString()!);
            try
            {
                using HttpClient client = new HttpClient();
                // The whole image is held in memory and replaces any earlier file contents.
                file = await client.GetByteArrayAsync(url);
            }
            catch (Exception e)
            {
                // The view steps back to the list it came from; Show closes the download box.
                Log.Error(e.ToString());
                ShowView--;
                MessageBoxEx.Show(Application.Current.Resources["LOGIN_CONNECT_ERROR"].ToString()!, ShowType.Error);
                return;
            }
            // The pause keeps the download box visible briefly before it closes and the view moves
            // to the update step.
            await Task.Delay(500);
            MessageBoxEx.CloseAll();
            ShowView++;
        }

        public void UpdateFirmware()
        {
            // Subscribes before sending so the first progress events are caught; each call adds
            // one subscription, and the handler removes one on completion or failure.
            SerialPortService.Functions.UpdateEvent += Functions_UpdateEvent;
            // For an UpdateType outside the four cases the handler is still attached but nothing
            // is sent.
            switch (UpdateType)
            {
                case UpdateType.MC:
                    SerialPortService.Functions.UpdateMC(file);
                    break;
                case UpdateType.HMI:
                    SerialPortService.Functions.UpdateHMI(file);
                    break;
                case UpdateType.PBU:
                    SerialPortService.Functions.UpdatePBU(file);
                    break;
                case UpdateType.BMS:
                    SerialPortService.Functions.UpdateBMS(file);
                    break;
            }
        }

        /// <summary>
        /// currentbag and bags are the packet counter and packet total reported by the serial
        /// functions.
        /// </summary>
        private void Functions_UpdateEvent(int currentbag, int bags, UpdateState state)
        {
            if (state == UpdateState.WaitForBoot)
            {
                BeforeUpdateView = false;
                WaitForUpdatingView = true;
                UpdateTip = Application.Current.Resources["WAIT_FOR_BOOT_TIP"].ToString()!;
            }
            if (state == UpdateState.Updating)
            {
                UpdateTip = Application.Current.Resources["UPDATING_TIP"].ToString()!;
                // Percentage of packets sent, e.g. 25 of 200 gives 12.5; with bags 0 the double
                // division yields infinity, or NaN when currentbag is also 0, rather than
                // throwing.
                UpdateProgress = (double)(currentbag) / bags * 100;
                WaitForUpdatingView = false;
                UpdatingView = true;
            }
            if (state == UpdateState.UpdateCompleted)
            {
                MessageBoxEx.CloseAll();
                UpdatingView = false;
                // Sets the final step directly, whatever step was shown before.
                ShowView = 4;
                SerialPortService.Functions.UpdateEvent -= Functions_UpdateEvent;
                // The log upload is not awaited and needs LoginService.UserData; the category
                // string and invitation code depend on IsBetaFirmwareUPdate, and unitNewVer falls
                // back to "" when no firmware was selected.
                Task.Run(() =>
                {
                    FirmwaresService firmwaresService = new FirmwaresService();
                    firmwaresService.UploadLog(LoginService.UserData.companyId.ToString(), new UpdateLogReq()
                    {
                        addTime = DateTime.Now,
                        companyId = LoginService.UserData.companyId.ToString(),
                        email = LoginService.UserData.userName,
                        unitCategoryName = UpdateType.ToString(),
                        unitModel = Model,
                        unitNewVer = SelectedFirmware?.firmwareVer ?? "",
                        unitOldVer = CurrentFW,
                        unitSN = SN,
                        UpCategory = IsBetaFirmwareUPdate ? "邀请码升级" : "常规升级",
                        UpCode = IsBetaFirmwareUPdate ? BetaUpdateCode : string.Empty,
                    });
                });
            }
            // Unsubscribes first, then runs the cancel and the reset to the before-update phase
            // through the application dispatcher.
            if (state == UpdateState.UpdateFailed)
            {
                SerialPortService.Functions.UpdateEvent -= Functions_UpdateEvent;
                Application.Current.Dispatcher.Invoke(() =>
                {
                    SerialPortService.Functions.CancelUpdate();
                    UpdateProgress = 0;
                    MessageBoxEx.Show(Application.Current.Resources["UPDATE_FAILED_TIP"].ToString()!, ShowType.Error);
                    UpdatingView = false;
                    BeforeUpdateView = true;
                    WaitForUpdatingView = false;
                    UpdateTip = Application.Current.Resources["BEFORE_UPDATE_TIP"].ToString()!;
                });
            }
        }

        /// <summary>
        /// Every command property builds a new command object each time it is read.
        /// </summary>
        public RelayCommand BackCommand => new RelayCommand(() => { ShowView -= 1; });

        public AsyncRelayCommand QueryCommand => new AsyncRelayCommand(QueryInfo);

        public AsyncRelayCommand SearchFirmwareCommand => new AsyncRelayCommand(QueryFirmware);

        /// <summary>
        /// Reads SelectedFirmware.firmwareUrl when the command runs and never forces the download,
        /// so the version check applies.
        /// </summary>
        public AsyncRelayCommand DownloadFileCommand => new AsyncRelayCommand(() => DownloadFile(SelectedFirmware.firmwareUrl));

        public RelayCommand UpdateCommand => new RelayCommand(UpdateFirmware);

        /// <summary>
        /// Same local-file path as the "upload" branch of QueryFirmware, without any model check,
        /// and the same jump of three steps.
        /// </summary>
        public RelayCommand UploadUpdateCommand => new RelayCommand(() =>
        {
            OpenFileDialog openFileDialog = new OpenFileDialog();
            openFileDialog.Filter = "Binary files (*.bin)|*.bin|All files (*.*)|*.*";
            if (!openFileDialog.ShowDialog().GetValueOrDefault())
            {
                return;
            }
            string path = openFileDialog.FileName;
            try
            {
                file = File.ReadAllBytes(path);
                ShowView += 3;
            }
            catch (Exception)
            {
                MessageBoxEx.Show("open file error", ShowType.Error);
            }
        });

        /// <summary>
        /// The flag set here marks the later update log as an invitation-code update; QueryFirmware
        /// clears it again.
        /// </summary>
        public RelayCommand BetaFrimwareUpdateCommand => new RelayCommand(() =>
        {
            ShowView++;
            IsBetaFirmwareUPdate = true;
        });

        /// <summary>
        /// 查询Beat固件升级
        /// </summary>
        public AsyncRelayCommand BetaFrimwareUpdateQueryCommand => new AsyncRelayCommand(async () =>
        {
            // Queries with the current Model and the entered BetaUpdateCode on a thread-pool
            // thread.
            var data = await Task.Run(() =>
            {
                QueryBetaFirmwareService queryBetaFirmwareService = new QueryBetaFirmwareService();
                return queryBetaFirmwareService.Query(Model, BetaUpdateCode);
            });
            // A missing response or missing data payload is reported as no firmware found.
            if (data?.data == null)
            {
                MessageBoxEx.Show(Application.Current.Resources["NO_FIRMWARE_FOUND"].ToString()!, ShowType.Error);
                return;
            }
            // Any error message stops here; otherwise data.data.reserveOne is passed to
            // DownloadFile as the URL, without forcing.
            if (data.data?.errormessage != null)
            {
                // The "found" match ignores case, while the "expired" match below is
                // case-sensitive; any other message is shown as received.
                if (data.data.errormessage.ToLower().Contains("found"))
                {
                    //没有找到固件
                    MessageBoxEx.Show(Application.Current.Resources["NO_FIRMWARE_FOUND"].ToString()!, ShowType.Error);
                }
                else if (data.data.errormessage.Contains("expired"))
                {
                    //邀请码已过期
                    MessageBoxEx.Show(Application.Current.Resources["INVITATION_CODE_EXPIRED"].ToString()!, ShowType.Error);
                }
                else
                {
                    MessageBoxEx.Show(data.data.errormessage, ShowType.Error);
                }
                return;
            }
            //下载固件
            await DownloadFile(data.data.reserveOne);
        });

        public RelayCommand CancelUpdateCommand => new RelayCommand(() =>
        {
            // Once packets have been sent (progress above zero), a confirmation is asked first;
            // before that the cancel goes ahead at once.
            if (UpdateProgress > 0)
            {
                bool breakUpdate = false;
                MessageBoxEx.ShowSumbit(Application.Current.Resources["INTERRUPTING_UPGRADE_TIP"].ToString()!,
                 () =>
                 {
                     breakUpdate = true;
                 }, BusyIndicator.IndicatorType.CannotSOS3);
                // breakUpdate is read right after ShowSumbit returns, so the cancel only proceeds
                // if the confirm callback has already run by then.
                if (!breakUpdate)
                {
                    return;
                }
            }

            UpdatingView = false;
            BeforeUpdateView = true;
            WaitForUpdatingView = false;
            UpdateTip = Application.Current.Resources["BEFORE_UPDATE_TIP"].ToString()!;
            // Stops the transfer and unsubscribes after the flags are reset, so the view is back
            // in the before-update phase.
            SerialPortService.Functions.CancelUpdate();
            SerialPortService.Functions.UpdateEvent -= Functions_UpdateEvent;
            UpdateProgress = 0;
        });

        /// <summary>
        /// Compares dotted numeric versions part by part and returns 1, -1 or 0; any non-numeric
        /// part makes int.Parse throw.
        /// </summary>
        internal static int VersionCompare(string version1, string version2)
        {
            int[] numbers1 = version1.Split('.').Select(int.Parse).ToArray();
            int[] numbers2 = version2.Split('.').Select(int.Parse).ToArray();
            for (int i = 0; i < numbers1.Length; i++)
            {
                // version1 has more parts and all shared parts are equal, so it counts as newer:
                // "1.2.0" against "1.2" gives 1.
                if (i >= numbers2.Length)
                {
                    return 1;
                }

                // Parts compare as numbers, not text: "1.10" against "1.9" gives 1 because 10 > 9.
                if (numbers1[i] < numbers2[i])
                {
                    return -1;
                }

                if (numbers1[i] > numbers2[i])
                {
                    return 1;
                }
            }

            // version2 has extra parts after equal shared ones: "1.2" against "1.2.1" gives -1.
            if (numbers1.Length < numbers2.Length)
            {
                return -1;
            }

            return 0;
        }

        /// <summary>
        /// Cancels any running transfer and detaches the handler when the view is left.
        /// </summary>
        public void OnDeactive()
        {
            SerialPortService.Functions.CancelUpdate();
            SerialPortService.Functions.UpdateEvent -= Functions_UpdateEvent;

        }
    }
}
