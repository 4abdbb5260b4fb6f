using System;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using CommonSerivces;
using CommonService;
using Dalvofen.Client.Controls;

namespace Dalvofen.Client.Views.PelnenixViews
{
    /// <summary>
    /// The bike models production can choose from: list, add and remove.
    /// </summary>
    public partial class PelnenixAdminBikeMangeView : UserControl
    {
        public PelnenixAdminBikeMangeView()
        {
            InitializeComponent();
            Loaded += async (s, e) => await Reload();
        }

        async Task Reload()
        {
            ModelList.ItemsSource = await PelnenixService.GetPelnenixBikeModels();
        }

        private async void AddClick(object sender, RoutedEventArgs e)
        {
            if (string.IsNullOrEmpty(ebike_box.Text))
            {
                MessageBoxEx.Show(Application.Current.Resources["CHECK_INPUT_FILL_OUT"].ToString(), ShowType.Error);
                return;
            }
            var ok = await PelnenixService.PelnenixAddModelReq(LoginService.UserData.companyId, new PelnenixAddModelReq
            {
                companyId = LoginService.UserData.companyId,
                addTime = DateTime.Now,
                addUser = LoginService.UserData.userName,
                ebikeModel = ebike_box.Text,
                motorModel = motor_box.Text,
                displayModel = display_box.Text,
                bmsModelFirst = battery_box.Text,
            });
            if (!ok) MessageBoxEx.Show(Application.Current.Resources["LOGIN_CONNECT_ERROR"].ToString(), ShowType.Error);
            await Reload();
        }

        private async void RemoveClick(object sender, RoutedEventArgs e)
        {
            var model = (PelnenixModelReq)((FrameworkElement)sender).DataContext;
            if (!await PelnenixService.PelnenixRemoveModelReq(model.id))
                MessageBoxEx.Show(Application.Current.Resources["LOGIN_CONNECT_ERROR"].ToString(), ShowType.Error);
            await Reload();
        }

        private void BackClick(object sender, RoutedEventArgs e)
        {
            MainWindow.Back();
        }
    }
}
