/*
 * Lets the user pick a folder from a Vault server's folder tree, read through the connection's
 * DocumentService. On load, only the branch leading to the preferred path is fetched, through the
 * mutual recursion of addVaultFolder and addSubFolders; other folders fetch their children
 * when double-clicked. After the dialog closes, SelectedFolder returns the Folder stored in the
 * chosen node's Tag. The public fields _allowAddFolder and _showIncludeSubfoldersCheckbox must be
 * set before the form loads, because Load reads them.
 */
using System;
using System.Linq;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Text;
using System.Windows.Forms;
using Autodesk.Connectivity.WebServices;
using Autodesk.DataManagement.Client.Framework.Vault.Currency.Connections;
using Autodesk.DataManagement.Client.Framework.Vault.Settings;
using Ixsato.EVVETIA.Common4VLT.Utilities;

namespace Ixsato.EVVETIA.Common4VLT.Forms
{
	public class VaultFolderSelectDialog : Form
	{
		private Connection _VaultConnection;
		public bool _allowAddFolder;
		public bool _showIncludeSubfoldersCheckbox;
		private string m_prefferedFolder = string.Empty;
		private TreeNode m_closedNode;
		private IContainer components;
		private Button btnAdd;
		private Button btnOk;
		private Button btnCancel;
		private TreeView treeVault;
		private StatusStrip statusStrip1;
		private ToolStripStatusLabel tsslStatus;
		public CheckBox chkInclSubfolders;
		private ImageList icoLst;

		public VaultFolderSelectDialog(
			Connection vltCn,
			string preselectedFolderPath = "")
		{
			this.InitializeComponent();
			this.VaultConnection = vltCn;
			if (string.IsNullOrWhiteSpace(preselectedFolderPath))
				return;
			// Stored with backslashes so it can be compared with TreeNode.FullPath, whose default
			// separator is a backslash.
			this.m_prefferedFolder = preselectedFolderPath.Replace('/', '\\');
		}

		private Connection VaultConnection
		{
			get => this._VaultConnection;
			set => this._VaultConnection = value;
		}

		protected TreeNode SelectedNode
		{
			// Mono destroys the tree's handle when the modal dialog closes, which clears its
			// selection; the node selected at closing is kept for that case.
			get => this.treeVault.SelectedNode ?? this.m_closedNode;
		}

		public Folder SelectedFolder
		{
			get
			{
				TreeNode selectedNode = SelectedNode;
				if (SelectedNode == null)
					return null;
				// A node whose Tag is not a Folder yields its parent's Folder instead.
				return selectedNode.Tag is Folder ? (Folder)selectedNode.Tag : (Folder)SelectedNode.Parent.Tag;
			}
		}

		private void formVaultSelect_Load(object sender, EventArgs e)
		{
			Common4VLT.Utilities.Forms.FormRestore(this);
			this.Icon = UiResources.LocalizedResources.GetIcon();
			this.tsslStatus.Text = Common4VLT.Properties.Resources.ReadingVaultFolders;
			// The buttons stay disabled while the tree is read. A server error is only shown in a
			// message box, and the dialog still opens with whatever nodes were added before it.
			this.btnAdd.Enabled = false;
			this.btnCancel.Enabled = false;
			this.btnOk.Enabled = false;
			try
			{
				Folder folderRoot = this.VaultConnection.WebServiceManager.DocumentService.GetFolderRoot();
				this.addVaultFolder(null, folderRoot, this.m_prefferedFolder);
			}
			catch (Exception ex)
			{
				MessageBox.Show(ex.Message, Common4VLT.Properties.Resources.Error);
			}
			this.btnCancel.Enabled = true;
			this.btnOk.Enabled = true;
			this.btnAdd.Enabled = true;
			this.btnAdd.Visible = this._allowAddFolder;
			this.chkInclSubfolders.Visible = this._showIncludeSubfoldersCheckbox;
			this.tsslStatus.Text = string.Empty;
		}

		private void addVaultFolder(
			TreeNode parentNode,
			Folder folder,
			string preferedSelectedPath)
		{
			TreeNode treeNode;
			if (parentNode == null)
				treeNode = this.treeVault.Nodes.Add(folder.Name);
			else
				treeNode = parentNode.Nodes.Add(folder.Name);
			// Image 1 is the library-folder icon and image 0 the plain folder icon, matching the
			// key order in icoLst.
			treeNode.ImageIndex = folder.IsLib ? 1 : 0;
			treeNode.SelectedImageIndex = treeNode.ImageIndex;
			treeNode.Tag = folder;
			// Children are fetched only for nodes whose full path is the preferred path or one of
			// its parent folders, compared by whole names, so loading follows that one branch; with
			// an empty preferred path only the root node is added. A node is selected when its path
			// equals the preferred path; otherwise it is expanded.
			if (!(preferedSelectedPath + "\\").StartsWith(treeNode.FullPath + "\\", StringComparison.Ordinal))
				return;
			this.addSubFolders(treeNode, folder, preferedSelectedPath);
			if (treeNode.FullPath == preferedSelectedPath)
				this.treeVault.SelectedNode = treeNode;
			else
				treeNode.Expand();
		}

		private void addSubFolders(
			TreeNode parentNode,
			Folder folder,
			string preferedSelectedPath)
		{
			Folder[] foldersByParentId = this.VaultConnection.WebServiceManager.DocumentService.GetFoldersByParentId(folder.Id, false);
			if (foldersByParentId == null)
				return;
			foreach (Folder subFolder in foldersByParentId)
				this.addVaultFolder(parentNode, subFolder, preferedSelectedPath);
		}

		private void btnCancel_Click(object sender, EventArgs e)
		{
			this.Close();
		}

		private void formVaultSelect_FormClosing(
			object sender,
			FormClosingEventArgs e)
		{
			this.m_closedNode = this.treeVault.SelectedNode;
			Common4VLT.Utilities.Forms.FormSave(this);
		}

		private void btnOk_Click(object sender, EventArgs e)
		{
			this.Close();
		}

		private void treeVault_NodeMouseDoubleClick(
			object sender,
			TreeNodeMouseClickEventArgs e)
		{
			// Wired to double clicks. It loads children only for a node that has none yet, so
			// repeated double clicks do not duplicate nodes, and then expands the whole loaded
			// subtree.
			if (e.Node.Nodes.Count != 0)
				return;
			this.addSubFolders(e.Node, (Folder)e.Node.Tag, this.m_prefferedFolder);
			e.Node.ExpandAll();
		}

		private void btnAdd_Click(object sender, EventArgs e)
		{
			// Prompts repeatedly until the user cancels, enters a blank name, or a create attempt
			// succeeds or fails. Only a name containing invalid file-name characters reopens the
			// prompt, pre-filled with the trimmed name.
			string folderName = Common4VLT.Properties.Resources.NewFolder;
			while (Common4VLT.Utilities.Forms.InputBox(this, folderName, string.Format("{0}:", Common4VLT.Properties.Resources.Folder), ref folderName) == DialogResult.OK)
			{
				folderName = folderName.Trim();
				if (folderName.Length == 0)
					break;
				string invalidChars = string.Empty;
				foreach (char invalidFileNameChar in Path.GetInvalidFileNameChars())
				{
					if (folderName.Contains(invalidFileNameChar.ToString()))
						invalidChars += invalidFileNameChar;
				}
				if (invalidChars.Length <= 0)
				{
					try
					{
						// The server path is the tree path with backslashes turned into slashes,
						// so a node path A\B becomes A/B.
						Folder folderByPath = this.VaultConnection.WebServiceManager.DocumentService.GetFolderByPath(this.treeVault.SelectedNode.FullPath.Replace('\\', '/'));
						this.VaultConnection.WebServiceManager.DocumentService.AddFolder(folderName, folderByPath.Id, folderByPath.IsLib);
						// Child nodes are cleared and re-read from the server so that the new
						// folder appears alongside the existing ones.
						this.treeVault.SelectedNode.Nodes.Clear();
						this.addSubFolders(this.treeVault.SelectedNode, folderByPath, this.treeVault.SelectedNode.FullPath + "/" + folderName);
						break;
					}
					catch (Exception ex)
					{
						StringBuilder stringBuilder = new StringBuilder(Common4VLT.Properties.Resources.CannotCreateNewFolder + Environment.NewLine);
						stringBuilder.AppendLine(AdminMaster.GetExceptionMessage(ex));
						MessageBox.Show(stringBuilder.ToString(), Common4VLT.Properties.Resources.NewFolder, MessageBoxButtons.OK, MessageBoxIcon.Hand);
						break;
					}
				}
				else
				{
					MessageBox.Show(string.Format("{0}\"{1}\"{2}{3}{4}{5}",
						Common4VLT.Properties.Resources.TheNameOfNewFolder,
						folderName,
						Environment.NewLine,
						Common4VLT.Properties.Resources.FolderNameContainsInvalidCharacters,
						Environment.NewLine, invalidChars),
						Common4VLT.Properties.Resources.InvalidName, MessageBoxButtons.OK, MessageBoxIcon.Hand);
				}
			}
			this.treeVault.Focus();
		}

		private void treeVault_BeforeExpand(
			object sender,
			TreeViewCancelEventArgs e)
		{
			// Only a node whose single child is tagged with the marker string counts as a
			// placeholder. Its children are then replaced by the real subfolders.
			if (e.Node.Nodes.Count != 1 || e.Node.Nodes[0].Tag.ToString() != "##FAKE##")
				return;
			e.Node.Nodes.Clear();
			this.addSubFolders(e.Node, (Folder)e.Node.Tag, e.Node.FullPath);
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing && this.components != null)
				this.components.Dispose();
			base.Dispose(disposing);
		}

		private void InitializeComponent()
		{
			this.components = new Container();
			ComponentResourceManager resources = new ComponentResourceManager(typeof(VaultFolderSelectDialog));
			this.btnAdd = new Button();
			this.btnOk = new Button();
			this.btnCancel = new Button();
			this.treeVault = new TreeView();
			this.icoLst = new ImageList(this.components);
			this.chkInclSubfolders = new CheckBox();
			this.statusStrip1 = new StatusStrip();
			this.tsslStatus = new ToolStripStatusLabel();
			this.statusStrip1.SuspendLayout();
			this.SuspendLayout();
			resources.ApplyResources(this.btnAdd, "btnAdd");
			this.btnAdd.Name = "btnAdd";
			this.btnAdd.UseVisualStyleBackColor = true;
			this.btnAdd.Click += new EventHandler(this.btnAdd_Click);
			resources.ApplyResources(this.btnOk, "btnOk");
			this.btnOk.DialogResult = DialogResult.OK;
			this.btnOk.Name = "btnOk";
			this.btnOk.UseVisualStyleBackColor = true;
			this.btnOk.Click += new EventHandler(this.btnOk_Click);
			resources.ApplyResources(this.btnCancel, "btnCancel");
			this.btnCancel.DialogResult = DialogResult.Cancel;
			this.btnCancel.Name = "btnCancel";
			this.btnCancel.UseVisualStyleBackColor = true;
			this.btnCancel.Click += new EventHandler(this.btnCancel_Click);
			resources.ApplyResources(this.treeVault, "treeVault");
			this.treeVault.ImageList = this.icoLst;
			this.treeVault.Name = "treeVault";
			this.treeVault.BeforeExpand += new TreeViewCancelEventHandler(this.treeVault_BeforeExpand);
			this.treeVault.NodeMouseDoubleClick += new TreeNodeMouseClickEventHandler(this.treeVault_NodeMouseDoubleClick);
			this.icoLst.ImageStream = (ImageListStreamer)resources.GetObject("icoLst.ImageStream");
			this.icoLst.TransparentColor = Color.Transparent;
			this.icoLst.Images.SetKeyName(0, "Folder.ico");
			this.icoLst.Images.SetKeyName(1, "FolderArea_Colored.ico");
			resources.ApplyResources(this.chkInclSubfolders, "chkInclSubfolders");
			this.chkInclSubfolders.Name = "chkInclSubfolders";
			this.chkInclSubfolders.UseVisualStyleBackColor = true;
			this.statusStrip1.Items.AddRange(new ToolStripItem[1]
			{
		this.tsslStatus
			});
			resources.ApplyResources(this.statusStrip1, "statusStrip1");
			this.statusStrip1.Name = "statusStrip1";
			this.tsslStatus.Name = "tsslStatus";
			resources.ApplyResources(this.tsslStatus, "tsslStatus");
			this.AcceptButton = this.btnOk;
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = AutoScaleMode.Font;
			this.CancelButton = this.btnCancel;
			this.Controls.Add(this.statusStrip1);
			this.Controls.Add(this.chkInclSubfolders);
			this.Controls.Add(this.btnAdd);
			this.Controls.Add(this.btnOk);
			this.Controls.Add(this.btnCancel);
			this.Controls.Add(this.treeVault);
			this.Name = "VaultFolderSelectDialog";
			this.FormClosing += new FormClosingEventHandler(this.formVaultSelect_FormClosing);
			this.Load += new EventHandler(this.formVaultSelect_Load);
			this.statusStrip1.ResumeLayout(false);
			this.statusStrip1.PerformLayout();
			this.ResumeLayout(false);
			this.PerformLayout();
		}
	}
}
