/*
 * A templated content control that shows its FileName in the template's file path text box and
 * handles clicks on the choose-file button through ChooseFileButtonOnClick. OnApplyTemplate looks
 * up both parts, and only when both exist does it wire the click and bind the text box's Text to
 * FileName.
 */
namespace rad.ReplyAssistant.Core.UI.Components
{
    using System;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Data;

    using TextBox = System.Windows.Controls.TextBox;

    [TemplatePart(Name = "PART_FilePathTextBox", Type = typeof(TextBox))]
    [TemplatePart(Name = "PART_ChooseFileButton", Type = typeof(Button))]
    public partial class FileEditor : ContentControl
    {
        public FileEditor()
        {
            // Points the control at the style keyed by its own type, and that style supplies the
            // template holding the two parts.
            this.DefaultStyleKey = typeof(FileEditor);
        }

        #region File Name

        public static DependencyProperty FileNameProperty = DependencyProperty.Register("FileName", typeof(string), typeof(FileEditor), new PropertyMetadata(null));
        public string FileName
        {
            get
            {
                return (string)this.GetValue(FileNameProperty);
            }
            set
            {
                this.SetValue(FileNameProperty, value);
            }
        }
        #endregion
        private TextBox m_filePathTextBox;

        private Button m_chooseFileButton;

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            m_chooseFileButton = this.GetTemplateChild("PART_ChooseFileButton") as Button;
            m_filePathTextBox = this.GetTemplateChild("PART_FilePathTextBox") as TextBox;
            // If either part is missing, neither the click handler nor the binding is set up, so
            // the text box stays unbound.
            if (m_chooseFileButton == null || m_filePathTextBox == null)
            {
                return;
            }

            m_chooseFileButton.Click += ChooseFileButtonOnClick;
            // The binding is OneWay with this control as Source: the box follows FileName, but
            // text typed into it never writes back to FileName.
            var bingding = new Binding("FileName");
            bingding.Source = this;
            bingding.Mode = BindingMode.OneWay;
            m_filePathTextBox.SetBinding(TextBox.TextProperty, bingding);
        }
    }
}
