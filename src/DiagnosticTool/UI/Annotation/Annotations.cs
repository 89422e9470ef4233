using System;

namespace DiagnosticTool.UI.Annotation
{
    /// <summary>
    /// The tab a property, and the properties after it, are shown on.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property)]
    public class TabGroupAttribute : Attribute
    {
        public TabGroupAttribute(string tabGroup)
        {
            TabGroup = tabGroup;
        }

        public string TabGroup { get; }
    }

    /// <summary>
    /// The category header a property, and the properties after it, are shown under.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property)]
    public class CategoryAttribute : Attribute
    {
        public CategoryAttribute(string category)
        {
            Category = category;
        }

        public string Category { get; }
    }

    [AttributeUsage(AttributeTargets.Property)]
    public class DisplayNameAttribute : Attribute
    {
        public DisplayNameAttribute(string displayName)
        {
            DisplayName = displayName;
        }

        public string DisplayName { get; }
    }

    [AttributeUsage(AttributeTargets.Property)]
    public class DescriptionAttribute : Attribute
    {
        public DescriptionAttribute(string description)
        {
            Description = description;
        }

        public string Description { get; }
    }

    /// <summary>
    /// The item is disabled while the named item's value is DisableByValue.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property)]
    public class DisableByAttribute : Attribute
    {
        public DisableByAttribute(string disableByName, string disableByValue)
        {
            DisableByName = disableByName;
            DisableByValue = disableByValue;
        }

        public string DisableByName { get; }
        public string DisableByValue { get; }
    }

    /// <summary>
    /// The item is enabled only while the named item's value is EnableByValue.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property)]
    public class EnableByAttribute : Attribute
    {
        public EnableByAttribute(string enableByName, string enableByValue)
        {
            EnableByName = enableByName;
            EnableByValue = enableByValue;
        }

        public string EnableByName { get; }
        public string EnableByValue { get; }
    }

    /// <summary>
    /// The configuration items a session value depends on, as property names separated by "|".
    /// </summary>
    [AttributeUsage(AttributeTargets.Property)]
    public class DependencyAttribute : Attribute
    {
        public DependencyAttribute(string dependencies)
        {
            Dependencies = dependencies.Split('|');
        }

        public string[] Dependencies { get; }
    }

    /// <summary>
    /// An array property whose elements are each shown under their own Category.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property)]
    public class CategoryArrayAttribute : Attribute
    {
    }
}
