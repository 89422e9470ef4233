/*
 * Builds a two-tab property sheet from a session view model: each property of the model's
 * PropertyModel becomes a row whose editor comes from PropertyItemControlFactory, grouped under
 * category headers. CreatePropertyGrid walks the properties in order and sends each one to a panel
 * through SetCurrentTabItem, to a header through AddCategoryControl, and to a row through
 * AddPropertyControl or, for array-valued properties, AddPropertyControlArray. CurrentPanel,
 * CurrentTabGroupName and CurrentCategory act as a shared cursor that those steps move forward, so
 * the order of the properties decides the layout. ImportPerfData rebuilds everything from a fresh
 * model.
 */
using System;
using System.ComponentModel;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Shapes;
using DiagnosticTool.UI.Model;
using DiagnosticTool.UI.Annotation;
using Obrotro.DataProvider;
using Obrotro.Utils;
using CategoryAttribute = DiagnosticTool.UI.Annotation.CategoryAttribute;

namespace DiagnosticTool.UI.Page
{
    /// <summary>
    /// Interaction logic for CamSessionView.xaml
    /// </summary>
    /// 

    public partial class CamSessionView : UserControl
    {
        /// <summary>
        /// Replaced only through ResetDataModel, which also rebuilds the panels to match it.
        /// </summary>
        public CamSessionViewModel DataModel { get; private set; }
        PropertyItemControlFactory PropertyItemControlFactory;
        /// <summary>
        /// Panel that new headers and rows are appended to; SetCurrentTabItem sets it when a
        /// property carries a tab group attribute.
        /// </summary>
        private StackPanel CurrentPanel;
        private string CurrentTabGroupName;
        /// <summary>
        /// Header text most recently added to CurrentPanel, or null while the panel has no header
        /// yet; a null value makes the next header skip its separator line.
        /// </summary>
        private string CurrentCategory;

        public CamSessionView()
        {
            InitializeComponent();
            PropertyItemControlFactory = new PropertyItemControlFactory();
        }

        /// <summary>
        /// Clears both panels and the current tab and category before rebuilding, so calling this
        /// again never leaves duplicate rows. A null model or null PropertyModel leaves both tabs
        /// empty.
        /// </summary>
        public void ResetDataModel(CamSessionViewModel model)
        {
            PanelSessionCtx.Children.Clear();
            PanelConfiguration.Children.Clear();
            CurrentTabGroupName = null;
            CurrentCategory = null;
            this.DataModel = model;
            GC.Collect();
            if (DataModel != null && DataModel.PropertyModel != null)
            {
                CreatePropertyGrid(DataModel.PropertyModel);
            }
        }

        public void ImportPerfData(CAMPerfData perfData)
        {
            // A new model is built on every import, so the whole sheet is rebuilt rather than
            // updated in place.
            CamSessionViewModel model = new CamSessionViewModel(perfData);
            ResetDataModel(model);
         }

        private void CreatePropertyGrid(object instance)
        {
            PropertyDescriptorCollection PropertyCollection = Utility.GetPropertyCollection(instance);
            // Tab group and category are sticky: a property without the attribute inherits the
            // last one seen. For example, A with Category "General" followed by B with no category
            // puts B under "General" too.
            string category = ""; // default category is empty
            foreach (PropertyDescriptor pd in PropertyCollection)
            {
                TabGroupAttribute tabGroupAttribute = Utility.GetFirstCustomAttribute<TabGroupAttribute>(pd);
                if (tabGroupAttribute != null)
                {
                    SetCurrentTabItem(tabGroupAttribute.TabGroup);
                }
                CategoryAttribute categoryAttribute = Utility.GetFirstCustomAttribute<CategoryAttribute>(pd);
                if (categoryAttribute != null)
                {
                    category = categoryAttribute.Category;
                }
                object propertyItem = pd.GetValue(instance);
                // A null value gets neither a row nor a header, so a category whose properties are
                // all null never appears.
                if (propertyItem != null)
                {
                    AddCategoryControl(category);
                    CategoryArrayAttribute catArrayAttribute = Utility.GetFirstCustomAttribute<CategoryArrayAttribute>(pd);
                    if (catArrayAttribute != null)
                    {
                        AddPropertyControlArray(instance, pd, propertyItem);
                    }
                    else
                    {
                        AddPropertyControl(instance, pd, propertyItem);
                    }
                }
            }
        }
        private void SetCurrentTabItem(string tabGroup)
        {
            // Repeating the current group name does nothing, which keeps the category cursor so
            // that consecutive properties of one group share headers.
            if (tabGroup != CurrentTabGroupName)
            {
                if (tabGroup == "Session Info")
                {
                    CurrentPanel = PanelSessionCtx;
                }
                else if (tabGroup == "Configuration")
                {
                    CurrentPanel = PanelConfiguration;
                }
                else
                {
                    // Any group name other than "Session Info" lands on the configuration tab.
                    CurrentPanel = PanelConfiguration;
                }
                CurrentTabGroupName = tabGroup;
                // Starting a tab with no current category means its first header is drawn without
                // a separator.
                CurrentCategory = null;
            }
        }

        private void AddCategoryControl(string category)
        {
            // An empty category adds no header, and "Server Registry" is hidden outside debug
            // mode; in both cases CurrentCategory is unchanged, so the rows that follow stay under
            // the previous header.
            if (category.Length == 0 ||
               (category == "Server Registry" && !Globals.IsDebugMode))
            {
                return;
            }

            if (CurrentCategory != category)
            {
                // Header grid: a stretching column for the label and a 20-pixel right margin.
                Grid g = new Grid();
                g.RowDefinitions.Add(new RowDefinition() { Height = GridLength.Auto });
                g.RowDefinitions.Add(new RowDefinition() { Height = GridLength.Auto });
                g.ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength(1, GridUnitType.Star) });
                g.ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength(20) });

                Label lb = new Label() { FontWeight = FontWeights.SemiBold, Content = category };
                // When this panel already has a header, two more rows are added for a 15-pixel
                // gap, a dark gray rule and another gap, with the label in row 3; the first header
                // of a panel is just the label in row 0.
                if (CurrentCategory != null)
                {
                    g.RowDefinitions.Add(new RowDefinition() { Height = GridLength.Auto });
                    g.RowDefinitions.Add(new RowDefinition() { Height = GridLength.Auto });
                    Label space1 = new Label() { Height = 15 };
                    Label space2 = new Label() { Height = 15 };
                    Rectangle rc = new Rectangle()
                    {
                        Stroke = Brushes.DarkGray,
                        StrokeThickness = 1,
                    };
                    Grid.SetRow(space1, 0);
                    g.Children.Add(space1);

                    Grid.SetRow(rc, 1);
                    g.Children.Add(rc);

                    Grid.SetRow(space2, 2);
                    g.Children.Add(space2);

                    Grid.SetRow(lb, 3);
                    g.Children.Add(lb);
                }
                else
                {
                    Grid.SetRow(lb, 0);
                    g.Children.Add(lb);
                }
                CurrentPanel.Children.Add(g);
                CurrentCategory = category;
            }
        }

        private void AddPropertyControl(object instance, PropertyDescriptor pd, object propertyItem)
        {
            /* Check if property item is disabled by some other property values */
            DisableByAttribute disableByAttribute = Utility.GetFirstCustomAttribute<DisableByAttribute>(pd);
            // Disable-by starts the item enabled and turns it off when the named sibling's
            // ItemValue equals DisableByValue. The sibling is found by reflection on instance, so
            // DisableByName must name a public property of that type.
            if (disableByAttribute != null)
            {
                BaseItem item = (BaseItem)propertyItem;
                item.ItemEnabled = true;

                PropertyInfo pb = instance.GetType().GetProperty(disableByAttribute.DisableByName);
                object propertyItemDisabledBy = pb.GetValue(instance);
                if (propertyItemDisabledBy != null && ((BaseItem)propertyItemDisabledBy).ItemValue == disableByAttribute.DisableByValue)
                {
                    item.ItemEnabled = false;
                }
            }

            /* Check if property item is enabled by some other property values */
            EnableByAttribute enableByAttribute = Utility.GetFirstCustomAttribute<EnableByAttribute>(pd);
            // Enable-by starts the item disabled and turns it on only on a match; because it runs
            // after the disable-by check, it decides the outcome when a property carries both
            // attributes.
            if (enableByAttribute != null)
            {
                BaseItem item = (BaseItem)propertyItem;
                item.ItemEnabled = false;

                PropertyInfo pb = instance.GetType().GetProperty(enableByAttribute.EnableByName);
                object propertyItemEnabledBy = pb.GetValue(instance);
                if (propertyItemEnabledBy != null && ((BaseItem)propertyItemEnabledBy).ItemValue == enableByAttribute.EnableByValue)
                {
                    item.ItemEnabled = true;
                }
            }

            PropertyItemBase propertyItemModel;
            FrameworkElement editor;

            if (propertyItem is SessionItem)
            {
                PropertySessionItem sessionItemModel = new PropertySessionItem(pd, instance,CurrentCategory);
                editor = PropertyItemControlFactory.CreatePropertyControl(sessionItemModel, propertyItem);
                propertyItemModel = sessionItemModel;
            }
            else if (propertyItem is ConfigItem)
            {
                PropertyConfigItem configItemModel = new PropertyConfigItem(pd, instance,CurrentCategory);
                editor = PropertyItemControlFactory.CreatePropertyControl(configItemModel, propertyItem);
                propertyItemModel = configItemModel;
            }
            else
            {
                // Values that are neither SessionItem nor ConfigItem get no row, though their
                // ItemEnabled may already have been set above.
                return;
            }
            // Row layout: the label in a half-weight star column, a 30-pixel tooltip button
            // showing the description, the editor in the full star column, and an empty 30-pixel
            // column on the right.
            Grid g = new Grid();
            g.ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength(0.5, GridUnitType.Star) });
            g.ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength(30) });
            g.ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength(1, GridUnitType.Star) });
            g.ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength(30) });
            Label lb = new Label { Content = propertyItemModel.DisplayName };
            Grid.SetColumn(lb, 0);
            g.Children.Add(lb);
            ToolTip tip = new ToolTip();
            tip.Content = propertyItemModel.Description;
            // With no running Application the null-conditional yields null and the tooltip keeps
            // its default style.
            tip.Style = (Style)Application.Current?.Resources["BubleToolTipStyle"];
            Button b = new Button
            {
                ToolTip = tip,
                Style = (Style)Application.Current?.Resources["TooltipButtonStyle"]
            };
            Grid.SetColumn(b, 1);
            g.Children.Add(b);
            Grid.SetColumn(editor, 2);
            g.Children.Add(editor);
            CurrentPanel.Children.Add(g);
        }

        private void AddPropertyControlArray(object instance, PropertyDescriptor pd, object propertyItems)
        {
            // Each element is treated as a group of its own: its Category property supplies a
            // header, and its other properties become rows.
            object[] propertyItemArray = (object[])propertyItems;
            foreach (object propertyItem in propertyItemArray)
            {
                PropertyDescriptorCollection subPDList = Utility.GetPropertyCollection(propertyItem);
                // The lookup is case-sensitive; an element without a property named exactly
                // "Category" gives null here, and the GetValue below then throws.
                PropertyDescriptor subPD = subPDList.Find("Category", false);
                string category = (string)subPD.GetValue(propertyItem);
                AddCategoryControl(category);
                foreach (PropertyDescriptor p in subPDList)
                {
                    if (p != subPD)
                    {
                        object obj = p.GetValue(propertyItem);
                        // The outer instance, not the element, is passed on, so enable-by and
                        // disable-by names on element properties are resolved against the outer
                        // model.
                        AddPropertyControl(instance, p, obj);
                    }
                }
            }
        }
    }
}
