/*
 * Lists restriction results as a two-column, read-only grid of key and description taken from a
 * dictionary, under a caption and a description label. Columns are made in the constructor and
 * rows are filled when the form is first shown. Window and grid layout are restored through
 * Common4VLT.Utilities.Forms on load and shown, and saved again on closing. A right click on the
 * grid opens a menu that turns all rows into tab-separated text for the clipboard or a UTF-8 text
 * file.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Text;
using System.Windows.Forms;

using Ixsato.EVVETIA.Common4VLT.Properties;

namespace Ixsato.EVVETIA.Common4VLT.Forms
{
    public class RestrictionsResultForm : Form
    {
        /// <summary>
        /// Kept from the constructor until Shown. Each key becomes the first cell and its value the
        /// second, in the dictionary's enumeration order.
        /// </summary>
        private Dictionary<string, string> _resultList;

        private IContainer _components;
        private ToolTip _toolTip;
        private Label _resultTextLabel;
        private Button _closeButton;
        private Button _ignoreButton;
        private DataGridView _resultDataGridView;
        private ContextMenuStrip _dataGridTextContextMenuStrip;
        private ToolStripMenuItem _clipboardToolStripMenuItem;
        private ToolStripMenuItem _asTextFileToolStripMenuItem;

        public RestrictionsResultForm(string caption, string description, Dictionary<string, string> list)
        {
            InitializeComponent();
            Text = caption;
            _resultTextLabel.Text = description;
            _resultList = list;

            _resultDataGridView.Columns.Add(
                Resources.RestrictionsResultForm_DgvColumn_Item,
                Resources.RestrictionsResultForm_DgvColumn_Item);

            _resultDataGridView.Columns.Add(
                Resources.RestrictionsResultForm_DgvColumn_Description,
                Resources.RestrictionsResultForm_DgvColumn_Description);

            // The description column takes the remaining width. With wrapping and row auto-sizing
            // on displayed cells, long texts make rows taller instead of being cut.
            _resultDataGridView.Columns[1].AutoSizeMode = DataGridViewAutoSizeColumnMode.Fill;
            _resultDataGridView.DefaultCellStyle.WrapMode = DataGridViewTriState.True;
        }

        private void OnLoad(object sender, EventArgs e)
        {
            Icon = UiResources.LocalizedResources.GetIcon();
            Common4VLT.Utilities.Forms.FormRestore(this);
        }

        private void OnShown(object sender, EventArgs e)
        {
            foreach (KeyValuePair<string, string> elem in _resultList)
            {
                _resultDataGridView.Rows.Add(elem.Key, elem.Value);
            }

            // Grid layout is restored after the rows exist, and the selection is cleared so no row
            // starts highlighted.
            Common4VLT.Utilities.Forms.DataGridViewRestore(_resultDataGridView);
            _resultDataGridView.ClearSelection();
        }

        private void OnFormClosing(object sender, FormClosingEventArgs e)
        {
            Common4VLT.Utilities.Forms.FormSave(this);
            Common4VLT.Utilities.Forms.DataGridViewSave(_resultDataGridView);
        }

        /// <summary>
        /// Escape triggers this button as the form's CancelButton, and Enter triggers the other one
        /// as AcceptButton. Both handlers only close the form.
        /// </summary>
        private void OnCloseClick(object sender, EventArgs e)
        {
            Close();
        }

        private void OnIgnoreButtonClick(object sender, EventArgs e)
        {
            Close();
        }

        private void OnDataGridViewMouseClick(object sender, MouseEventArgs e)
        {
            if (e.Button == MouseButtons.Right)
            {
                // The menu opens at the mouse position in screen coordinates. Which row was
                // clicked does not matter, since both actions export every row.
                _dataGridTextContextMenuStrip.Show(Cursor.Position);
            }
        }

        private void OnAsTextFileClick(object sender, EventArgs e)
        {
            try
            {
                using (SaveFileDialog sfd = new SaveFileDialog())
                {
                    sfd.Filter = Resources.RestrictionsResultForm_FileFilter + @" (*.txt)|*.txt";
                    sfd.RestoreDirectory = true;
                    if (sfd.ShowDialog(this) == DialogResult.OK)
                    {
                        if (!string.IsNullOrWhiteSpace(sfd.FileName))
                        {
                            // Encoding.UTF8 writes a byte order mark at the start of the file, and
                            // an existing file is overwritten.
                            File.WriteAllText(sfd.FileName, GetDataGridViewContent(), Encoding.UTF8);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, Constants.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        private void OnClipboardClick(object sender, EventArgs e)
        {
            // An empty grid gives empty text, which SetText refuses; the clipboard is emptied instead.
            string content = GetDataGridViewContent();
            if (content.Length == 0)
                Clipboard.Clear();
            else
                Clipboard.SetText(content);
        }

        [SuppressMessage("Minor Code Smell", "S3267:Loops should be simplified with \"LINQ\" expressions", Justification = "<Pending>")]
        [SuppressMessage("Major Code Smell", "S3265:Non-flags enums should not be used in bitwise operations", Justification = "<Pending>")]
        [SuppressMessage("Style", "IDE0076:Ungültiges Ziel für globale Unterdrückung", Justification = "<Pending>")]
        private string GetDataGridViewContent()
        {
            StringBuilder sb = new StringBuilder();
            foreach (DataGridViewRow row in _resultDataGridView.Rows)
            {
                string rowContent = string.Empty;
                foreach (DataGridViewCell cell in row.Cells)
                {
                    // Each cell's displayed text is followed by a tab, and TrimEnd then drops all
                    // trailing tabs. The row (A-1, Locked) gives A-1 tab Locked, while (A-1,
                    // empty) gives just A-1. Header cells are not part of Rows, so no title line
                    // is written.
                    rowContent += string.Format(@"{0}	", cell.FormattedValue);
                }
                sb.AppendLine(rowContent.TrimEnd('	'));
            }
            return sb.ToString();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && _components != null)
            {
                _components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            _components = new System.ComponentModel.Container();
            ComponentResourceManager resources = new ComponentResourceManager(typeof(RestrictionsResultForm));
            _closeButton = new Button();
            _ignoreButton = new Button();
            _resultDataGridView = new DataGridView();
            _toolTip = new ToolTip(_components);
            _resultTextLabel = new Label();
            _dataGridTextContextMenuStrip = new ContextMenuStrip(_components);
            _clipboardToolStripMenuItem = new ToolStripMenuItem();
            _asTextFileToolStripMenuItem = new ToolStripMenuItem();
            ((ISupportInitialize)_resultDataGridView).BeginInit();
            _dataGridTextContextMenuStrip.SuspendLayout();
            SuspendLayout();
            // 
            // closeButton
            // 
            resources.ApplyResources(_closeButton, "closeButton");
            _closeButton.DialogResult = DialogResult.Cancel;
            _closeButton.Name = "closeButton";
            _toolTip.SetToolTip(_closeButton, resources.GetString("closeButton.ToolTip"));
            _closeButton.UseVisualStyleBackColor = true;
            _closeButton.Click += new EventHandler(OnCloseClick);
            // 
            // cancelButton
            // 
            resources.ApplyResources(_ignoreButton, "cancelButton");
            _ignoreButton.DialogResult = DialogResult.Ignore;
            _ignoreButton.Name = "cancelButton";
            _toolTip.SetToolTip(_ignoreButton, resources.GetString("cancelButton.ToolTip"));
            _ignoreButton.UseVisualStyleBackColor = true;
            _ignoreButton.Click += new EventHandler(OnIgnoreButtonClick);
            // 
            // resultDataGridView
            // 
            resources.ApplyResources(_resultDataGridView, "resultDataGridView");
            _resultDataGridView.AllowUserToAddRows = false;
            _resultDataGridView.AllowUserToDeleteRows = false;
            _resultDataGridView.AutoSizeRowsMode = DataGridViewAutoSizeRowsMode.DisplayedCells;
            _resultDataGridView.BackgroundColor = System.Drawing.SystemColors.Info;
            _resultDataGridView.ColumnHeadersHeightSizeMode = DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            _resultDataGridView.Name = "resultDataGridView";
            _resultDataGridView.ReadOnly = true;
            _resultDataGridView.RowHeadersVisible = false;
            _toolTip.SetToolTip(_resultDataGridView, resources.GetString("resultDataGridView.ToolTip"));
            _resultDataGridView.MouseClick += new MouseEventHandler(OnDataGridViewMouseClick);
            // 
            // resultTextLabel
            // 
            resources.ApplyResources(_resultTextLabel, "resultTextLabel");
            _resultTextLabel.Name = "resultTextLabel";
            _toolTip.SetToolTip(_resultTextLabel, resources.GetString("resultTextLabel.ToolTip"));
            // 
            // dataGridTextContextMenuStrip
            // 
            resources.ApplyResources(_dataGridTextContextMenuStrip, "dataGridTextContextMenuStrip");
            _dataGridTextContextMenuStrip.Items.AddRange(new ToolStripItem[] { _clipboardToolStripMenuItem, _asTextFileToolStripMenuItem });
            _dataGridTextContextMenuStrip.Name = "dataGridTextContextMenuStrip";
            _toolTip.SetToolTip(_dataGridTextContextMenuStrip, resources.GetString("dataGridTextContextMenuStrip.ToolTip"));
            // 
            // clipboardToolStripMenuItem
            // 
            resources.ApplyResources(_clipboardToolStripMenuItem, "clipboardToolStripMenuItem");
            _clipboardToolStripMenuItem.Name = "clipboardToolStripMenuItem";
            _clipboardToolStripMenuItem.Click += new EventHandler(OnClipboardClick);
            // 
            // asTextFileToolStripMenuItem
            // 
            resources.ApplyResources(_asTextFileToolStripMenuItem, "asTextFileToolStripMenuItem");
            _asTextFileToolStripMenuItem.Name = "asTextFileToolStripMenuItem";
            _asTextFileToolStripMenuItem.Click += new EventHandler(OnAsTextFileClick);
            // 
            // RestrictionsResultForm
            // 
            AcceptButton = _ignoreButton;
            resources.ApplyResources(this, "$this");
            AutoScaleMode = AutoScaleMode.Font;
            CancelButton = _closeButton;
            Controls.Add(_resultDataGridView);
            Controls.Add(_ignoreButton);
            Controls.Add(_closeButton);
            Controls.Add(_resultTextLabel);
            Name = "RestrictionsResultForm";
            _toolTip.SetToolTip(this, resources.GetString("$this.ToolTip"));
            FormClosing += new FormClosingEventHandler(OnFormClosing);
            Load += new EventHandler(OnLoad);
            Shown += new EventHandler(OnShown);
            ((ISupportInitialize)_resultDataGridView).EndInit();
            _dataGridTextContextMenuStrip.ResumeLayout(false);
            ResumeLayout(false);
            PerformLayout();
        }
    }
}
