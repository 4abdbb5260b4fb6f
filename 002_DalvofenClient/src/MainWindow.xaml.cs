using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using Dalvofen.Client.Views;

namespace Dalvofen.Client;

/// <summary>
/// The one window: the navigation bar, the identity panel and the current view, with a back stack
/// of the views it came from. It opens on the login view.
/// </summary>
public partial class MainWindow : Window
{
    static MainWindow instance;
    readonly Stack<UserControl> history = new Stack<UserControl>();

    public MainWindow()
    {
        InitializeComponent();
        instance = this;
        Show(new LoginView());
    }

    void Show(UserControl view)
    {
        host.Content = view;
        bool login = view is LoginView;
        navigation.Visibility = login ? Visibility.Collapsed : Visibility.Visible;
        infoPanel.Visibility = login ? Visibility.Collapsed : Visibility.Visible;
    }

    /// <summary>Opens a view; Back returns to the one shown before.</summary>
    public static void ChangeView(UserControl view)
    {
        if (instance.host.Content is UserControl current && current is not LoginView)
            instance.history.Push(current);
        if (view is LoginView)
            instance.history.Clear();
        instance.Show(view);
    }

    public static void Back()
    {
        if (instance.history.Count > 0)
            instance.Show(instance.history.Pop());
    }

    /// <summary>A new home view, so it reads the connection state again.</summary>
    public static void BackToHome()
    {
        instance.history.Clear();
        instance.Show(new HomeView());
    }

    /// <summary>Shows (true) or hides (false) the identity panel, giving a detail view the room.</summary>
    public static void Animation(bool show)
    {
        instance.infoPanel.Visibility = show ? Visibility.Visible : Visibility.Collapsed;
    }
}
