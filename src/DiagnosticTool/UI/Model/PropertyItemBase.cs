/*
 * Wraps one property of a bound object as a data grid row. It keeps the PropertyDescriptor, the
 * owning object and a category, and the constructor copies the label and help text from the
 * project's own annotation attributes on that property.
 */
using Obrotro.Utils;
using DiagnosticTool.UI.Annotation;
using System.ComponentModel;
using System.Windows;

namespace DiagnosticTool.UI.Model
{
    /// <summary>
    /// This class provides common properties being used as binding in data grid
    /// </summary>
    public class PropertyItemBase
    {
        #region Property
        public string DisplayName { get; private set; }
        public string Description { get; private set; }

        /// <summary>
        /// Unlike the other properties, Category can be reassigned after construction.
        /// </summary>
        public string Category { get; set; }

        public PropertyDescriptor Descriptor { get; private set; }

        public object DataContext { get; private set; }
        #endregion

        #region Constructor
        public PropertyItemBase(PropertyDescriptor pd, object dataContext, string category)
        {
            Descriptor = pd;
            DataContext = dataContext;

            Category = category;

            // The attribute type is fully qualified because System.ComponentModel, which is also
            // imported, has a type with the same name. If the attribute is absent, DisplayName
            // stays null.
            var dnAttr = pd.GetFirstCustomAttribute<DiagnosticTool.UI.Annotation.DisplayNameAttribute>();
            if (dnAttr != null)
            {
                DisplayName = dnAttr.DisplayName;
            }

            // In the same way, Description stays null when no such attribute is found.
            var descAttr = pd.GetFirstCustomAttribute<DiagnosticTool.UI.Annotation.DescriptionAttribute>();
            if (descAttr != null)
            {
                Description = descAttr.Description;
            }
        }
        #endregion
    }
}
