/*
 * Returns one of three externally assigned templates by matching the tab data's exact runtime
 * type.
 */
using System.Windows;
using System.Windows.Controls;

namespace RalviRa.Windows
{
    public sealed class TabItem
    {
        public string Header { get; set; }
        public string Path { get; set; }
        public bool TabCanClose { get; set; }
    }

    public class TabSelector : DataTemplateSelector
    {
        public DataTemplate StartTemplate { get; set; }

        public DataTemplate CompareTemplate { get; set; }

        public DataTemplate ResultsTemplate { get; set; }

        public override DataTemplate SelectTemplate(object item, DependencyObject container)
        {
            // The comparison is on the exact type, so subclasses don't match; null and any other
            // type fall through to ResultsTemplate.
            if (item?.GetType() == typeof(TabItem))
                return StartTemplate;
            if (item?.GetType() == typeof(CompareItem))
                return CompareTemplate;
            return ResultsTemplate;
        }
    }
}
