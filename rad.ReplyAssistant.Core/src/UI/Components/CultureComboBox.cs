/*
 * Fills a Telerik combo box with cultures to pick from. Each item shows the culture's native name
 * and carries its culture name in Tag, and an optional leading entry has a null Tag. The
 * constructor loads the items once, and every change to AllowNull or NullText clears and rebuilds
 * the whole list through LoadItems, so the two properties can be set in any order. Because
 * SelectedValuePath is Tag, SelectedValue is a culture name string such as "en-US", or null when
 * the leading entry is picked.
 */
namespace rad.ReplyAssistant.Core.UI.Components
{
    using System.Collections.Generic;
    using System.Globalization;
    using System.Linq;
    using System.Windows;
    using rad.ReplyAssistant.Core.Localization;

    using Telerik.Windows.Controls;

    public class CultureComboBox : RadComboBox
    {
        #region Allow Null

        /// <summary>
        /// Defaults to true, so a box created without any settings starts with the null entry at
        /// the top.
        /// </summary>
        public static DependencyProperty AllowNullProperty = DependencyProperty.Register(
            "AllowNull",
            typeof(bool),
            typeof(CultureComboBox),
            new PropertyMetadata(true, OnAllowNullPropertyChanged));

        public bool AllowNull
        {
            get
            {
                return (bool)GetValue(AllowNullProperty);
            }

            set
            {
                SetValue(AllowNullProperty, value);
            }
        }

        private static void OnAllowNullPropertyChanged(DependencyObject dependencyObject, DependencyPropertyChangedEventArgs dependencyPropertyChangedEventArgs)
        {
            var cultureComboBox = dependencyObject as CultureComboBox;
            if (cultureComboBox == null)
            {
                return;
            }

            // A full rebuild is needed because the null entry is only added or left out inside
            // LoadItems.
            cultureComboBox.LoadItems();
        }

        #endregion

        #region Null Text

        public static DependencyProperty NullTextProperty = DependencyProperty.Register(
            "NullText",
            typeof(string),
            typeof(CultureComboBox),
            new PropertyMetadata(null, OnNullTextPropertyChanged));

        public string NullText
        {
            get
            {
                return (string)GetValue(NullTextProperty);
            }

            set
            {
                SetValue(NullTextProperty, value);
            }
        }

        private static void OnNullTextPropertyChanged(DependencyObject dependencyObject, DependencyPropertyChangedEventArgs dependencyPropertyChangedEventArgs)
        {
            var cultureComboBox = dependencyObject as CultureComboBox;
            if (cultureComboBox == null)
            {
                return;
            }

            cultureComboBox.LoadItems();
        }

        #endregion

        public CultureComboBox()
        {
            this.DefaultStyleKey = typeof(CultureComboBox);

            // Makes SelectedValue read each item's Tag: the culture's Name, or null for the
            // leading entry.
            this.SelectedValuePath = "Tag";

            // Runs with the default property values, so the null entry exists here with null
            // content until NullText is set, which triggers another rebuild.
            this.LoadItems();
        }

        private void LoadItems()
        {
            // Clearing first stops repeated rebuilds from stacking duplicate items.
            this.Items.Clear();
            if (this.AllowNull)
            {
                this.Items.Add(
                    new RadComboBoxItem { Content = this.NullText, Tag = null });
            }

            foreach (var cultureInfo in this.GetAvailableCultures())
            {
                this.Items.Add(
                    new RadComboBoxItem { Content = cultureInfo.NativeName, Tag = cultureInfo.Name });
            }
        }

        private IEnumerable<CultureInfo> GetAvailableCultures()
        {
            var localizationManager = LocalizationManager.Manager;
            var cultures = localizationManager.GetAllCultures();
            var result = new List<CultureInfo>();
            // CultureInfo normalizes the casing, so this item's Name and Tag read "en-US".
            result.Add(new CultureInfo("en-us"));
            result.Add(new CultureInfo("zh-cn"));
            // The manager's cultures come first and en-US and zh-CN are appended unless the
            // manager's list holds them already, so each culture is listed once.
            return cultures.Concat(result).Distinct();
        }
    }
}
