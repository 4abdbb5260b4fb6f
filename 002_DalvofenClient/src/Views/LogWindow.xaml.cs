using System;
using System.Windows;
using Dalvofen.Core;

namespace Dalvofen.Client.Views;

/// <summary>
/// Shows each log line as the logger writes it. Lines arrive on the logging thread and are moved
/// to this window's thread.
/// </summary>
public partial class LogWindow : Window
{
    public LogWindow()
    {
        InitializeComponent();
        MyLogSink.LogToWindowEvent += Append;
        Closed += (s, e) => MyLogSink.LogToWindowEvent -= Append;
    }

    void Append(string line)
    {
        Dispatcher.BeginInvoke(new Action(() =>
        {
            log_box.AppendText(line);
            log_box.ScrollToEnd();
        }));
    }
}
