using System;
using System.ComponentModel;
using System.Linq;

namespace Obrotro.Utils
{
    public static class Utility
    {
        /// <summary>
        /// The instance's properties in declaration order.
        /// </summary>
        public static PropertyDescriptorCollection GetPropertyCollection(object instance)
        {
            return TypeDescriptor.GetProperties(instance);
        }

        /// <summary>
        /// The property's first attribute of type T, or null.
        /// </summary>
        public static T GetFirstCustomAttribute<T>(this PropertyDescriptor pd) where T : Attribute
        {
            return pd.Attributes.OfType<T>().FirstOrDefault();
        }
    }
}
