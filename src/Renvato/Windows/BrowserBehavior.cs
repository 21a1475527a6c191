/*
 * Attached string property that pushes HTML into a WebBrowser. Setting the value through SetHtml
 * or a binding fires OnHtmlChanged, which renders it with NavigateToString.
 */
using System.Windows;
using System.Windows.Controls;

namespace Renvato.Windows
{
    /// <summary>
    ///     Attached property for showing HTML content
    ///     in WebBrowser controls.
    /// </summary>
    public static class BrowserBehavior
    {
        public static readonly DependencyProperty HtmlProperty = DependencyProperty.RegisterAttached(
            StringDecoder.GetString(1563747452),
            typeof(string),
            typeof(BrowserBehavior),
            new FrameworkPropertyMetadata(OnHtmlChanged));

        [AttachedPropertyBrowsableForType(typeof(WebBrowser))]
        public static string GetHtml(WebBrowser d)
        {
            return (string)d.GetValue(HtmlProperty);
        }

        public static void SetHtml(WebBrowser d, string value)
        {
            d.SetValue(HtmlProperty, value);
        }

        private static void OnHtmlChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // Ignores non-WebBrowser targets and non-string values, so clearing the property to
            // null leaves the last rendered page in place.
            if (d is WebBrowser browser && e.NewValue is string)
                browser.NavigateToString(e.NewValue as string);
        }
    }
}
