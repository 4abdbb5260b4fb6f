// STAND-IN, not the HandyControl library: the controls the program's XAML and code use, as plain
// WPF controls with only the members the program touches. XAML namespace
// https://handyorg.github.io/handycontrol maps to HandyControl.Controls.
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;
using HandyControl.Data;

[assembly: XmlnsDefinition("https://handyorg.github.io/handycontrol", "HandyControl.Controls")]
[assembly: XmlnsPrefix("https://handyorg.github.io/handycontrol", "hc")]

namespace HandyControl.Data
{
    public enum TransitionMode
    {
        Right2Left,
        Left2Right,
    }

    public class FunctionEventArgs<T> : RoutedEventArgs
    {
        public FunctionEventArgs(T info) => Info = info;

        public T Info { get; }
    }
}

namespace HandyControl.Controls
{
    public class ComboBox : System.Windows.Controls.ComboBox { }

    public class DatePicker : System.Windows.Controls.DatePicker { }

    public class ScrollViewer : System.Windows.Controls.ScrollViewer { }

    public class TextBox : System.Windows.Controls.TextBox { }

    /// <summary>A password box whose Password can be read and set (the WPF one is sealed).</summary>
    public class PasswordBox : ContentControl
    {
        readonly System.Windows.Controls.PasswordBox box = new System.Windows.Controls.PasswordBox();

        public PasswordBox() => Content = box;

        public string Password
        {
            get => box.Password;
            set => box.Password = value;
        }
    }

    /// <summary>Shows its content; TransitionMode names the direction the content slides in from.</summary>
    public class TransitioningContentControl : ContentControl
    {
        public TransitionMode TransitionMode { get; set; }
    }

    /// <summary>A row of steps; StepIndex is the current one.</summary>
    public class StepBar : ItemsControl
    {
        public static readonly DependencyProperty StepIndexProperty =
            DependencyProperty.Register(nameof(StepIndex), typeof(int), typeof(StepBar));

        public StepBar()
        {
            var panel = new FrameworkElementFactory(typeof(System.Windows.Controls.Primitives.UniformGrid));
            panel.SetValue(System.Windows.Controls.Primitives.UniformGrid.RowsProperty, 1);
            ItemsPanel = new ItemsPanelTemplate(panel);
        }

        public int StepIndex
        {
            get => (int)GetValue(StepIndexProperty);
            set => SetValue(StepIndexProperty, value);
        }
    }

    public class StepBarItem : ContentControl
    {
        public static readonly DependencyProperty IsSelectedProperty =
            DependencyProperty.Register(nameof(IsSelected), typeof(bool), typeof(StepBarItem),
                new PropertyMetadata(false, (d, e) => ((StepBarItem)d).FontWeight = (bool)e.NewValue ? FontWeights.Bold : FontWeights.Normal));

        public bool IsSelected
        {
            get => (bool)GetValue(IsSelectedProperty);
            set => SetValue(IsSelectedProperty, value);
        }
    }

    /// <summary>Previous / next page buttons around the page number; raises PageUpdated.</summary>
    public class Pagination : StackPanel
    {
        readonly TextBlock number = new TextBlock { Margin = new Thickness(8, 0, 8, 0), VerticalAlignment = VerticalAlignment.Center };

        public event EventHandler<FunctionEventArgs<int>> PageUpdated;

        public static readonly DependencyProperty MaxPageCountProperty =
            DependencyProperty.Register(nameof(MaxPageCount), typeof(int), typeof(Pagination), new PropertyMetadata(1));

        public int MaxPageCount
        {
            get => (int)GetValue(MaxPageCountProperty);
            set => SetValue(MaxPageCountProperty, value);
        }

        public int PageIndex { get; private set; } = 1;

        public Pagination()
        {
            Orientation = Orientation.Horizontal;
            var previous = new Button { Content = "<" };
            var next = new Button { Content = ">" };
            previous.Click += (s, e) => Go(PageIndex - 1);
            next.Click += (s, e) => Go(PageIndex + 1);
            Children.Add(previous);
            Children.Add(number);
            Children.Add(next);
            number.Text = "1";
        }

        void Go(int page)
        {
            if (page < 1 || page > Math.Max(1, MaxPageCount)) return;
            PageIndex = page;
            number.Text = page.ToString();
            PageUpdated?.Invoke(this, new FunctionEventArgs<int>(page));
        }
    }
}
