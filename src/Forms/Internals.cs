/*
 * Shows a read-only text window listing vault IDs for the current selection in the Vault client.
 * The constructor reads the selection from the command's event arguments and picks a branch by the
 * type of the first selected entry. It then queries the matching web service with all selected IDs
 * and joins one formatted line per returned object into the text box. Any failure during lookup or
 * formatting is shown in a message box, leaving the text box empty. The OK button only closes the
 * window.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Windows.Forms;

using Autodesk.Connectivity.Explorer.Extensibility;
using Autodesk.Connectivity.WebServices;

namespace Ixsato.EVVETIA.Common4VLT.Forms
{
    public class Internals : Form
    {
        private IContainer _components;
        private SplitContainer _mainSplitContainer;
        private TextBox _mainTextBox;
        private Button _okButton;

        public Internals(CommandItemEventArgs e)
        {
            InitializeComponent();

            try
            {
                IEnumerable<ISelection> currentSelectionSet = e.Context.CurrentSelectionSet;
                // Every selected ID goes into one array, but only the first entry's type picks the
                // branch, so all IDs are sent to that type's service.
                long[] Ids = currentSelectionSet.Select(n => n.Id).ToArray();
                SelectionTypeId thisTypeId = e.Context.CurrentSelectionSet.FirstOrDefault().TypeId;
                string info = string.Empty;

                if (thisTypeId == SelectionTypeId.File)
                {
                    info = Properties.Resources.Internals_SelectionTypeId_File;
                    // The selection IDs are passed as master IDs, so each line describes the
                    // latest version of each selected file: master ID, version ID and name.
                    foreach (File f in e.Context.Application.Connection.WebServiceManager.DocumentService.GetLatestFilesByMasterIds(Ids))
                    {
                        info += string.Format(Properties.Resources.Internals_ItemInfo, f.MasterId, f.Id, f.Name);
                    }
                }
                else if (thisTypeId == SelectionTypeId.FileVersion)
                {
                    // Sorting by descending Id puts the highest version ID first. Its name and
                    // master ID form the header, followed by one line per version with ID, version
                    // number and version name.
                    File[] fis = e.Context.Application.Connection.WebServiceManager.DocumentService.GetFilesByIds(Ids).OrderByDescending(n => n.Id).ToArray();
                    info = string.Format(Properties.Resources.Internals_SelectionTypeId_FileVersion_Format, fis[0].Name, fis[0].MasterId);
                    info += Properties.Resources.Internals_SelectionTypeId_FileVersion_Info;
                    foreach (File f in fis)
                    {
                        info += string.Format(Properties.Resources.Internals_ItemInfo, f.Id, f.VerNum, f.VerName);
                    }
                }
                else if (thisTypeId == SelectionTypeId.Item)
                {
                    info = Properties.Resources.Internals_SelectionTypeId_Item;
                    foreach (Item f in e.Context.Application.Connection.WebServiceManager.ItemService.GetItemsByIds(Ids))
                    {
                        info += string.Format(Properties.Resources.Internals_SelectionTypeId_Item_Info, f.MasterId, f.Id, f.LfCycStateId, f.ItemNum);
                    }
                }
                else if (thisTypeId == SelectionTypeId.ChangeOrder)
                {
                    info = Properties.Resources.Internals_SelectionTypeId_ChangeOrder;
                    foreach (ChangeOrder f in e.Context.Application.Connection.WebServiceManager.ChangeOrderService.GetChangeOrdersByIds(Ids))
                    {
                        info += string.Format(Properties.Resources.Internals_ItemInfo, f.Id, f.Num, f.StateId);
                    }
                }
                else if (thisTypeId == SelectionTypeId.Folder)
                {
                    Folder[] folders = e.Context.Application.Connection.WebServiceManager.DocumentService.GetFoldersByIds(Ids);
                    // The header shows the parent ID of the first folder only, then each folder's
                    // name and ID follow.
                    info = string.Format(Properties.Resources.Internals_SelectionTypeId_Folder_Format, folders.FirstOrDefault().ParId);
                    info += Properties.Resources.Internals_SelectionTypeId_Folder_Info;
                    foreach (Folder f in folders)
                    {
                        info += string.Format(Properties.Resources.Internals_SelectionTypeId_Folder_FolderInfo_Format, f.Name, f.Id);
                    }
                }
                else
                {
                    info = Properties.Resources.Internals_Format;
                    // Any other selection type is listed straight from the selection entries
                    // (label, ID and type), with no service call.
                    foreach (ISelection selSet in currentSelectionSet)
                    {
                        info += string.Format(Properties.Resources.Internals_ItemInfo, selSet.Label, selSet.Id, selSet.TypeId);
                    }
                }

                _mainTextBox.Text = info;
                // Places the caret after the last line of the listing.
                _mainTextBox.SelectionStart = _mainTextBox.Text.Length;
            }
            catch (Exception ex)
            {
                // The full exception text, stack trace included, is shown with the window title as
                // caption, and the form still opens.
                MessageBox.Show(ex.ToString(), Properties.Resources.Internals_Text, MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        private void OnLoad(object sender, System.EventArgs e)
        {
        }

        private void OnOkButtonClick(object sender, System.EventArgs e)
        {
            Close();
        }

        /// <summary>
        /// Lays out a horizontal split. The multiline read-only text box with both scroll bars
        /// fills the upper panel, and the lower panel, at least 35 pixels high, holds the OK
        /// button.
        /// </summary>
        [SuppressMessage("Style", "IDE0076:Nicht zulässiges Unicode bzw. nicht zulässiger Bezeichner innerhalb des Codes vorhanden", Justification = "Auto-generated code")]
        private void InitializeComponent()
        {
            _mainSplitContainer = new SplitContainer();
            _okButton = new Button();
            _mainTextBox = new TextBox();
            ((ISupportInitialize)_mainSplitContainer).BeginInit();
            _mainSplitContainer.Panel1.SuspendLayout();
            _mainSplitContainer.Panel2.SuspendLayout();
            _mainSplitContainer.SuspendLayout();
            SuspendLayout();
            // 
            // _mainSplitContainer
            // 
            _mainSplitContainer.Dock = DockStyle.Fill;
            _mainSplitContainer.Location = new System.Drawing.Point(0, 0);
            _mainSplitContainer.Name = Properties.Resources.Internals_Name_MainSplitContainer;
            _mainSplitContainer.Orientation = Orientation.Horizontal;
            _mainSplitContainer.Panel1.Controls.Add(_mainTextBox);
            _mainSplitContainer.Panel2.Controls.Add(_okButton);
            _mainSplitContainer.Panel2MinSize = 35;
            _mainSplitContainer.Size = new System.Drawing.Size(440, 272);
            _mainSplitContainer.SplitterDistance = 215;
            _mainSplitContainer.TabIndex = 0;
            // 
            // _okButton
            // 
            _okButton.Location = new System.Drawing.Point(338, 11);
            _okButton.Name = Properties.Resources.Internals_Name_OkButton;
            _okButton.Size = new System.Drawing.Size(90, 30);
            _okButton.TabIndex = 0;
            _okButton.Text = Properties.Resources.OK;
            _okButton.UseVisualStyleBackColor = true;
            _okButton.Click += new System.EventHandler(OnOkButtonClick);
            // 
            // _mainTextBox
            // 
            _mainTextBox.Dock = DockStyle.Fill;
            _mainTextBox.Location = new System.Drawing.Point(0, 0);
            _mainTextBox.Multiline = true;
            _mainTextBox.Name = Properties.Resources.Internals_Name_MainTextBox;
            _mainTextBox.ReadOnly = true;
            _mainTextBox.ScrollBars = ScrollBars.Both;
            _mainTextBox.Size = new System.Drawing.Size(440, 215);
            _mainTextBox.TabIndex = 0;
            // 
            // Form
            // 
            AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            AutoScaleMode = AutoScaleMode.Font;
            ClientSize = new System.Drawing.Size(440, 272);
            Controls.Add(_mainSplitContainer);
            Name = Properties.Resources.Internals_Text;
            Text = Properties.Resources.Internals_Text;
            Load += new System.EventHandler(OnLoad);
            _mainSplitContainer.Panel1.ResumeLayout(false);
            _mainSplitContainer.Panel1.PerformLayout();
            _mainSplitContainer.Panel2.ResumeLayout(false);
            ((ISupportInitialize)_mainSplitContainer).EndInit();
            _mainSplitContainer.ResumeLayout(false);
            ResumeLayout(false);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && _components != null)
            {
                _components.Dispose();
            }
            base.Dispose(disposing);
        }
    }
}
