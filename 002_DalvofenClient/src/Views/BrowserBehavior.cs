/*
 * Adds an attachable Html property to WebBrowser controls. Whenever its value changes, the string
 * is wrapped in a fixed HTML page with margins, a small font and a slide-in animation, and the
 * browser displays that page.
 */
using System.Windows;
using System.Windows.Controls;

namespace Dalvofen.Client.Views;

public static class BrowserBehavior
{
    // <summary> 
    // 把需要绑定的值  作为依赖注入宿主元素中
    // When 值发生改变触发OnHtmlChanged 方法
    // </summary> 
    public static readonly DependencyProperty HtmlProperty = DependencyProperty.RegisterAttached("Html", typeof(string), typeof(BrowserBehavior), new FrameworkPropertyMetadata(OnHtmlChanged));

    // <summary> 
    // 获取当前值 
    // </summary> 
    [AttachedPropertyBrowsableForType(typeof(WebBrowser))]
    public static string GetHtml(WebBrowser d)
    {
        return d.GetValue(HtmlProperty) as string;
    }


    // <summary> 
    // 设置值 
    // </summary> 
    public static void SetHtml(WebBrowser d, string value)
    {
        d.SetValue(HtmlProperty, value);
    }

    // <summary> 
    // 属性值发生改变 
    // </summary> 
    private static void OnHtmlChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
        WebBrowser web = d as WebBrowser;
        // Hosts of any other element type are ignored, so setting the property on them has no
        // effect.
        if (web != null)
        {
            string htmlTemplate = @"<!DOCTYPE html>
<html lang=""en"">
<head>
    <meta charset=""UTF-8"">
    <meta http-equiv=""X-UA-Compatible"" content=""IE=edge"">
    <meta name=""viewport"" content=""width=device-width, initial-scale=1"">
    <title>Document</title>
</head>
<body style=""margin:20px 50px 20px 50px;font-size: 12px;"">
{0}
</body>

<style> 
body {
  animation: slide-in 0.2s ease-in-out;
  overflow-x: hidden;
}

@keyframes slide-in {
  0% {
    transform: translateX(10%);
    opacity: 0;
  }
  100% {
    transform: translateX(0);
    opacity: 1;
  }
}
</style>

</html>";


            // The placeholder is swapped with Replace rather than string.Format, because Format
            // would throw on the CSS braces in the template. A null new value replaces it with
            // nothing, leaving an empty body.
            var html = htmlTemplate.Replace("{0}", e.NewValue as string);


            web.NavigateToString(html);
        }
    }
}
