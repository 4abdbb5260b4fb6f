/*
 * Keeps at most one tracked message box open through the static _instance field and shows it in
 * three ways. ShowSumbit opens a modal yes/no box and runs a callback on confirm. ShowAsync
 * disables the main window and opens a topmost, non-modal progress box that stays open until
 * CloseAll. Show opens a modal box whose indicator style follows a ShowType. Show and ShowSumbit
 * call CloseAll first, so an earlier box is closed before the new one appears.
 */
using BusyIndicator;
using Dalvofen.Client.Common;
using System;
using System.Windows;
using System.Windows.Media;


namespace Dalvofen.Client.Controls
{
    /// <summary>
    /// MessageBoxEx.xaml 的交互逻辑
    /// </summary>
    public partial class MessageBoxEx : Window
    {
        /// <summary>
        /// The box most recently opened by a static method; CloseAll and the OK handler clear it.
        /// </summary>
        private static MessageBoxEx _instance;

        /// <summary>
        /// Square corners apply only on Windows builds 22000 and later, through SetNoBorderRadius.
        /// </summary>
        public MessageBoxEx(string text)
        {
            InitializeComponent();
            this.SetNoBorderRadius();
            TextBoxContent.Text = text;
        }

        public static void ShowSumbit(string Content, Action Success, IndicatorType indicatorType = IndicatorType.LineScale)
        {
            CloseAll();
            var m = new MessageBoxEx(Content);
            m.SubmitButton.Visibility = Visibility.Collapsed;
            m.YesNoPanel.Visibility = Visibility.Visible;
            _instance = m;
            m.Indicator.IndicatorType = indicatorType;
            m.Owner = Application.Current?.MainWindow;
            m.WindowStartupLocation = WindowStartupLocation.CenterOwner;
            // ShowDialog returns true only when Success_Click sets DialogResult, so Success runs
            // only on confirm.
            if (m.ShowDialog() == true)
            {
                Success.Invoke();
            }

            // Also re-enables the main window, unless Success opened another box (such as a
            // ShowAsync progress box) that stays until its own work closes it.
            if (_instance == m) CloseAll();
        }


        public static void ShowAsync(string Content)
        {
            // Only CloseAll turns the main window back on.
            if (Application.Current?.MainWindow != null) Application.Current.MainWindow.IsEnabled = false;
            MessageBoxEx window = new MessageBoxEx(Content);
            window.SubmitButton.Visibility = Visibility.Visible;
            window.YesNoPanel.Visibility = Visibility.Collapsed;
            window.Indicator.IndicatorType = IndicatorType.Round;
            window.Topmost = true;
            _instance = window;
            // A zero-height row hides the confirm area.
            window.comfirm.Height = new GridLength(0f);
            window.Owner = Application.Current?.MainWindow;
            window.WindowStartupLocation = WindowStartupLocation.CenterOwner;
            // Show does not block, so this method returns while the box stays open.
            Application.Current?.Dispatcher.Invoke(new Action(() =>
            {
                window.Show();
            }));
        }

        public static void Show(string Content ,ShowType type = ShowType.Error)
        {
            CloseAll();
            var m = new MessageBoxEx(Content);
            m.SubmitButton.Visibility = Visibility.Visible;
            m.YesNoPanel.Visibility = Visibility.Collapsed;
            _instance = m;
            if (type == ShowType.Error)
            {
                m.Indicator.FillColor = new SolidColorBrush(Colors.Red);
                m.Indicator.IndicatorType = IndicatorType.Ball_Clip_Rotate;
            }
            if (type == ShowType.Success)
            { 
                // With the as cast, FillColor becomes null when the resource is not a
                // SolidColorBrush.
                m.Indicator.FillColor = Application.Current.Resources["PrimaryBrush"] as SolidColorBrush;
                m.Indicator.IndicatorType = IndicatorType.LineScale;
            }
            // Loading keeps the indicator's existing FillColor.
            if (type == ShowType.Loading)
            {
                m.Indicator.IndicatorType = IndicatorType.Round;
            }
            m.Owner = Application.Current?.MainWindow;
            m.WindowStartupLocation = WindowStartupLocation.CenterOwner;
            m.ShowDialog();
        }

        /// <summary>
        /// Works through the dispatcher, so callers on other threads can close the box; does
        /// nothing when no box is tracked.
        /// </summary>
        public static void CloseAll()
        {
            if (_instance != null)
                Application.Current.Dispatcher?.Invoke(() => {
                    _instance.Close();
                    _instance = null;
                    if (Application.Current?.MainWindow!=null)Application.Current.MainWindow.IsEnabled = true;
                });
        }
 


        /// <summary>
        /// Closing without DialogResult makes ShowDialog return false; clearing _instance stops
        /// ShowSumbit from calling CloseAll.
        /// </summary>
        private void ButtonBase_OnClick(object sender, RoutedEventArgs e)
        {
            Close();
            _instance = null;
        }
        private void Success_Click(object sender, RoutedEventArgs e)
        {
            // Setting DialogResult on a dialog closes it.
            this.DialogResult = true;
        }
    }

}
