/*
 * Collects a source folder, a target folder and a new folder name, then copies the source tree
 * into the target through FolderCloner when OK is pressed. The new name is rebuilt from the
 * optional project number and the title on every keystroke in either box. The read-only path boxes
 * change only through the folder picker dialogs. Paths, the permission-copy choice and the depth
 * come from the constructor or, when absent, from per-user registry settings, and FormClosing
 * writes them back on every close.
 */
using System;
using System.Drawing;
using System.Text;
using System.Windows.Forms;

using Autodesk.Connectivity.WebServices;
using Autodesk.DataManagement.Client.Framework.Vault.Currency.Connections;
using Ixsato.EVVETIA.Common4VLT.Properties;
using Ixsato.EVVETIA.Common4VLT.Utilities;
using UiResources;
using AC = Ixsato.EVVETIA.Common4VLT.Utilities;

namespace Ixsato.EVVETIA.Common4VLT.Forms
{
    public class FolderCloneForm : Form
    {
        #region Data
        string _DialogCaption;
        Connection _Connection;
        string _SourceFolderPath;
        string _TargetFolderPath;
        string _NewFolderTitle;
        /// <summary>
        /// Copied into the check box in Shown, but ignored for non-administrators, whose box is
        /// forced off.
        /// </summary>
        bool _CloneIncludingACL = true;
        /// <summary>
        /// Used as a combo index in Shown, capped at the last item; 99 with ten depth items selects
        /// index 9.
        /// </summary>
        int _CloneToDepth = 99;

        // if false we don't allow playing with the source path
        bool _AllowToSelectSourceFldr = true;
        // if false we don't allow playing with the selected new folder prefix
        bool _AllowToEnterProjectNumberText = true;
        // if false we don't allow playing with the target path
        bool _AllowToSelectTargetFldr = true;
        // set in Shown; if false the ACL check box stays locked
        bool _UserIsAdministrator;

        // If false, we don't transfer the properties from the source to the target
        private bool includeProperties = true;

        /// <summary>
        /// Chooses resARVltStrings.DashSpaceLinked over DashLinked as the joiner between project
        /// number and title; read on every name recalculation.
        /// </summary>
        private bool useSpacesAroundDash = true;

        // if false the ACL check box is hidden
        private bool showIncludeACLCheckBox = true;

        // if false the depth combo box and its label are hidden
        private bool showCloneToDepthCombo = true;
        #endregion Data

        private System.ComponentModel.IContainer components = null;
        private System.Windows.Forms.Button buttonOK;
        private System.Windows.Forms.Button buttonClose;
        private System.Windows.Forms.Label labelSourcePath;
        private System.Windows.Forms.Label labelTargetPath;
        private System.Windows.Forms.Label labelDepth;
        private System.Windows.Forms.TextBox textBoxProjectNumber;
        private System.Windows.Forms.TextBox textBoxClonedFolderName;
        private System.Windows.Forms.TextBox textBoxSourcePath;
        private System.Windows.Forms.TextBox textBoxTargetPath;
        private System.Windows.Forms.ComboBox comboBoxDepth;
        private System.Windows.Forms.TextBox textBoxClonedFolderTitle;
        private System.Windows.Forms.StatusStrip statusStrip;
        private System.Windows.Forms.ToolStripStatusLabel toolStripStatusLabel;
        private System.Windows.Forms.Label labelClonedFolderName;
        private System.Windows.Forms.CheckBox checkBoxIncludingACL;
        private System.Windows.Forms.Label labelProjectNumber;
        private System.Windows.Forms.Button buttonChooseTarget;
        private System.Windows.Forms.Button buttonChooseSource;

        #region Constructor

        /// <summary>
        /// Empty or null paths fall back to the registry values in Shown; an empty title leaves the
        /// title box as designed. cloneToDepth is an index into the depth list and is capped at its
        /// last entry.
        /// </summary>
        public FolderCloneForm(
            string dialogCaption,
            Connection vltCn,
            string sourceFolderPath,
            string targetFolderPath,
            string newFolderTitle,
            bool cloneIncludingACL,
            int cloneToDepth,
            bool allowToSelectSourceFldr,
            bool allowToSelectTargetFldr,
            bool allowToEnterProjectNumberText
            )
        {
            // Required for Windows Form Designer support
            this.InitializeComponent();

            this._DialogCaption = dialogCaption;
            this._Connection = vltCn;
            this._SourceFolderPath = sourceFolderPath;
            this._TargetFolderPath = targetFolderPath;
            this._NewFolderTitle = newFolderTitle;
            this._AllowToSelectSourceFldr = allowToSelectSourceFldr;
            this._AllowToSelectTargetFldr = allowToSelectTargetFldr;
            this._AllowToEnterProjectNumberText = allowToEnterProjectNumberText;
            this._CloneIncludingACL = cloneIncludingACL;
            this._CloneToDepth = cloneToDepth;
        }

        /// <summary>
        /// Leaves source, target and title unset and the allow flags at true, so Shown loads both
        /// paths from the registry. The ACL and depth choices are read from the settings that
        /// FormClosing saved.
        /// </summary>
        public FolderCloneForm(
            string dialogCaption,
            Connection vltCn)
        {
            // Required for Windows Form Designer support
            this.InitializeComponent();

            this._DialogCaption = dialogCaption;
            this._Connection = vltCn;

            this._CloneIncludingACL = Conversions.ToBool(Registry.GetUserSetting(null, resARVltStrings.CloneOptions.Item2, resARVltStrings.CloneOptions.Item3));
            this._CloneToDepth = 0;
            // A value that does not parse gives 0, which selects the first depth entry; OK_Click
            // turns that entry into depth 99.
            if (!int.TryParse(Registry.GetUserSetting(null, resARVltStrings.CloneDeepOptions.Item2, resARVltStrings.CloneDeepOptions.Item3), out this._CloneToDepth))
                this._CloneToDepth = 0;
        }
        #endregion Constructor

        #region Properties
        /// <summary>
        /// Can be changed at any time; it takes effect at the next edit of the number or title box.
        /// </summary>
        public bool _UseSpacesAroundDash
        {
            get
            {
                return this.useSpacesAroundDash;
            }
            set
            {
                this.useSpacesAroundDash = value;
            }
        }

        /// <summary>
        /// Read only in Shown, so setting it after the form appears has no effect.
        /// </summary>
        public bool _ShowIncludeACLCheckBox
        {
            get
            {
                return this.showIncludeACLCheckBox;
            }
            set
            {
                this.showIncludeACLCheckBox = value;
            }
        }

        public bool _ShowCloneToDepthCombo
        {
            get
            {
                return this.showCloneToDepthCombo;
            }
            set
            {
                this.showCloneToDepthCombo = value;
            }
        }

        /// <summary>
        /// Passed to FolderCloner.CopyFolder when OK is pressed.
        /// </summary>
        public bool _IncludeProperties
        {
            get
            {
                return this.includeProperties;
            }
            set
            {
                this.includeProperties = value;
            }
        }
        #endregion Properties

        /// <summary>
        /// Restores the saved window placement before the first display. The supplied caption
        /// replaces the designer caption only when non-empty.
        /// </summary>
        private void OpenFolderCloneFormFormLoad(object sender, EventArgs e)
        {
            AC.Forms.FormRestore(this, null);

            //set the titlebar icon
            this.Icon = LocalizedResources.GetIcon();

            // Set the caption of the form if supplied
            if (!string.IsNullOrEmpty(this._DialogCaption))
                this.Text = this._DialogCaption;
        }

        /// <summary>
        /// Runs once after the first display, when all constructor values and option properties are
        /// in place. Filling the title box here fires CalculateNewFolderNameChanged, which produces
        /// the initial folder name.
        /// </summary>
        private void FolderCloneFormShown(object sender, EventArgs e)
        {
            this.textBoxTargetPath.Text = string.IsNullOrEmpty(this._TargetFolderPath) ? Registry.GetUserSetting(null, resParameter.NewProjectTargetPath.Item2, resParameter.NewProjectTargetPath.Item3) : this._TargetFolderPath;
            this.textBoxSourcePath.Text = string.IsNullOrEmpty(this._SourceFolderPath) ? Registry.GetUserSetting(null, resParameter.NewProjectSourcePath.Item2, resParameter.NewProjectSourcePath.Item3) : this._SourceFolderPath;
            if (!string.IsNullOrEmpty(this._NewFolderTitle))
                this.textBoxClonedFolderTitle.Text = this._NewFolderTitle;

            this.textBoxProjectNumber.Visible = this._AllowToEnterProjectNumberText;
            this.labelProjectNumber.Visible = this.textBoxProjectNumber.Visible;
            this.buttonChooseSource.Visible = this._AllowToSelectSourceFldr;
            this.buttonChooseTarget.Visible = this._AllowToSelectTargetFldr;

            // Clamps the stored depth to the last item, e.g. depth 99 with ten items gives index
            // 9; depth 0 selects the first item.
            this.comboBoxDepth.SelectedIndex = Math.Min(this.comboBoxDepth.Items.Count - 1, this._CloneToDepth);
            this.comboBoxDepth.Visible = this._ShowCloneToDepthCombo;
            this.labelDepth.Visible = this.comboBoxDepth.Visible;

            this.checkBoxIncludingACL.Checked = this._CloneIncludingACL;
            this.checkBoxIncludingACL.Visible = this._ShowIncludeACLCheckBox;
            // Non-administrators can never copy permissions: the box is cleared and locked even
            // when saved settings said otherwise, so FormClosing then saves false.
            this._UserIsAdministrator = PermissionMaster.UserIsAdministrator(this._Connection, -1L);
            if (!this._UserIsAdministrator)
            {
                this.checkBoxIncludingACL.Checked = false;
                this.checkBoxIncludingACL.Enabled = false;
            }
        }

        /// <summary>
        /// Refuses to start while the computed name is blank and puts focus on the title box
        /// instead, since the name box is read-only. Otherwise it disables the controls, resolves
        /// both paths and runs the copy; doing records the running stage so the error box can name
        /// it.
        /// </summary>
        private void OK_Click(object sender, EventArgs e)
        {
            if (this.textBoxClonedFolderName.Text.Trim().Length == 0)
            {
                this.textBoxClonedFolderTitle.Focus();
                return;
            }
            this.EnableComponents(false);

            string doing = null;
            bool returnOk = false;
            try
            {
                //load and create the target folders

                //read data
                doing = Resources.FolderClone_Stage_ReadingSourceOrTargetFolder;
                Folder sourceFolder = this._Connection.WebServiceManager.DocumentService.GetFolderByPath(this.textBoxSourcePath.Text);
                Folder targetFolder = this._Connection.WebServiceManager.DocumentService.GetFolderByPath(this.textBoxTargetPath.Text);

                // clone
                doing = Resources.FolderClone_Stage_CloningFolders;
                // Index 0 means depth 99, and any other index is used as the depth itself: index 3
                // gives 3, index 0 gives 99.
                FolderCloner fc = new FolderCloner(this._Connection, this.checkBoxIncludingACL.Checked, this.comboBoxDepth.SelectedIndex > 0 ? this.comboBoxDepth.SelectedIndex : 99);
                string msg = null;

                // A false result becomes an exception carrying FolderCloner's message. Lookup
                // errors and copy failures thus end in the same error box, and the dialog stays
                // open.
                if (!(returnOk = fc.CopyFolder(sourceFolder, targetFolder, this.textBoxClonedFolderName.Text.Trim(), this._IncludeProperties, out msg)))
                    throw new Exception(msg);

                this.DialogResult = DialogResult.OK;
            }
            catch (Exception x)
            {
                System.Windows.Forms.MessageBox.Show(doing + ":" + Environment.NewLine + x.Message, resParameter.MessageBoxTitle);
            }

            // Runs after success and failure alike, so the user can correct the input and retry;
            // the form closes only when the copy succeeded.
            this.EnableComponents(true);

            if (returnOk)
                this.Close();
        }

        /// <summary>
        /// Walks only the form's direct children, which here are all its controls, since the
        /// designer adds every control to the form itself. The permission box stays locked for a
        /// non-administrator.
        /// </summary>
        private void EnableComponents(bool enable)
        {
            this.Cursor = Cursors.WaitCursor;
            foreach (Control c in this.Controls)
                c.Enabled = enable && (c != this.checkBoxIncludingACL || this._UserIsAdministrator);
            this.Cursor = Cursors.Default;
        }

        private void CloseButtonClick(object sender, EventArgs e)
        {
            this.Close();
        }

        private void ChooseSourceClick(object sender, EventArgs e)
        {
            // Starts the picker at the current path; the text box changes only on OK, so a
            // cancelled pick keeps the old path.
            using (VaultFolderSelectDialog dlg = new VaultFolderSelectDialog(this._Connection, this.textBoxSourcePath.Text))
            {
                if (dlg.ShowDialog(this) == DialogResult.OK)
                    this.textBoxSourcePath.Text = dlg.SelectedFolder.FullName;
            }
        }

        private void ChooseTargetClick(object sender, EventArgs e)
        {
            using (VaultFolderSelectDialog dlg = new VaultFolderSelectDialog(this._Connection, this.textBoxTargetPath.Text))
            {
                if (dlg.ShowDialog(this) == DialogResult.OK)
                    this.textBoxTargetPath.Text = dlg.SelectedFolder.FullName;
            }
        }

        /// <summary>
        /// Runs on every close, including Close, Escape and after a successful copy, so the last
        /// shown paths and options become the next defaults. The depth is stored as the combo's
        /// displayed text and read back with int.TryParse in the two-argument constructor.
        /// </summary>
        private void FolderCloneFormFormClosing(object sender, FormClosingEventArgs e)
        {
            AC.Forms.FormSave(this, null);

            // remember the settings
            Registry.SetUserSetting(null, resParameter.NewProjectTargetPath.Item2, this.textBoxTargetPath.Text);
            Registry.SetUserSetting(null, resParameter.NewProjectSourcePath.Item2, this.textBoxSourcePath.Text);
            Registry.SetUserSetting(null, resARVltStrings.CloneOptions.Item2, this.checkBoxIncludingACL.Checked.ToString());
            Registry.SetUserSetting(null, resARVltStrings.CloneDeepOptions.Item2, this.comboBoxDepth.Text);
        }

        /// <summary>
        /// Handles TextChanged of both the project number box and the title box. With number "P1"
        /// and title "Hall", the name is "P1", then the chosen joiner, then "Hall". With no number,
        /// the prefix is resARVltStrings.EmptyString, followed by the title.
        /// </summary>
        private void CalculateNewFolderNameChanged(object sender, EventArgs e)
        {
            string LinkDash = this._UseSpacesAroundDash ? resARVltStrings.DashSpaceLinked : resARVltStrings.DashLinked;

            string prefix = this.textBoxProjectNumber.Text.Length > 0 ? this.textBoxProjectNumber.Text + LinkDash : resARVltStrings.EmptyString;
            this.textBoxClonedFolderName.Text = prefix + this.textBoxClonedFolderTitle.Text;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (this.components != null))
            {
                this.components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// The path and name boxes are read-only and skipped by Tab. OK is the AcceptButton, and
        /// Close is the CancelButton with DialogResult.Cancel. Events run in the order Load, Shown,
        /// FormClosing.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FolderCloneForm));
            this.buttonOK = new System.Windows.Forms.Button();
            this.buttonClose = new System.Windows.Forms.Button();
            this.labelSourcePath = new System.Windows.Forms.Label();
            this.labelTargetPath = new System.Windows.Forms.Label();
            this.labelDepth = new System.Windows.Forms.Label();
            this.textBoxProjectNumber = new System.Windows.Forms.TextBox();
            this.textBoxClonedFolderName = new System.Windows.Forms.TextBox();
            this.textBoxSourcePath = new System.Windows.Forms.TextBox();
            this.textBoxTargetPath = new System.Windows.Forms.TextBox();
            this.comboBoxDepth = new System.Windows.Forms.ComboBox();
            this.textBoxClonedFolderTitle = new System.Windows.Forms.TextBox();
            this.statusStrip = new System.Windows.Forms.StatusStrip();
            this.toolStripStatusLabel = new System.Windows.Forms.ToolStripStatusLabel();
            this.labelClonedFolderName = new System.Windows.Forms.Label();
            this.checkBoxIncludingACL = new System.Windows.Forms.CheckBox();
            this.labelProjectNumber = new System.Windows.Forms.Label();
            this.buttonChooseTarget = new System.Windows.Forms.Button();
            this.buttonChooseSource = new System.Windows.Forms.Button();
            this.statusStrip.SuspendLayout();
            this.SuspendLayout();
            // 
            // buttonOK
            // 
            resources.ApplyResources(this.buttonOK, "buttonOK");
            this.buttonOK.Name = "buttonOK";
            this.buttonOK.UseVisualStyleBackColor = true;
            this.buttonOK.Click += new System.EventHandler(this.OK_Click);
            // 
            // buttonClose
            // 
            resources.ApplyResources(this.buttonClose, "buttonClose");
            this.buttonClose.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.buttonClose.Name = "buttonClose";
            this.buttonClose.UseVisualStyleBackColor = true;
            this.buttonClose.Click += new System.EventHandler(this.CloseButtonClick);
            // 
            // labelSourcePath
            // 
            resources.ApplyResources(this.labelSourcePath, "labelSourcePath");
            this.labelSourcePath.Name = "labelSourcePath";
            // 
            // labelTargetPath
            // 
            resources.ApplyResources(this.labelTargetPath, "labelTargetPath");
            this.labelTargetPath.Name = "labelTargetPath";
            // 
            // labelDepth
            // 
            resources.ApplyResources(this.labelDepth, "labelDepth");
            this.labelDepth.Name = "labelDepth";
            // 
            // textBoxProjectNumber
            // 
            resources.ApplyResources(this.textBoxProjectNumber, "textBoxProjectNumber");
            this.textBoxProjectNumber.Name = "textBoxProjectNumber";
            this.textBoxProjectNumber.TextChanged += new System.EventHandler(this.CalculateNewFolderNameChanged);
            // 
            // textBoxClonedFolderName
            // 
            resources.ApplyResources(this.textBoxClonedFolderName, "textBoxClonedFolderName");
            this.textBoxClonedFolderName.Name = "textBoxClonedFolderName";
            this.textBoxClonedFolderName.ReadOnly = true;
            this.textBoxClonedFolderName.TabStop = false;
            // 
            // textBoxSourcePath
            // 
            resources.ApplyResources(this.textBoxSourcePath, "textBoxSourcePath");
            this.textBoxSourcePath.Name = "textBoxSourcePath";
            this.textBoxSourcePath.ReadOnly = true;
            this.textBoxSourcePath.TabStop = false;
            // 
            // textBoxTargetPath
            // 
            resources.ApplyResources(this.textBoxTargetPath, "textBoxTargetPath");
            this.textBoxTargetPath.Name = "textBoxTargetPath";
            this.textBoxTargetPath.ReadOnly = true;
            this.textBoxTargetPath.TabStop = false;
            // 
            // comboBoxDepth
            // 
            resources.ApplyResources(this.comboBoxDepth, "comboBoxDepth");
            this.comboBoxDepth.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboBoxDepth.FormattingEnabled = true;
            this.comboBoxDepth.Items.AddRange(new object[] {
                resources.GetString("comboBoxDepth.Items"),
                resources.GetString("comboBoxDepth.Items1"),
                resources.GetString("comboBoxDepth.Items2"),
                resources.GetString("comboBoxDepth.Items3"),
                resources.GetString("comboBoxDepth.Items4"),
                resources.GetString("comboBoxDepth.Items5"),
                resources.GetString("comboBoxDepth.Items6"),
                resources.GetString("comboBoxDepth.Items7"),
                resources.GetString("comboBoxDepth.Items8"),
                resources.GetString("comboBoxDepth.Items9")});
            this.comboBoxDepth.Name = "comboBoxDepth";
            // 
            // textBoxClonedFolderTitle
            // 
            resources.ApplyResources(this.textBoxClonedFolderTitle, "textBoxClonedFolderTitle");
            this.textBoxClonedFolderTitle.Name = "textBoxClonedFolderTitle";
            this.textBoxClonedFolderTitle.TextChanged += new System.EventHandler(this.CalculateNewFolderNameChanged);
            // 
            // statusStrip
            // 
            resources.ApplyResources(this.statusStrip, "statusStrip");
            this.statusStrip.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
                this.toolStripStatusLabel});
            this.statusStrip.Name = "statusStrip";
            // 
            // toolStripStatusLabel
            // 
            resources.ApplyResources(this.toolStripStatusLabel, "toolStripStatusLabel");
            this.toolStripStatusLabel.Name = "toolStripStatusLabel";
            // 
            // labelClonedFolderName
            // 
            resources.ApplyResources(this.labelClonedFolderName, "labelClonedFolderName");
            this.labelClonedFolderName.Name = "labelClonedFolderName";
            // 
            // checkBoxIncludingACL
            // 
            resources.ApplyResources(this.checkBoxIncludingACL, "checkBoxIncludingACL");
            this.checkBoxIncludingACL.Name = "checkBoxIncludingACL";
            this.checkBoxIncludingACL.UseVisualStyleBackColor = true;
            // 
            // labelProjectNumber
            // 
            resources.ApplyResources(this.labelProjectNumber, "labelProjectNumber");
            this.labelProjectNumber.Name = "labelProjectNumber";
            // 
            // buttonChooseTarget
            // 
            resources.ApplyResources(this.buttonChooseTarget, "buttonChooseTarget");
            this.buttonChooseTarget.Name = "buttonChooseTarget";
            this.buttonChooseTarget.UseVisualStyleBackColor = true;
            this.buttonChooseTarget.Click += new System.EventHandler(this.ChooseTargetClick);
            // 
            // buttonChooseSource
            // 
            resources.ApplyResources(this.buttonChooseSource, "buttonChooseSource");
            this.buttonChooseSource.Name = "buttonChooseSource";
            this.buttonChooseSource.UseVisualStyleBackColor = true;
            this.buttonChooseSource.Click += new System.EventHandler(this.ChooseSourceClick);
            // 
            // FolderCloneForm
            // 
            this.AcceptButton = this.buttonOK;
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.buttonClose;
            this.Controls.Add(this.buttonChooseSource);
            this.Controls.Add(this.buttonChooseTarget);
            this.Controls.Add(this.checkBoxIncludingACL);
            this.Controls.Add(this.statusStrip);
            this.Controls.Add(this.textBoxClonedFolderTitle);
            this.Controls.Add(this.comboBoxDepth);
            this.Controls.Add(this.textBoxTargetPath);
            this.Controls.Add(this.textBoxSourcePath);
            this.Controls.Add(this.textBoxClonedFolderName);
            this.Controls.Add(this.textBoxProjectNumber);
            this.Controls.Add(this.buttonClose);
            this.Controls.Add(this.buttonOK);
            this.Controls.Add(this.labelProjectNumber);
            this.Controls.Add(this.labelClonedFolderName);
            this.Controls.Add(this.labelDepth);
            this.Controls.Add(this.labelTargetPath);
            this.Controls.Add(this.labelSourcePath);
            this.Name = "FolderCloneForm";
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.FolderCloneFormFormClosing);
            this.Load += new System.EventHandler(this.OpenFolderCloneFormFormLoad);
            this.Shown += new System.EventHandler(this.FolderCloneFormShown);
            this.statusStrip.ResumeLayout(false);
            this.statusStrip.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
