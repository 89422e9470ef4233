/*
 * Tags a field with the WMI property name it maps to; the name is set once and read-only.
 */
namespace Obrotro.DataProvider.WMI
{
    using System;

    internal class WMIAttribute : Attribute
    {
        private string _AttributeName;

        public WMIAttribute(string attributeName)
        {
            _AttributeName = attributeName;
        }


        public string AttributeName
        {
            get { return _AttributeName; }
        }
    }
}
