// Stand-in for Add-in Express: ribbon tabs, groups, menus, buttons, check boxes and separators.
// The host side clicks a control with PerformClick and opens a dynamic menu with PerformCreate; these
// raise OnClick and OnCreate.
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace AddinExpress.MSO
{
    public delegate void ADXRibbonOnAction_EventHandler(object sender, IRibbonControl control, bool pressed);
    public delegate void ADXRibbonCreateMenu_EventHandler(object sender, ADXRibbonCreateMenuEventArgs e);
    public delegate void ADXRibbonPropertyChanging_EventHandler(object sender, ADXRibbonPropertyChangingEventArgs e);

    [Flags]
    public enum ADXRibbons
    {
        msrOutlookExplorer = 1,
        msrOutlookMailCompose = 2,
        msrOutlookMailRead = 4,
        /// <summary>Every mail inspector ribbon.</summary>
        Inspector = msrOutlookMailCompose | msrOutlookMailRead,
    }

    public enum ADXRibbonXControlSize
    {
        Regular,
        Large,
    }

    public enum ADXRibbonControlPropertyType
    {
        Image,
    }

    /// <summary>The control the ribbon passes to a callback.</summary>
    public interface IRibbonControl
    {
        string Id { get; }

        /// <summary>The window (explorer or inspector) the control was used in.</summary>
        object Context { get; }
    }

    public class ADXRibbonPropertyChangingEventArgs : EventArgs
    {
        public ADXRibbonControlPropertyType PropertyType { get; }

        public object Value { get; set; }
    }

    /// <summary>Fills a dynamic menu while it opens; the controls go into the menu's Controls.</summary>
    public class ADXRibbonCreateMenuEventArgs : EventArgs
    {
        private readonly ADXRibbonMenu menu;

        public ADXRibbonCreateMenuEventArgs(ADXRibbonMenu menu)
        {
            this.menu = menu;
        }

        public void Clear()
        {
            menu.Controls.Clear();
        }

        public ADXRibbonCustomControl AddControl(ADXRibbonCustomControl control)
        {
            menu.Controls.Add(control);
            return control;
        }
    }

    public class ADXRibbonControlCollection : Collection<ADXRibbonCustomControl>
    {
    }

    public abstract class ADXRibbonCustomControl : Component
    {
        protected ADXRibbonCustomControl()
        {
        }

        protected ADXRibbonCustomControl(IContainer container)
        {
            container.Add(this);
        }

        public string Caption { get; set; }
        public string Id { get; set; }
        public ADXRibbons Ribbons { get; set; }
        public bool Enabled { get; set; } = true;
        public bool Visible { get; set; } = true;

        /// <summary>Whether a user could reach the control now: it is enabled and visible.</summary>
        protected bool IsAvailable
        {
            get { return Enabled && Visible; }
        }

        private sealed class RibbonControl : IRibbonControl
        {
            public string Id { get; set; }
            public object Context { get; set; }
        }

        protected IRibbonControl CreateRibbonControl(object context)
        {
            return new RibbonControl { Id = Id, Context = context };
        }
    }

    public abstract class ADXRibbonImageControl : ADXRibbonCustomControl
    {
        protected ADXRibbonImageControl()
        {
        }

        protected ADXRibbonImageControl(IContainer container) : base(container)
        {
        }

        /// <summary>Index into ImageList; -1 for none.</summary>
        public int Image { get; set; } = -1;
        public ImageList ImageList { get; set; }
        public Color ImageTransparentColor { get; set; }

        public event ADXRibbonPropertyChanging_EventHandler PropertyChanging;
    }

    public class ADXRibbonTab : ADXRibbonCustomControl
    {
        public ADXRibbonTab()
        {
        }

        public ADXRibbonTab(IContainer container) : base(container)
        {
        }

        public string IdMso { get; set; }
        public string InsertAfterIdMso { get; set; }
        public string Context { get; set; }
        public ADXRibbonControlCollection Controls { get; } = new ADXRibbonControlCollection();
    }

    public class ADXRibbonGroup : ADXRibbonImageControl
    {
        public ADXRibbonGroup()
        {
        }

        public ADXRibbonGroup(IContainer container) : base(container)
        {
        }

        public string InsertAfterIdMso { get; set; }
        public string InsertBeforeIdMso { get; set; }
        public ADXRibbonControlCollection Controls { get; } = new ADXRibbonControlCollection();
    }

    public class ADXRibbonButton : ADXRibbonImageControl
    {
        public ADXRibbonButton()
        {
        }

        public ADXRibbonButton(IContainer container) : base(container)
        {
        }

        public ADXRibbonXControlSize Size { get; set; }
        public bool ShowCaption { get; set; } = true;

        public event ADXRibbonOnAction_EventHandler OnClick;

        /// <summary>Host side: the user clicks the button. Returns false if it is disabled or hidden.</summary>
        public bool PerformClick(object context = null)
        {
            if (!IsAvailable)
                return false;
            var control = CreateRibbonControl(context);
            ADXAddinModule.Invoke(null, () => OnClick?.Invoke(this, control, false));
            return true;
        }
    }

    public class ADXRibbonMenu : ADXRibbonImageControl
    {
        public ADXRibbonMenu()
        {
        }

        public ADXRibbonMenu(IContainer container) : base(container)
        {
        }

        public bool Dynamic { get; set; }
        public ADXRibbonXControlSize Size { get; set; }
        public bool ShowCaption { get; set; } = true;
        public ADXRibbonControlCollection Controls { get; } = new ADXRibbonControlCollection();

        public event ADXRibbonCreateMenu_EventHandler OnCreate;

        /// <summary>
        /// Host side: the user opens the menu. A dynamic menu raises OnCreate, whose handlers fill
        /// Controls. Returns false if the menu is disabled or hidden.
        /// </summary>
        public bool PerformCreate()
        {
            if (!IsAvailable)
                return false;
            if (Dynamic)
            {
                var e = new ADXRibbonCreateMenuEventArgs(this);
                ADXAddinModule.Invoke(null, () => OnCreate?.Invoke(this, e));
            }
            return true;
        }
    }

    public class ADXRibbonCheckBox : ADXRibbonCustomControl
    {
        public bool Pressed { get; set; }

        public event ADXRibbonOnAction_EventHandler OnClick;

        /// <summary>Host side: the user clicks the check box, which toggles Pressed. Returns false if unavailable.</summary>
        public bool PerformClick(object context = null)
        {
            if (!IsAvailable)
                return false;
            Pressed = !Pressed;
            var control = CreateRibbonControl(context);
            ADXAddinModule.Invoke(null, () => OnClick?.Invoke(this, control, Pressed));
            return true;
        }
    }

    public class ADXRibbonMenuSeparator : ADXRibbonCustomControl
    {
    }
}
