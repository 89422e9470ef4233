using System.Reflection;

namespace BrandingHelper
{
    /// <summary>
    /// The product name shown to the user, taken from the assembly's product attribute.
    /// </summary>
    public static class BrandingHelper
    {
        public static string BrandName
        {
            get
            {
                Assembly assembly = typeof(BrandingHelper).Assembly;
                AssemblyProductAttribute product = assembly.GetCustomAttribute<AssemblyProductAttribute>();
                return string.IsNullOrEmpty(product?.Product) ? assembly.GetName().Name : product.Product;
            }
        }
    }
}
