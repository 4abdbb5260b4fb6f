/*
 * Code-behind for a firmware update view opened for a given UpdateType. On Loaded it passes that
 * type to FirmwareUpdateViewModel and runs QueryCommand. On Unloaded it calls OnDeactive. The
 * constructor keeps the instance in the static Instance, so the static Unlock and AnimateView can
 * reach the view from outside. It also picks which update text to show based on the user type in
 * MainWindowViewModel. Ctrl+U starts a direct download of the selected firmware.
 */
using Autofac;
using HandyControl.Controls;
using HandyControl.Data;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Dalvofen.Client.Views
{
    /// <summary>
    /// FirmwareUpdate.xaml 的交互逻辑
    /// </summary>
    public partial class FirmwareUpdate : UserControl
    {
        /// <summary>
        /// Each new view overwrites this, so the static methods act on the most recently
        /// constructed one.
        /// </summary>
        private static FirmwareUpdate Instance;
        UpdateType UpdateType;
        public FirmwareUpdate(UpdateType type)
        {
            InitializeComponent();
            Instance = this;
            this.UpdateType = type;

            this.Loaded +=FirmwareUpdate_Loaded;
            this.Unloaded += FirmwareUpdate_Unloaded;

            var viewmodel=App.IOC.Resolve<MainWindowViewModel>();
            // The three listed user types see upload_update_text; every other user type sees
            // beta_update_text.
            if(new List<UserType>() { UserType.PelnenixService,UserType.PelnenixAdmin,UserType.PelnenixProduction}.Contains(viewmodel.UserType)) 
            {
                beta_update_text.Visibility=Visibility.Collapsed;
                upload_update_text.Visibility =Visibility.Visible;
            }
            else
            {
                beta_update_text.Visibility = Visibility.Visible;
                upload_update_text.Visibility = Visibility.Collapsed;
            }
        }

        private void FirmwareUpdate_Unloaded(object sender, RoutedEventArgs e)
        {
            (this.DataContext as FirmwareUpdateViewModel).OnDeactive();
        }
    

        private void FirmwareUpdate_Loaded(object sender, RoutedEventArgs e)
        {
            var viewmodel = this.DataContext as FirmwareUpdateViewModel;
            // Set before QueryCommand runs so the query has the type passed to the constructor.
            viewmodel.UpdateType = this.UpdateType;
            viewmodel.QueryCommand.Execute(null);
        }

        private void Back_Click(object sender, RoutedEventArgs e)
        {
            MainWindow.Back();
        }

        /// <summary>
        /// Makes the model, bike ID and customer ID boxes editable again; does nothing if no view
        /// has been constructed.
        /// </summary>
        public static void Unlock()
        {
            if (Instance != null)
            {
                Instance.model_box.IsReadOnly = false;
                Instance.BikeID_box.IsReadOnly = false;
                Instance.CustomerID_box.IsReadOnly = false;
            }
        }

        public static void AnimateView(bool back = false)
        {
            // Invoke through the dispatcher, so callers on other threads can trigger the
            // animation. Collapsing and re-showing root replays its transition.
            Instance.Dispatcher.Invoke(new Action(() => {
                if (back)
                    Instance.root.TransitionMode = TransitionMode.Right2Left;
                else
                    Instance.root.TransitionMode = TransitionMode.Left2Right;
                Instance.root.Visibility = Visibility.Collapsed;
                Instance.root.Visibility = Visibility.Visible;

            }));

        }

        private async void UserControl_KeyDown(object sender, KeyEventArgs e)
        {
            // The bitwise test matches whenever Control is among the held modifiers, so
            // Ctrl+Shift+U also qualifies.
            if ((Keyboard.Modifiers & ModifierKeys.Control) == ModifierKeys.Control && e.Key == Key.U)
            {
                var viewmodel = this.DataContext as FirmwareUpdateViewModel;

              
                // Only acts when ShowView is 1 and a firmware is selected; otherwise the shortcut
                // does nothing.
                if (viewmodel.ShowView == 1&&viewmodel.SelectedFirmware !=null)
                {
                    //直接下载
                    await viewmodel.DownloadFile(viewmodel.SelectedFirmware.firmwareUrl,true);
                }
            }


        }
    }
}
