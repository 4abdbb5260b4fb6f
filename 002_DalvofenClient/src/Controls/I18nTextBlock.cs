/*
 * TextBlock whose I18nText property names an application resource key. When the key changes, Text
 * is bound to that resource through SetResourceReference, so the text follows the resource if it
 * is replaced later.
 */
using System.Windows;
using System.Windows.Controls;

namespace Dalvofen.Client.Controls
{
    public class I18nTextBlock : TextBlock
    {
        /// <summary>
        /// The default "NULL" does not run the change callback, so Text stays untouched until
        /// I18nText is set.
        /// </summary>
        public static readonly DependencyProperty I18nTextProperty =
        DependencyProperty.Register("I18nText", typeof(string), typeof(I18nTextBlock),
            new PropertyMetadata("NULL",
                (s, e) =>
                {
                    // A null key, or a key with no matching application resource, is ignored and
                    // Text keeps its previous value.
                    if (e.NewValue == null)
                    {
                        return;
                    }

                    if (Application.Current.TryFindResource(e.NewValue) == null)
                    {
                        return;
                    }
                    (s as I18nTextBlock).SetResourceReference(I18nTextBlock.TextProperty, e.NewValue.ToString());
                }));

        static I18nTextBlock()
        {
            // Overrides the default style key, so WPF looks for a default style keyed on
            // I18nTextBlock instead of TextBlock.
            FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(
                typeof(I18nTextBlock),
                new FrameworkPropertyMetadata(typeof(I18nTextBlock)));
        }

        public string I18nText
        {
            get
            {
                return (string)GetValue(I18nTextProperty);
            }

            set
            {
                SetValue(I18nTextProperty, value);
            }
        }
    }
}
