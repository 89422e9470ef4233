/*
 * Builds a WPF control in code: a label bound to ItemValue and ItemColor of the given data
 * context, then one grey, indented line of text per dependency of the session item. The label
 * reads from dataContext, not from sessionItem, so the two may be different objects.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Media;
using DiagnosticTool.UI.Model;

namespace DiagnosticTool.UI.Page
{
    /// <summary>
    /// A session value, coloured by its state, with the configuration items it depends on listed
    /// below it.
    /// </summary>
    public class SessionItemControl : UserControl
    {
        public SessionItemControl(PropertySessionItem sessionItem, object dataContext)
        {
            var panel = new StackPanel();
            // When the context is a BaseItem, the colour follows changes, because BaseItem raises
            // a notification for ItemColor with every change.
            var value = new Label { DataContext = dataContext };
            value.SetBinding(ContentProperty, new Binding("ItemValue"));
            value.SetBinding(ForegroundProperty, new Binding("ItemColor"));
            panel.Children.Add(value);
            // A null dependency list is allowed and leaves just the label.
            if (sessionItem.SessionItemDependencies != null)
            {
                foreach (SessionItemDependency dependency in sessionItem.SessionItemDependencies)
                {
                    // The text is set once, not bound, so later changes to a dependency are not
                    // shown; Configuration "Rate" with Value "48000" shows "Rate: 48000".
                    panel.Children.Add(new TextBlock
                    {
                        Text = dependency.Configuration + ": " + dependency.Value,
                        Foreground = Brushes.Gray,
                        Margin = new Thickness(10, 0, 0, 2),
                    });
                }
            }
            Content = panel;
        }
    }
}
