/*
 * Modal dialog that hosts any FrameworkElement in its Root panel and is centred on the main
 * window. ShowSumbit shows the yes/no panel and runs its callback only when Success_Click has set
 * DialogResult to true. Show uses the close panel and can take a resource key for the title. The
 * delay constructor disables the close button and counts it down once per second with a
 * DispatcherTimer.
 */
using Dalvofen.Client.Common;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;

namespace Dalvofen.Client.Controls
{
    public partial class CustomMessageBox
    {
        private int delay;
        public CustomMessageBox(FrameworkElement element)
        {
            InitializeComponent();
            WindowHelper.SetNoBorderRadius(this);
            Root.Children.Add(element);
        }
        /// <summary>
        /// Countdown with a delay of 3: the button shows "3 s", then "2 s", then "1 s". On the tick
        /// that reaches 0 it shows the CONFIRM resource, stops the timer and becomes clickable.
        /// </summary>
        public CustomMessageBox(FrameworkElement element, int delay):this(element)
        {
            closebutton.IsEnabled = false;
            closebutton.Content = delay+" s";
            this.delay = delay;
            var timer = new DispatcherTimer();
            timer.Interval = new TimeSpan(0, 0, 1);
            timer.Tick += (s, e) =>
            {
                this.delay--;
                closebutton.Content = this.delay + " s";
                if (this.delay == 0)
                {
                    closebutton.Content = Application.Current.Resources["CONFIRM"];
                    timer.Stop();
                    closebutton.IsEnabled = true;
                }
            };
            timer.Start();
        }

        public static void ShowSumbit(FrameworkElement element,Action Success)
        {
            CustomMessageBox customMessageBox = new CustomMessageBox(element);
            customMessageBox.closePanel.Visibility = Visibility.Collapsed;
            customMessageBox.YesNoPanel.Visibility = Visibility.Visible;
            customMessageBox.Owner = Application.Current?.MainWindow;
            customMessageBox.WindowStartupLocation = WindowStartupLocation.CenterOwner;
            // Closing through Back_Click or ButtonBase_OnClick leaves DialogResult unset, so
            // ShowDialog returns false and Success is not called.
            if (customMessageBox.ShowDialog() == true)
            {
                Success.Invoke();
            }
        }

        public static void Show(FrameworkElement element,string title=null)
        {
            CustomMessageBox customMessageBox = new CustomMessageBox(element);
            if (title != null)
            {
                // title is a resource key, not display text. SetResourceReference makes the title
                // follow that resource if the resource is later replaced.
                customMessageBox.Title_box.SetResourceReference(TextBlock.TextProperty, title);
            }

            customMessageBox.YesNoPanel.Visibility = Visibility.Collapsed;
            customMessageBox.closePanel.Visibility = Visibility.Visible;
            customMessageBox.Owner = Application.Current?.MainWindow;
            customMessageBox.WindowStartupLocation = WindowStartupLocation.CenterOwner;
            customMessageBox.ShowDialog();
        }

        private void Success_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = true;
        }

        private void ButtonBase_OnClick(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        private void Back_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }
    }
}
