/*
 * Settings panel that preselects the language and theme boxes from the current Config. It forwards
 * later selections to the App, passing false as the second argument.
 */
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Autofac;
using Dalvofen.Client.Controls;
using static Dalvofen.Core.Global;

namespace Dalvofen.Client.Views;

/// <summary>
/// SettingView.xaml 的交互逻辑
/// </summary>
public partial class SettingView : UserControl
{
    public SettingView()
    {
        InitializeComponent();
        // An item is matched by its string Tag. When no Tag equals Config.Language, the box keeps
        // the selection it has from XAML.
        var langSelect = ((from ComboBoxItem item in lang_box.Items where (string)item.Tag == Config.Language select item)).FirstOrDefault();
        if (langSelect != null)
        {
            lang_box.SelectedItem = langSelect;
        }
        var themeSelect =
            from ComboBoxItem item in theme_box.Items
            where (string)item.Tag == Config.Theme
            select item;
        // The theme query is deferred, so it runs twice: once for the check and once for the
        // assignment.
        if (themeSelect.FirstOrDefault() != null)
        {
            theme_box.SelectedItem = themeSelect.FirstOrDefault();
        }
    }

    private void Back_Click(object sender, RoutedEventArgs e)
    {
        MainWindow.Back();
    }

    private void LanguageChanged(object sender, SelectionChangedEventArgs e)
    {
        (App.Current as App).ChangeLanguage(((FrameworkElement)((ComboBox)sender).SelectedItem).Tag.ToString(), false);
    }

    private void ColorChanged(object sender, SelectionChangedEventArgs e)
    {
        var tag = ((FrameworkElement)((ComboBox)sender).SelectedItem).Tag.ToString();
        (App.Current as App).ChangeTheme(tag, false);
    }
}
