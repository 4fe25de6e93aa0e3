// Stand-in for Add-in Express: the explorer command bar, its popups and buttons (Outlook 2007 and
// older). The host side clicks a button with PerformClick, which raises Click.
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using AddinExpress.OL;

namespace AddinExpress.MSO
{
    public delegate void ADXClick_EventHandler(object sender);

    public enum ADXMsoButtonStyle
    {
        adxMsoButtonIconAndCaption,
    }

    [Flags]
    public enum ADXOlExplorerItemTypes
    {
    }

    public class ADXBaseControlCollection : Collection<ADXCommandBarControl>
    {
        /// <summary>
        /// Creates a custom control of controlType and inserts it before the 1-based position
        /// before, or at the end for -1. The stand-in has no built-in Office controls, so id must
        /// be -1.
        /// </summary>
        public ADXCommandBarControl Add(Type controlType, string controlTag, int before, int id, bool temporary)
        {
            if (id != -1)
                throw new NotSupportedException("The stand-in has no built-in Office controls (id " + id + ").");
            var control = (ADXCommandBarControl)Activator.CreateInstance(controlType);
            control.ControlTag = controlTag;
            control.Temporary = temporary;
            if (before >= 1 && before <= Count)
                Insert(before - 1, control);
            else
                Add(control);
            return control;
        }
    }

    public abstract class ADXCommandBarControl : Component
    {
        protected ADXCommandBarControl()
        {
        }

        protected ADXCommandBarControl(IContainer container)
        {
            container.Add(this);
        }

        public string Caption { get; set; }
        public string ControlTag { get; set; }
        public string Tag { get; set; }
        public bool Enabled { get; set; } = true;
        public bool Visible { get; set; } = true;
        public bool Temporary { get; set; }
        public int UpdateCounter { get; set; }
        public ADXOlInspectorItemTypes OlInspectorItemTypes { get; set; }
    }

    public class ADXCommandBarPopup : ADXCommandBarControl
    {
        public ADXCommandBarPopup()
        {
        }

        public ADXCommandBarPopup(IContainer container) : base(container)
        {
        }

        public ADXBaseControlCollection Controls { get; } = new ADXBaseControlCollection();
    }

    public class ADXCommandBarButton : ADXCommandBarControl
    {
        public ADXCommandBarButton()
        {
        }

        public ADXCommandBarButton(IContainer container) : base(container)
        {
        }

        /// <summary>Index into ImageList; -1 for none.</summary>
        public int Image { get; set; } = -1;
        public ImageList ImageList { get; set; }
        public Color ImageTransparentColor { get; set; }
        public ADXMsoButtonStyle Style { get; set; }
        public ADXOlExplorerItemTypes OlExplorerItemTypes { get; set; }

        public event ADXClick_EventHandler Click;

        /// <summary>Host side: the user clicks the button. Returns false if it is disabled or hidden.</summary>
        public bool PerformClick()
        {
            if (!Enabled || !Visible)
                return false;
            ADXAddinModule.Invoke(null, () => Click?.Invoke(this));
            return true;
        }
    }

    public class ADXOlExplorerCommandBar : Component
    {
        public ADXOlExplorerCommandBar(IContainer container)
        {
            container.Add(this);
        }

        public string CommandBarName { get; set; }
        public string CommandBarTag { get; set; }
        public bool Temporary { get; set; }
        public int UpdateCounter { get; set; }
        public bool UseForRibbon { get; set; } = true;
        public bool Visible { get; set; } = true;
        public ADXBaseControlCollection Controls { get; } = new ADXBaseControlCollection();
    }
}
