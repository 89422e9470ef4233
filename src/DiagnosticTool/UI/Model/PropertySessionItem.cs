/*
 * Wraps a session property for display and, at construction, turns the names in its Dependency
 * attribute into labelled value pairs read from the model's ConfigItem properties. The constructor
 * reads the attribute and then calls SetInstance, which looks up each name by reflection. It keeps
 * only names that resolve to a non-null ConfigItem with a non-null value and a DisplayName
 * attribute. The pairs are built once and never refreshed.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Reflection;
using Obrotro.Utils;
using DiagnosticTool.UI.Annotation;

namespace DiagnosticTool.UI.Model
{
    public class PropertySessionItem : PropertyItemBase
    {
        public SessionItemDependency[] SessionItemDependencies { get; private set; }
        /// <summary>
        /// Raw names from the Dependency attribute; stays null when the property has none.
        /// </summary>
        private string[] Dependencies;

        public PropertySessionItem(PropertyDescriptor pd, object instance, string category) : base(pd, instance, category)
        {
            var attribute = Utility.GetFirstCustomAttribute<DependencyAttribute>(pd);
            if (attribute != null)
            {
                Dependencies = attribute.Dependencies;
            }
            // The instance must be a PropertyItemControlModel, or this cast throws
            // InvalidCastException.
            SetInstance((PropertyItemControlModel)instance);
        }

        /// <summary>
        /// A session item without a Dependency attribute, or with an empty list, leaves
        /// SessionItemDependencies null.
        /// </summary>
        private void SetInstance(PropertyItemControlModel Instance) {
            if (Dependencies?.Length > 0)
            {
                List<SessionItemDependency> dependencies = new List<SessionItemDependency>();
                foreach (string dependency in Dependencies)
                {
                    var dependencyPi = Instance.GetType().GetProperty(dependency);
                    if (dependencyPi == null) continue;
                    // The cast expects each named property to hold a ConfigItem; a SessionItem
                    // value would throw InvalidCastException here.
                    var dependencyItem = (ConfigItem)dependencyPi.GetValue(Instance);
                    if (dependencyItem == null) continue;
                    var dependencyValue = dependencyItem.ItemValue;
                    if (dependencyValue == null) continue;
                    var displayNameAttribute = dependencyPi.GetCustomAttribute<DiagnosticTool.UI.Annotation.DisplayNameAttribute>();
                    if (displayNameAttribute == null) continue;
                    // Category is set by PropertyConfigItem, so the dependency must already be
                    // wrapped; for example "Audio Policy" + " - " + "Audio Redirection".
                    var dependencyConfiguration = dependencyItem.Category + " - " + displayNameAttribute.DisplayName;
                    dependencies.Add(new SessionItemDependency { Configuration = dependencyConfiguration, Value = dependencyValue});
                }
                // If names exist but none resolve, the result is an empty array, not null.
                SessionItemDependencies = dependencies.ToArray();
            }
        }
    }
}
