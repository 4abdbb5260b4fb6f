/*
 * Has FAQViewViewModel load its content when the view is loaded and again on every
 * App.LanguageChanged call.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace Dalvofen.Client.Views
{
    /// <summary>
    /// FAQView.xaml 的交互逻辑
    /// </summary>
    public partial class FAQView : UserControl
    {
        public FAQView()
        {
            InitializeComponent();
            this.Loaded += FAQView_Loaded;
            // Plain assignment replaces whatever handler App.LanguageChanged held before.
            App.LanguageChanged = lan =>
            {
                (this.DataContext as FAQViewViewModel)?.OnActive();
            };
        }

        private async void FAQView_Loaded(object sender, RoutedEventArgs e)
        {
            await (this.DataContext as FAQViewViewModel)?.OnActive();
        }
    }
}
