// Stand-in for Add-in Express: Outlook forms (panes embedded in inspectors). The host side opens an
// inspector with ADXOlFormsManager.CreateForms, which makes one ADXOlForm per enabled item from its
// FormClassName.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using AddinExpress.MSO;

namespace AddinExpress.OL
{
    [Flags]
    public enum ADXOlInspectorItemTypes
    {
    }

    public enum ADXOlInspectorLayout
    {
        TopSubpane,
        BottomSubpane,
    }

    public enum ADXRegionBorderStyle
    {
        None,
    }

    public enum ADXRegionState
    {
        xrsNormal,
        xrsCollapsed,
    }

    public class ADXOlFormsCollection : Collection<ADXOlFormsCollectionItem>
    {
    }

    public class ADXOlFormsCollectionItem : Component
    {
        public ADXOlFormsCollectionItem(IContainer container)
        {
            container.Add(this);
        }

        /// <summary>Full name of the ADXOlForm class to create.</summary>
        public string FormClassName { get; set; }
        public ADXOlInspectorItemTypes InspectorItemTypes { get; set; }
        public ADXOlInspectorLayout InspectorLayout { get; set; }
        public ADXRegionBorderStyle RegionBorder { get; set; }
        public bool Enabled { get; set; } = true;
    }

    public class ADXOlFormsManager : Component
    {
        public ADXOlFormsManager(IContainer container)
        {
            container.Add(this);
        }

        public ADXOlFormsCollection Items { get; } = new ADXOlFormsCollection();

        public ADXAddinModule Owner { get; private set; }

        public void SetOwner(ADXAddinModule owner)
        {
            Owner = owner;
        }

        /// <summary>
        /// Host side: an inspector opens. Creates a form for every enabled item, looking its class up
        /// in the owner's assembly and then in every loaded assembly.
        /// </summary>
        public IList<ADXOlForm> CreateForms(object inspector)
        {
            var forms = new List<ADXOlForm>();
            foreach (var item in Items)
            {
                if (!item.Enabled)
                    continue;
                var formType = FindType(item.FormClassName)
                    ?? throw new TypeLoadException("Form class not found: " + item.FormClassName);
                var form = (ADXOlForm)Activator.CreateInstance(formType);
                form.FormsManager = this;
                form.Item = item;
                form.InspectorObj = inspector;
                forms.Add(form);
            }
            return forms;
        }

        private Type FindType(string name)
        {
            var type = Owner?.GetType().Assembly.GetType(name);
            foreach (var assembly in AppDomain.CurrentDomain.GetAssemblies())
                type = type ?? assembly.GetType(name);
            return type;
        }
    }

    /// <summary>A pane the forms manager embeds in an inspector.</summary>
    public class ADXOlForm : System.Windows.Forms.Form
    {
        public ADXOlFormsManager FormsManager { get; internal set; }

        /// <summary>The forms item this form was created for.</summary>
        public ADXOlFormsCollectionItem Item { get; internal set; }

        /// <summary>The inspector the form is shown in.</summary>
        public object InspectorObj { get; internal set; }

        public ADXRegionState RegionState { get; set; }
    }
}
