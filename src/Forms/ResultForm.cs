/*
 * Shows a read-only grid with one row per ResultItem: the item name, then its trimmed message,
 * with each row tinted by the item's result state. The constructor stores the items and an
 * optional title. Captions, header texts and row colours set through the properties are applied
 * only when the form is first shown, which is also when the grid is filled. The single Close
 * button is also the Cancel button, so Escape closes the form too.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace Ixsato.EVVETIA.Common4VLT.Forms
{
	public class ResultForm : Form
	{
		private string _FormCaption;
		private IEnumerable<ResultItem> _Entities;
		private Icon _FormIcon;
		private string _EntityNameColumnHeaderText;
		private string _ResultColumnHeaderText;
		/// <summary>
		/// Row colours default to white for OK and to the ColorStandard backgrounds for warnings
		/// and errors; changing them after the form is shown does not recolour rows already added.
		/// </summary>
		private Color _RowBackColorResultOk = Color.White;
		private Color _RowBackColorResultWarning = ColorStandard.Background_Warning;
		private Color _RowBackColorResultError = ColorStandard.Background_Error;
		private IContainer components;
		private DataGridView dgvResults;
		private DataGridViewTextBoxColumn clmName;
		private DataGridViewTextBoxColumn clmResult;
		private Button btnClose;

		public string FormCaption
		{
			get => _FormCaption;
			set => _FormCaption = value;
		}

		public IEnumerable<ResultItem> Entities
		{
			get => _Entities;
			set => _Entities = value;
		}

		public Icon FormIcon
		{
			get => _FormIcon;
			set => _FormIcon = value;
		}

		public string EntityNameColumnHeaderText
		{
			get => _EntityNameColumnHeaderText;
			set => _EntityNameColumnHeaderText = value;
		}

		public string ResultColumnHeaderText
		{
			get => _ResultColumnHeaderText;
			set => _ResultColumnHeaderText = value;
		}

		public Color RowBackColorResultOk
		{
			get => _RowBackColorResultOk;
			set => _RowBackColorResultOk = value;
		}

		public Color RowBackColorResultWarning
		{
			get => _RowBackColorResultWarning;
			set => _RowBackColorResultWarning = value;
		}

		public Color RowBackColorResultError
		{
			get => _RowBackColorResultError;
			set => _RowBackColorResultError = value;
		}

		public ResultForm(IEnumerable<ResultItem> processedEntities, string titleText = null)
		{
			InitializeComponent();
			Entities = processedEntities;
			clmName.Width = 110;
			if (titleText != null)
				Text = titleText;
		}

		/// <summary>
		/// A non-blank FormCaption replaces any title passed to the constructor, and blank or null
		/// texts leave the designer texts in place. Entities must be non-null by now, because
		/// UpdateList enumerates it; an empty sequence leaves the grid empty.
		/// </summary>
		private void formResult_Shown(object sender, EventArgs e)
		{
			if (!string.IsNullOrWhiteSpace(FormCaption))
				Text = FormCaption;
			if (!string.IsNullOrWhiteSpace(EntityNameColumnHeaderText))
				clmName.HeaderText = EntityNameColumnHeaderText;
			if (!string.IsNullOrWhiteSpace(ResultColumnHeaderText))
				clmResult.HeaderText = ResultColumnHeaderText;
			UpdateList();
			// Clears the selection the grid places on its first row, so no row looks chosen when
			// the form opens.
			dgvResults.ClearSelection();
		}

		private void UpdateList()
		{
			dgvResults.DefaultCellStyle.WrapMode = DataGridViewTriState.True;
			foreach (ResultItem resultItem in Entities)
			{
				addResultListItem(resultItem);
			}
		}

		/// <summary>
		/// Each row is built by hand with two text cells and keeps the item in its Tag. A null
		/// ResultMessage would throw at Trim.
		/// </summary>
		private void addResultListItem(ResultItem item)
		{
			DataGridViewRow dataGridViewRow = new DataGridViewRow();
			dataGridViewRow.Height = 25;
			dataGridViewRow.Tag = item;
			dataGridViewRow.Cells.Add(new DataGridViewTextBoxCell());
			dataGridViewRow.Cells.Add(new DataGridViewTextBoxCell());
			dataGridViewRow.Cells[0].Value = item.EntitityName;
			dataGridViewRow.Cells[1].Value = item.ResultMessage.Trim();
			dataGridViewRow.DefaultCellStyle.BackColor = getBackColor(item);
			dgvResults.Rows.Add(dataGridViewRow);
		}

		/// <summary>
		/// Any Result value other than OK, Warning or Error falls back to the default control
		/// colour.
		/// </summary>
		private Color getBackColor(ResultItem item)
		{
			switch (item.ResultState)
			{
				case Enums.Result.OK:
					return RowBackColorResultOk;
				case Enums.Result.Warning:
					return RowBackColorResultWarning;
				case Enums.Result.Error:
					return RowBackColorResultError;
				default:
					return Control.DefaultBackColor;
			}
		}

		private void formResult_Load(object sender, EventArgs e)
		{
			Icon = FormIcon ?? UiResources.LocalizedResources.GetIcon();
		}

		private void btnClose_Click(object sender, EventArgs e)
		{
			Close();
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing && components != null)
				components.Dispose();
			base.Dispose(disposing);
		}

		private void InitializeComponent()
		{
			ComponentResourceManager resources = new ComponentResourceManager(typeof(ResultForm));
			dgvResults = new DataGridView();
			clmName = new DataGridViewTextBoxColumn();
			clmResult = new DataGridViewTextBoxColumn();
			btnClose = new Button();
			((ISupportInitialize)dgvResults).BeginInit();
			SuspendLayout();
			resources.ApplyResources(dgvResults, "dgvResults");
			dgvResults.AllowUserToAddRows = false;
			dgvResults.AllowUserToDeleteRows = false;
			dgvResults.AllowUserToResizeRows = false;
			dgvResults.AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.Fill;
			dgvResults.AutoSizeRowsMode = DataGridViewAutoSizeRowsMode.AllCells;
			dgvResults.BackgroundColor = Color.White;
			dgvResults.ColumnHeadersBorderStyle = DataGridViewHeaderBorderStyle.Single;
			dgvResults.Columns.AddRange(clmName, clmResult);
			dgvResults.Name = "dgvResults";
			dgvResults.RowHeadersVisible = false;
			dgvResults.SelectionMode = DataGridViewSelectionMode.FullRowSelect;
			clmName.FillWeight = 70f;
			resources.ApplyResources(clmName, "clmName");
			clmName.Name = "clmName";
			clmName.ReadOnly = true;
			clmResult.FillWeight = 200f;
			resources.ApplyResources(clmResult, "clmResult");
			clmResult.Name = "clmResult";
			clmResult.ReadOnly = true;
			resources.ApplyResources(btnClose, "btnClose");
			btnClose.DialogResult = DialogResult.Cancel;
			btnClose.Name = "btnClose";
			btnClose.UseVisualStyleBackColor = true;
			btnClose.Click += new EventHandler(btnClose_Click);
			resources.ApplyResources(this, "$this");
			CancelButton = btnClose;
			Controls.Add(dgvResults);
			Controls.Add(btnClose);
			MaximizeBox = false;
			MinimizeBox = false;
			Name = "ResultForm";
			Load += new EventHandler(formResult_Load);
			Shown += new EventHandler(formResult_Shown);
			((ISupportInitialize)dgvResults).EndInit();
			ResumeLayout(false);
		}
	}
}
