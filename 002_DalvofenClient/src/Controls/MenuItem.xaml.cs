/*
 * A menu tile control that shows an icon, a title and a content line, and animates when hovered.
 * On Loaded it applies its plain properties once: Title and MenuContent become resource keys for
 * the two text blocks, IconPath becomes the icon, and the flags set rotation and scale. Changes
 * made after loading are not reapplied. On mouse enter it reads the application's PrimaryColor and
 * converts it to hue, lightness and saturation. It then builds a lighter colour and the primary
 * colour from those values and uses them as targets of the "enter" storyboard.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace Dalvofen.Client.Controls
{
    /// <summary>
    /// MenuItem.xaml 的交互逻辑
    /// </summary>
    public partial class MenuItem
    {
        public MenuItem()
        {
            InitializeComponent();
            // Every setting is read in this handler, so properties must be assigned before the
            // control loads.
            Loaded += MenuItem_Loaded;
        }

        //是否反向
        public bool IsReverse { get; set; } = false;

        //是否镜像
        public bool IsMirror { get; set; } = false;

        //是否旋转
        public bool IsRotate { get; set; } = false;

        //标题
        public static readonly DependencyProperty TitleProperty = DependencyProperty.Register(
            nameof(Title), typeof(string), typeof(MenuItem), new PropertyMetadata("NULL"));

        public string Title
        {
            get
            {
                return (string)GetValue(TitleProperty);
            }
            set
            {
                SetValue(TitleProperty, value);
            }
        }

        //菜单内容
        public static readonly DependencyProperty MenuContentProperty = DependencyProperty.Register(
            nameof(MenuContent), typeof(string), typeof(MenuItem), new PropertyMetadata("NULL"));

        public string MenuContent
        {
            get
            {
                return (string)GetValue(MenuContentProperty);
            }
            set
            {
                SetValue(MenuContentProperty, value);
            }
        }

        //路径图标
        public Geometry IconPath { get; set; }

        //缩放比例
        public double Scale { get; set; } = 1;

        private void MenuItem_Loaded(object sender, RoutedEventArgs e)
        {
            // MenuContent and Title are resource keys, not display text. A dynamic resource
            // reference makes the text follow the resource if it changes, for example when a
            // resource dictionary is swapped.
            TextBox_Content.SetResourceReference(TextBlock.TextProperty, MenuContent);

            TextBox_Title.SetResourceReference(TextBlock.TextProperty, Title);

            Icon.Data = IconPath;

            if (IsReverse)
                trans.Angle = 180.0;

            // Scale is applied to both axes first, so that IsMirror can then overwrite only the X
            // scale with -1.
            xtrans.ScaleX = Scale;
            xtrans.ScaleY = Scale;

            if (IsMirror)
                xtrans.ScaleX = -1;

            // This runs after the IsReverse check, so when both flags are set the angle ends at
            // 270, not 180.
            if (IsRotate)
                trans.Angle = 270.0;
        }

        //动画
        private void root_MouseEnter(object sender, System.Windows.Input.MouseEventArgs e)
        {
            // The cast throws if "PrimaryColor" is missing or is not a Color.
            var PrimaryColor = (System.Windows.Media.Color)App.Current.Resources["PrimaryColor"];

            RgbToHls(PrimaryColor.R, PrimaryColor.G, PrimaryColor.B, out var H, out var L, out var S);

            // c1 raises lightness by half, up to full lightness, for the gradient start, and c2
            // rebuilds the primary colour itself.
            var c1 = HlsToRgb(H, Math.Min(L * 1.5, 1), S);
            var c2 = HlsToRgb(H, L, S);

            // Children 5 and 6 of the storyboard are expected to be ColorAnimations in the XAML.
            var sb = this.root.Resources["enter"] as System.Windows.Media.Animation.Storyboard;
            ((sb.Children[5] as System.Windows.Media.Animation.ColorAnimation)!).To = c1;
            ((sb.Children[6] as System.Windows.Media.Animation.ColorAnimation)!).To = c2;
            sb?.Begin();
        }

        private static void RgbToHls(int r, int g, int b, out double h, out double l, out double s)
        {
            double _r = (double)r / 255;
            double _g = (double)g / 255;
            double _b = (double)b / 255;
            double _max = _r;
            if (_max < _g)
                _max = _g;
            if (_max < _b)
                _max = _b;
            double _min = _r;
            if (_min > _g)
                _min = _g;
            if (_min > _b)
                _min = _b;
            // The spread between the largest and smallest channel drives both saturation and hue.
            // For pure blue (0,0,255) it is 1, with l=0.5 and s=1.
            double _different = _max - _min;
            l = (_max + _min) / 2;
            // Grey input has no hue, so h and s are set to 0. This also avoids dividing by a zero
            // spread below.
            if (Math.Abs(_different) < 0.00001)
            {
                s = 0;
                h = 0;
            }
            else
            {
                if (l <= 0.5)
                {
                    s = _different / (_max + _min);
                }
                else
                {
                    s = _different / (2 - _max - _min);
                }
                double Rdif = (_max - _r) / _different;
                double Gdif = (_max - _g) / _different;
                double Bdif = (_max - _b) / _different;
                // For blue, Rdif=Gdif=1 and Bdif=0, so h=4+1-1=4. Multiplying by 60 gives 240.
                if (_r == _max)
                {
                    h = Bdif - Gdif;
                }
                else if (_g == _max)
                {
                    h = (2 + Rdif) - Bdif;
                }
                else
                {
                    h = (4 + Gdif) - Rdif;
                }
                h *= 60;
                if (h < 0)
                {
                    h += 360;
                }
            }
        }

        private static System.Windows.Media.Color HlsToRgb(double h, double l, double s)
        {
            double q2;
            if (l <= 0.5)
                q2 = l * (1 + s);
            else
                q2 = l + s - (l * s);

            // q1 and q2 are the low and high channel values for this lightness and saturation. At
            // l=0.5 and s=1 they are 0 and 1.
            double q1 = 2 * l - q2;

            double r, g, b;
            if (s == 0)
            {
                r = l;
                g = l;
                b = l;
            }
            else
            {
                // Red and blue sample the hue 120 degrees either side of green. With h=0, red gets
                // q2 and the others get q1, giving (255,0,0).
                r = QqhToRgb(q1, q2, h + 120);
                g = QqhToRgb(q1, q2, h);
                b = QqhToRgb(q1, q2, h - 120);
            }
            //convert RGB value from [0-1] to [0-ff]
            int ri = (int)(r * 255);
            int gi = (int)(g * 255);
            int bi = (int)(b * 255);
            return System.Windows.Media.Color.FromRgb((byte)ri, (byte)gi, (byte)bi);
        }

        private static double QqhToRgb(double q1, double q2, double hue)
        {
            // The hue is wrapped once, which is enough for the ±120 offsets applied to hues in
            // 0–360.
            if (hue > 360)
                hue -= 360;
            else if (hue < 0)
                hue += 360;

            if (hue < 60)
                return q1 + ((q2 - q1) * hue / 60);
            else if (hue < 180)
                return q2;
            else if (hue < 240)
                return q1 + ((q2 - q1) * (240 - hue) / 60);
            return q1;
        }
    }
}
