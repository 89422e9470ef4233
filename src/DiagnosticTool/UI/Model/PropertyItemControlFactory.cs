/*
 * Builds the WPF element for one property row and picks the text colour for status strings.
 * CreatePropertyControl dispatches on the wrapper type: a PropertySessionItem gets a
 * SessionItemControl, and a PropertyConfigItem gets a grid holding a label bound to the supplied
 * data context. GetItemColor is static and stands apart, mapping an enabled flag and a value
 * string to a brush.
 */
using Obrotro.Utils;
using DiagnosticTool.UI.Page;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Media;

namespace DiagnosticTool.UI.Model
{
    class PropertyItemControlFactory
    {
        /// <summary>
        /// A false enabled flag wins over any value, so (false, "Running") gives Gray while (true,
        /// "Running") gives Green. Matching is exact and case-sensitive, and any other string, null
        /// included, falls to Black.
        /// </summary>
        public static Brush GetItemColor(bool enabled, string value)
        {
            if (enabled == false) return Brushes.Gray;
            switch (value)
            {
                case "Not Configured":
                    return Brushes.Gray;
                case "Disabled":
                    return Brushes.Red;
                case "Enabled":
                    return Brushes.Green;
                case "Not available":
                    return Brushes.Gray;
                case "Stopped":
                    return Brushes.Red;
                case "Running":
                    return Brushes.Green;
                default:
                    return Brushes.Black;
            }
        }

        /// <summary>
        /// Any other PropertyItemBase subclass gets null, so callers must handle a missing control.
        /// </summary>
        public FrameworkElement CreatePropertyControl(PropertyItemBase pi, object dataContext)
        {
            if (pi is PropertySessionItem spi)
            {
                return CreateSessionItemControl(spi, dataContext);
            }
            if (pi is PropertyConfigItem cpi)
            {
                return CreateConfigItemControl(cpi, dataContext);
            }
            return null;
        }

        private FrameworkElement CreateSessionItemControl(PropertySessionItem spi, object dataContext)
        {
            return new SessionItemControl(spi, dataContext);
        }

        private FrameworkElement CreateConfigItemControl(PropertyConfigItem cpi, object dataContext)
        {
            // The bindings resolve ItemValue and ItemColor against dataContext rather than cpi, so
            // the label shows whatever object the caller passes.
            Grid grid = new Grid();
            Label content = new Label() { DataContext = dataContext };
            content.SetBinding(ContentControl.ContentProperty, new Binding("ItemValue"));
            content.SetBinding(Control.ForegroundProperty, new Binding("ItemColor"));
            grid.Children.Add(content);
            return grid;
        }
    }
}
