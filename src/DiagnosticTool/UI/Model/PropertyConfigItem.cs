/*
 * Wraps a configuration property for display and stamps the ConfigItem it holds with the category
 * it is shown under, so PropertySessionItem can later label it by that category.
 */
using System.ComponentModel;

namespace DiagnosticTool.UI.Model
{
    public class PropertyConfigItem : PropertyItemBase
    {
        public PropertyConfigItem(PropertyDescriptor pd, object instance, string category) : base(pd, instance, category)
        {
            var propertyInfo = instance.GetType().GetProperty(pd.Name);
            if (propertyInfo == null) return;

            var item = (ConfigItem)propertyInfo.GetValue(instance);
            item.Category = category;
        }
    }
}
