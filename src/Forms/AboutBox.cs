/*
 * Shows a modal information box about a given assembly. The constructor stores the assembly and an
 * optional help link, then builds a two-column table: bold captions on the left, values read from
 * the assembly's attributes and file on the right. The Load handler fills in a default title and
 * logo only when the caller left them unset, so Logo and TitleText must be assigned after
 * construction but before the box is shown. A contact link, and a help button when a help link was
 * given, start their target through the shell, and any failure is shown in a message box instead
 * of being thrown.
 */
using System;
using System.Drawing;
using System.Reflection;
using System.Windows.Forms;
using System.Diagnostics;
using System.IO;
using Ixsato.EVVETIA.Common4VLT.Properties;
using Ixsato.EVVETIA.Common4VLT.Utilities;
using Autodesk.DataManagement.Client.Framework.Vault.Currency.Connections;
using UiResources;

namespace Ixsato.EVVETIA.Common4VLT.Forms
{
    /// <summary>
    /// Form that shows your application's version and copyright information.
    /// </summary>
    public class AboutBox : Form
    {
        /// <summary>
        /// Null until a caller assigns Logo; FormLoad then substitutes the default bitmap.
        /// </summary>
        private Image _Logo = null;
        private string _HelpLink;
        /// <summary>
        /// Null or blank means FormLoad uses the default title resource.
        /// </summary>
        private string _TitleText = null;
        private Assembly _ProductAssembly = null;
        private Connection _Connection = null;

        private System.ComponentModel.IContainer components = null;
        private System.Windows.Forms.TableLayoutPanel mainLayoutPanel;
        private System.Windows.Forms.TableLayoutPanel m_TableLayoutPanelText;
        private System.Windows.Forms.PictureBox m_PictureBoxLogo;
        private System.Windows.Forms.Panel componentLayoutPanel;
        private System.Windows.Forms.Button m_btnOK;
        private System.Windows.Forms.Button m_btnHelp;

        /// <summary>
        /// helplink may be empty or whitespace, and then the help button is never made visible
        /// here. productAssembly may be null, and every value row then shows an empty string.
        /// </summary>
        public AboutBox(Assembly productAssembly, string helplink = "")
        {
            this.ProductAssembly = productAssembly;
            this.HelpLink = helplink;
            this.initializeContent();
        }

        /// <summary>
        /// Creates the designer controls first, because the rows below go into
        /// m_TableLayoutPanelText, which exists only afterwards. A new row must use the next free
        /// row index in both columns.
        /// </summary>
        private void initializeContent()
        {
            this.InitializeComponent();
            // Column 0 gets bold captions for rows 0 to 4; the matching values are added to column
            // 1 below in the same row order.
            this.m_TableLayoutPanelText.Controls.Add(this.getLabel(Resources.About_Product, FontStyle.Bold), 0, 0);
            this.m_TableLayoutPanelText.Controls.Add(this.getLabel(Resources.About_Description, FontStyle.Bold), 0, 1);
            this.m_TableLayoutPanelText.Controls.Add(this.getLabel(Resources.About_Version, FontStyle.Bold), 0, 2);
            this.m_TableLayoutPanelText.Controls.Add(this.getLabel(Resources.About_Library, FontStyle.Bold), 0, 3);
            this.m_TableLayoutPanelText.Controls.Add(this.getLabel(Resources.About_Copyright, FontStyle.Bold), 0, 4);
            this.m_btnHelp.Text = Resources.About_Help;

            this.m_TableLayoutPanelText.Controls.Add(this.getLabel(this.getProduct()), 1, 0);
            this.m_TableLayoutPanelText.Controls.Add(this.getLabel(this.getDescription()), 1, 1);
            this.m_TableLayoutPanelText.Controls.Add(this.getLabel(this.getVersion()), 1, 2);
            // Only the file name of the assembly's location is shown; a null assembly gives an
            // empty location and so an empty name.
            this.m_TableLayoutPanelText.Controls.Add(this.getLabel(Path.GetFileName(this.getAssemblyLocation())), 1, 3);
            this.m_TableLayoutPanelText.Controls.Add(this.getLabel(this.getCopyright()), 1, 4);

            this.m_TableLayoutPanelText.Controls.Add(this.getLabel(GeneralResources.TextBox_FolderText, FontStyle.Bold), 0, 5);
            // The link's own text is the target that ContactLinkLabelClick starts, so the label must
            // show a usable address.
            Control contactLink = this.getLinkLabel(GeneralStrings.Link_MailTo);
            contactLink.Click += new EventHandler(ContactLinkLabelClick);
            this.m_TableLayoutPanelText.Controls.Add(contactLink, 1, 5);

            // The help button is made visible only here, when a non-blank help link was passed to
            // the constructor.
            if (!string.IsNullOrWhiteSpace(HelpLink))
                this.m_btnHelp.Visible = true;
        }

        /// <summary>
        /// Runs when the form first loads, so values set on Logo or TitleText after construction
        /// still win over the defaults. It also replaces the logo image that InitializeComponent
        /// put in the picture box.
        /// </summary>
        private void FormLoad(object sender, EventArgs e)
        {
            if (string.IsNullOrWhiteSpace(this.TitleText))
                this.TitleText = Resources.About_TitleTextDefault;
            if (this.Logo == null)
                this.Logo = LocalizedResources.GetNewEmailIcon();
            this.Text = this.TitleText;
            this.m_PictureBoxLogo.Image = this.Logo;
        }

        /// <summary>
        /// Reads the clicked control's text; a LinkLabel is a Label, so the cast holds. A text with
        /// an @ is a mail address and is prefixed with GeneralStrings.Link_Mail, any other text
        /// with GeneralStrings.Link_Http, unless it already starts with that prefix; the shell
        /// then opens the result. Any exception from building or starting the process is shown as
        /// an error box instead of propagating.
        /// </summary>
        private void ContactLinkLabelClick(object sender, EventArgs e)
        {
            try
            {
                string strText = ((Label)sender).Text;
                string prefix = strText.Contains("@") ? GeneralStrings.Link_Mail : GeneralStrings.Link_Http;
                if (!strText.StartsWith(prefix))
                    strText = prefix + strText;
                // UseShellExecute lets the shell pick the handler for the address; the temp folder
                // becomes the started process's working directory.
                ProcessStartInfo start = new ProcessStartInfo
                {
                    FileName = strText,
                    UseShellExecute = true,
                    WorkingDirectory = Path.GetTempPath()
                };
                Process.Start(start);
            }
            catch (Exception exc)
            {
                MessageBox.Show(exc.Message, GeneralStrings.MsgBox_Title, MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        /// <summary>
        /// Reachable only when HelpLink was non-blank, because the button is shown only then. The
        /// link is handed to the shell as is, with no prefix, and start failures are shown as an
        /// error box.
        /// </summary>
        private void HelpbtnClick(object sender, EventArgs e)
        {
            ProcessStartInfo start = new ProcessStartInfo
            {
                FileName = HelpLink,
                UseShellExecute = true,
                WorkingDirectory = Path.GetTempPath()
            };

            try
            {
                Process.Start(start);
            }
            catch (Exception exc)
            {
                MessageBox.Show(exc.Message, GeneralStrings.MsgBox_Title, MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        /// <summary>
        /// Each call makes a new auto-sized label in the form's font family at a fixed 8 points.
        /// The table it is added to holds it as a child, so it is disposed with the form.
        /// </summary>
        private Control getLabel(string content, FontStyle style = FontStyle.Regular)
        {
            return new Label()
            {
                Text = content,
                AutoSize = true,
                Font = new Font(this.Font.Name, 8.0f, style)
            };
        }

        private Control getLinkLabel(string content)
        {
            return new LinkLabel()
            {
                Text = content,
                AutoSize = true
            };
        }

        #region Properties
        /// <summary>
        /// Read once in FormLoad; set it before the box is shown, as later changes are not applied
        /// to the picture box.
        /// </summary>
        public Image Logo
        {
            get
            {
                return this._Logo;
            }
            set
            {
                this._Logo = value;
            }
        }

        public string HelpLink
        {
            get
            {
                return this._HelpLink;
            }
            set
            {
                this._HelpLink = value;
            }
        }

        /// <summary>
        /// Read once in FormLoad and copied into the window caption; later changes do not update
        /// the caption.
        /// </summary>
        public string TitleText
        {
            get
            {
                return this._TitleText;
            }
            set
            {
                this._TitleText = value;
            }
        }

        #endregion Properties

        #region Assembly Attribute Accessors
        private Assembly ProductAssembly
        {
            get
            {
                return this._ProductAssembly;
            }
            set
            {
                this._ProductAssembly = value;
            }
        }

        private Connection Connection
        {
            get
            {
                return this._Connection;
            }
            set
            {
                this._Connection = value;
            }
        }

        private string getTitle()
        {
            if (this.ProductAssembly == null)
                return string.Empty;

            object[] attributes = this.ProductAssembly.GetCustomAttributes(typeof(AssemblyTitleAttribute), false);
            if (attributes.Length > 0)
            {
                AssemblyTitleAttribute titleAttribute = (AssemblyTitleAttribute)attributes[0];
                if (!string.IsNullOrWhiteSpace(titleAttribute.Title))
                    return titleAttribute.Title;
            }
            return Path.GetFileNameWithoutExtension(this.ProductAssembly.CodeBase);
        }

        /// <summary>
        /// Takes the product version string from the file's version resource on disk, not the
        /// assembly's version number; a null assembly gives an empty string.
        /// </summary>
        private string getVersion()
        {
            if (this.ProductAssembly == null)
                return string.Empty;
            return FileVersionInfo.GetVersionInfo(this.ProductAssembly.Location).ProductVersion;
        }

        private string getAssemblyLocation()
        {
            if (this.ProductAssembly == null)
                return string.Empty;
            return this.ProductAssembly.Location;
        }

        private string getDescription()
        {
            if (this.ProductAssembly == null)
                return string.Empty;
            // Only the first attribute is used and inherited attributes are ignored; a missing
            // attribute gives an empty string rather than null.
            object[] attributes = this.ProductAssembly.GetCustomAttributes(typeof(AssemblyDescriptionAttribute), false);
            if (attributes.Length == 0)
                return string.Empty;
            return ((AssemblyDescriptionAttribute)attributes[0]).Description;
        }

        private string getProduct()
        {
            if (this.ProductAssembly == null)
                return string.Empty;
            object[] attributes = this.ProductAssembly.GetCustomAttributes(typeof(AssemblyProductAttribute), false);
            if (attributes.Length == 0)
                return string.Empty;
            return ((AssemblyProductAttribute)attributes[0]).Product;
        }

        private string getCopyright()
        {
            if (this.ProductAssembly == null)
                return string.Empty;
            object[] attributes = this.ProductAssembly.GetCustomAttributes(typeof(AssemblyCopyrightAttribute), false);
            if (attributes.Length == 0)
                return string.Empty;
            return ((AssemblyCopyrightAttribute)attributes[0]).Copyright;
        }

        private string getCompany()
        {
            if (this.ProductAssembly == null)
                return string.Empty;
            object[] attributes = this.ProductAssembly.GetCustomAttributes(typeof(AssemblyCompanyAttribute), false);
            if (attributes.Length == 0)
                return string.Empty;
            return ((AssemblyCompanyAttribute)attributes[0]).Company;
        }
        #endregion Accessors

        /// <summary>
        /// Releases designer components; the labels added at run time are disposed by base.Dispose
        /// as children of the form.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (this.components != null))
            {
                this.components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Stacks logo, text table and button panel in three rows of mainLayoutPanel, with sizes
        /// and positions taken from the form's resources. The OK button is also the CancelButton,
        /// so Escape closes the box with DialogResult.OK.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(AboutBox));
            this.mainLayoutPanel = new System.Windows.Forms.TableLayoutPanel();
            this.m_PictureBoxLogo = new System.Windows.Forms.PictureBox();
            this.m_TableLayoutPanelText = new System.Windows.Forms.TableLayoutPanel();
            this.componentLayoutPanel = new System.Windows.Forms.Panel();
            this.m_btnHelp = new System.Windows.Forms.Button();
            this.m_btnOK = new System.Windows.Forms.Button();
            this.mainLayoutPanel.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.m_PictureBoxLogo)).BeginInit();
            this.componentLayoutPanel.SuspendLayout();
            this.SuspendLayout();
            // 
            // mainLayoutPanel
            // 
            resources.ApplyResources(this.mainLayoutPanel, "mainLayoutPanel");
            this.mainLayoutPanel.Controls.Add(this.m_PictureBoxLogo, 0, 0);
            this.mainLayoutPanel.Controls.Add(this.m_TableLayoutPanelText, 0, 1);
            this.mainLayoutPanel.Controls.Add(this.componentLayoutPanel, 0, 2);
            this.mainLayoutPanel.Name = "mainLayoutPanel";
            // 
            // logoPictureBox
            // 
            resources.ApplyResources(this.m_PictureBoxLogo, "logoPictureBox");
            this.m_PictureBoxLogo.Image = LocalizedResources.GetNewEmailIcon();
            this.m_PictureBoxLogo.Name = "logoPictureBox";
            this.m_PictureBoxLogo.TabStop = false;
            // 
            // labelTableLayoutPanel
            // 
            resources.ApplyResources(this.m_TableLayoutPanelText, "labelTableLayoutPanel");
            this.m_TableLayoutPanelText.Name = "labelTableLayoutPanel";
            // 
            // componentLayoutPanel
            // 
            this.componentLayoutPanel.Controls.Add(this.m_btnHelp);
            this.componentLayoutPanel.Controls.Add(this.m_btnOK);
            resources.ApplyResources(this.componentLayoutPanel, "componentLayoutPanel");
            this.componentLayoutPanel.Name = "componentLayoutPanel";
            // 
            // btnHelp
            // 
            resources.ApplyResources(this.m_btnHelp, "btnHelp");
            this.m_btnHelp.Name = "btnHelp";
            this.m_btnHelp.UseVisualStyleBackColor = true;
            this.m_btnHelp.Click += new System.EventHandler(this.HelpbtnClick);
            // 
            // okButton
            //.
            resources.ApplyResources(this.m_btnOK, "okButton");
            this.m_btnOK.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.m_btnOK.Name = "okButton";
            // 
            // AboutBox
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.CancelButton = this.m_btnOK;
            this.Controls.Add(this.mainLayoutPanel);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "AboutBox";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.Load += new System.EventHandler(this.FormLoad);
            this.mainLayoutPanel.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.m_PictureBoxLogo)).EndInit();
            this.componentLayoutPanel.ResumeLayout(false);
            this.ResumeLayout(false);
        }
    }
}
