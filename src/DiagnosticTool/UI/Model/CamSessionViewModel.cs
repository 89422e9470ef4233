/*
 * Builds the session view's model from imported session data. Reflection matches the property
 * names of PropertyItemControlModel against the keys of perfData.Values and fills each match with
 * a new item holding the text. Then each device is mapped to a DeviceContext. A matching key fills
 * a property only when that property's type is ConfigItem or SessionItem; other properties keep
 * what the new model gives them.
 */
using System.Linq;
using System.Reflection;
using Obrotro.DataProvider;

namespace DiagnosticTool.UI.Model
{
    /// <summary>
    /// The session view's model built from imported session data: each configuration or session
    /// item the data names gets its value, and each device its own entry.
    /// </summary>
    public class CamSessionViewModel
    {
        public PropertyItemControlModel PropertyModel { get; private set; }

        public CamSessionViewModel(CAMPerfData perfData)
        {
            // With null data the constructor returns at once and PropertyModel stays null.
            if (perfData == null)
            {
                return;
            }
            PropertyModel = new PropertyItemControlModel();
            // GetProperties yields public properties only. For example, a key "X" with value "on"
            // gives a ConfigItem property named X a new ConfigItem whose ItemValue is "on".
            foreach (PropertyInfo property in typeof(PropertyItemControlModel).GetProperties())
            {
                if (perfData.Values.TryGetValue(property.Name, out string value))
                {
                    if (property.PropertyType == typeof(ConfigItem))
                    {
                        property.SetValue(PropertyModel, new ConfigItem { ItemValue = value });
                    }
                    else if (property.PropertyType == typeof(SessionItem))
                    {
                        property.SetValue(PropertyModel, new SessionItem { ItemValue = value });
                    }
                }
            }
            // ToArray runs the projection once, so the array is fixed at construction. No item
            // built here sets ItemEnabled, so each starts false.
            PropertyModel.DevicesContext = perfData.Devices.Select(device => new DeviceContext
            {
                DeviceName = device.DeviceName,
                DeviceType = device.DeviceType,
                DeviceId = new ConfigItem { ItemValue = device.DeviceId },
                DeviceState = new ConfigItem { ItemValue = device.DeviceState },
                DeviceCodec = new SessionItem { ItemValue = device.DeviceCodec },
            }).ToArray();
        }
    }
}
