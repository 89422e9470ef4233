using System;
using System.Globalization;
using System.Xml;
using Galmezo.Common;

namespace Galmezo.BusinessLogic
{
    /// <summary>
    /// The settings kept in GalmezoConfig.xml (StaticMethods.ConfigXmlFilePath).
    /// </summary>
    internal class GalmezoSettings
    {
        private readonly XmlDocument document = new XmlDocument { XmlResolver = null };

        internal GalmezoSettings()
        {
            document.Load(StaticMethods.ConfigXmlFilePath);
        }

        /// <summary>
        /// The level passed to the CDF collector; 0 when the file holds none.
        /// </summary>
        internal short CdfTraceLogLevel
        {
            get
            {
                short.TryParse(Element(GalmezoConstants.CdfTraceSettingsXmlNode).GetAttribute(GalmezoConstants.LogLevelXmlAttribute), NumberStyles.Integer, CultureInfo.InvariantCulture, out short level);
                return level;
            }
            set
            {
                Element(GalmezoConstants.CdfTraceSettingsXmlNode).SetAttribute(GalmezoConstants.LogLevelXmlAttribute, value.ToString(CultureInfo.InvariantCulture));
            }
        }

        /// <summary>
        /// The folder under which report folders are made; the tool's temp folder when the file
        /// names none.
        /// </summary>
        internal string GalmezoReportRoot
        {
            get
            {
                string path = Element(GalmezoConstants.GalmezoReportSavePathXmlNode).InnerText.Trim();
                return string.IsNullOrEmpty(path) ? StaticMethods.AppTempDirectory : Environment.ExpandEnvironmentVariables(path);
            }
        }

        internal void SaveSettings()
        {
            document.Save(StaticMethods.ConfigXmlFilePath);
        }

        /// <summary>
        /// The named child of the root, added when the file lacks it.
        /// </summary>
        private XmlElement Element(string name)
        {
            XmlElement element = document.DocumentElement[name];
            if (element == null)
            {
                element = document.CreateElement(name);
                document.DocumentElement.AppendChild(element);
            }
            return element;
        }
    }
}
