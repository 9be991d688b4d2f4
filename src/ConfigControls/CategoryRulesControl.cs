/*
 * Shows every category passed in as a grid row with a tick box, and returns the ticked ones as a
 * CategoryRulesConfig. The constructor stores the category list and the read config, then builds
 * the controls, turns each category into a CategoryRule, fills the grid and fills the class filter
 * combo. A rule starts ticked when the config holds a ticked rule with the same category ID. The
 * grid rows carry those rule objects in their Tag, so a tick changes the row's cell, its colour
 * and the rule behind it together. GetValues then reads the rule list, not the grid.
 */
using Autodesk.DataManagement.Client.Framework.Vault.Currency.Entities;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows.Forms;
using static Ixsato.EVVETIA.Common4VLT.Enums;

namespace Ixsato.EVVETIA.Common4VLT.ConfigControls
{
	#region Control
	public class CategoryRulesControl : BaseConfigControl
	{
		#region Datamember
		/// <summary>
		/// Alle Kategorien

		/// </summary>
		private List<EntityCategory> _listEntityCategory;

		/// <summary>
		/// Liste der CategoryRules aus der Configdatei.

		/// </summary>
		private List<CategoryRule> list_categoryRules;

		/// <summary>
		/// Aktuell gelesene Config

		/// </summary>
		private readonly CategoryRulesConfig _config;
		#endregion

		#region Controls
		private IContainer components;
		private GroupBox groupBoxCategories;
		private ComboBox comboBoxClassFilter;
		private Label labelClassFilter;
		private DataGridView dataGridViewCategories;
		private TableLayoutPanel tableLayoutPanel1;
		private ContextMenuStrip contextMenuStrip;
		private ToolStripMenuItem menuSelectAll;
		private ToolStripMenuItem menuDeselectAll;
		private ToolStripMenuItem menuCategoriesSelectAll;
		private ToolStripMenuItem menuCategoriesDeselectAll;
		/// <summary>
		/// Public submenu whose two items call the same select and deselect handlers as the row
		/// context menu.
		/// </summary>
		public ToolStripMenuItem menuCategories;
		private DataGridViewCheckBoxColumn _CheckRow;
		private DataGridViewTextBoxColumn _CategoryName;
		private DataGridViewTextBoxColumn _EntityClassId;
		private DataGridViewTextBoxColumn _Description;
		#endregion

		#region Construktor
		/// <summary>
		/// Construktor

		/// </summary>
		/// <param name="listEntityCategory"> List der vorhandenen Kategorien</param>
		/// <param name="config">Aktuelle Konfiguration</param>
		public CategoryRulesControl(List<EntityCategory> listEntityCategory,CategoryRulesConfig config)
		{
			// Both fields must be set before InitializeControl, because UpdateValuesBySaveConfig
			// reads the category list and the config.
			_config = config;
			_listEntityCategory = listEntityCategory;
			InitializeControl();
		}

		/// <summary>
		/// Construktor beim Initialisieren.

		/// </summary>
		private void InitializeControl()
		{
			// Any exception during setup is logged and not passed on, so the control may come up
			// with an empty grid or an empty filter combo.
			try
			{
				InitializeComponent();

				this.SystemName = Loc.CategoryRulesControl.ConfigNodeSystemName;
				this.DisplayName = Loc.CategoryRulesControl.ConfigNodeDisplayName;

				UpdateValuesBySaveConfig();

				// Shows every rule, whatever filter UpdateValuesBySaveConfig read from the combo,
				// which is still empty at this point.
				UpdateGridCategories(ClassIds.N_A);

				FillComboBoxCategories();
			}
			catch (Exception e)
			{
				LogError(e.Message, System.Reflection.MethodInfo.GetCurrentMethod());
			}

		}

		/// <summary>
		/// Anzeigen der entsprechenden Kategorien in ComboBox
		/// </summary>
		private void FillComboBoxCategories()
		{
			try
			{
				comboBoxClassFilter.Items.Clear();
				comboBoxClassFilter.Items.Add(Loc.CategoryRulesControl.AllCategories);
				// Class IDs are added as text, once each, in the order they first appear. For
				// example, two rules of one class and one rule of another give three items: the
				// "all" entry and the two class names.
				foreach (string className in list_categoryRules.Select(x => x.EntityClassId.ToString()).Distinct())
				{
					comboBoxClassFilter.Items.Add(className);
				}
				// Going from no selection to index 0 raises SelectedIndexChanged, which rebuilds
				// the grid from the parsed first entry.
				comboBoxClassFilter.SelectedIndex = 0;
			}
			catch (Exception ex)
			{
				LogError(ex.Message, System.Reflection.MethodInfo.GetCurrentMethod());
			}
		}
		#endregion


		/// <summary>
		/// Wechseln der Sicht, je nach ausgewählter Kategorie.
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void comboBoxClassFilter_SelectedIndexChanged(object sender, EventArgs e)
		{
			try
			{
				// The item text is turned back into a ClassIds value, the reverse of the ToString
				// in FillComboBoxCategories.
				ClassIds id = ParseClassId(comboBoxClassFilter.SelectedItem.ToString());

				UpdateGridCategories(id);
			}
			catch (Exception ex)
			{
				LogError(ex.Message, System.Reflection.MethodInfo.GetCurrentMethod());
			}
		}

		/// <summary>
		/// Auswahl aller sichtbaren Kategorien.
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void menuSelectAll_Click(object sender, System.EventArgs e)
		{
			try
			{
				SetCheckCheckBoxesInGrid(true);
			}
			catch (Exception ex)
			{
				LogError(ex.Message, System.Reflection.MethodInfo.GetCurrentMethod());
			}
		}

		/// <summary>
		/// Entfernen der aller sichtbaren Kategorien.

		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void menuDeselectAll_Click(object sender, System.EventArgs e)
		{
			try
			{
				SetCheckCheckBoxesInGrid(false);
			}
			catch (Exception ex)
			{
				LogError(ex.Message, System.Reflection.MethodInfo.GetCurrentMethod());
			}
		}

		/// <summary>
		/// Setzen der entsprechenden Abakhlbox auf allen Sichtbaren Kategorien.
		/// </summary>
		/// <param name="check"></param>
		private void SetCheckCheckBoxesInGrid(bool check)
		{
			// With no rows there is nothing to change, and no current cell is moved.
			if (dataGridViewCategories.Rows.Count > 0)
			{
				// Moving the current cell to the read-only name column ends any edit in a checkbox
				// cell. Otherwise the cell being edited could keep its old value on screen.
				// With no current row nothing is being edited, and no cell becomes current.
				this.dataGridViewCategories.CurrentCell = this.dataGridViewCategories.CurrentRow?.Cells[_CategoryName.Index];

				foreach (DataGridViewRow row in dataGridViewCategories.Rows)
				{
					// Only rows shown under the current filter are changed. Rules hidden by the
					// filter keep their Checked value.
					SetDataGridRowCheckBox(check, row);
				}
			}
		}

		/// <summary>
		/// Anklicken von CheckBox bzw. Rows wenn enstprechend.
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void dataGridViewCategories_MouseDown(object sender, MouseEventArgs e)
		{
			ShowRowHandCursorOrNormal(dataGridViewCategories, e);
		}

		/// <summary>
		/// Anklicken von CheckBox bzw. Rows wenn enstprechend.
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void dataGridViewCategories_CellContentClick(object sender, DataGridViewCellEventArgs e)
		{
			try
			{
				// Checkbox
				if (e.ColumnIndex == 0 && e.RowIndex >= 0)
				{
					// Reads the value before the click. Convert.ToBoolean of a null cell value
					// gives false, so a cell that was never set counts as unticked and becomes
					// ticked.
					bool check = !(Convert.ToBoolean(this.dataGridViewCategories.Rows[e.RowIndex].Cells[_CheckRow.Index].Value));
					SetDataGridRowCheckBox(check, dataGridViewCategories.Rows[e.RowIndex]);
				}
			}
			catch (Exception ex)
			{
				LogError(ex.Message, System.Reflection.MethodInfo.GetCurrentMethod());
			}
		}

		/// <summary>
		/// Anklicken von CheckBox bzw. Rows wenn enstprechend.
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void dataGridViewCategories_CellMouseDoubleClick(object sender, DataGridViewCellMouseEventArgs e)
		{
			try
			{
				// Header
				if (e.RowIndex < 0 || e.ColumnIndex < 0 || e.Button != MouseButtons.Left)
				{
					return;
				}

				bool check = !(Convert.ToBoolean(this.dataGridViewCategories.Rows[e.RowIndex].Cells[_CheckRow.Index].Value));
				SetDataGridRowCheckBox(check, dataGridViewCategories.Rows[e.RowIndex]);
			}
			catch (Exception ex)
			{
				LogError(ex.Message, System.Reflection.MethodInfo.GetCurrentMethod());
			}

		}

		/// <summary>
		/// Setzen der Checkbox
		/// </summary>
		/// <param name="check"></param>
		/// <param name="row"></param>
		private void SetDataGridRowCheckBox(bool check, DataGridViewRow row)
		{
			// The rule in the Tag is the same object held in list_categoryRules, so GetValues sees
			// this tick. A row without a rule still gets its cell and colour set.
			CategoryRule cat = row.Tag as CategoryRule;
			if (cat != null)
			{
				cat.Checked = check;
			}

			row.Cells[_CheckRow.Index].Value = check;

			// Ticked rows get the base class's checked colour. Unticked rows fall back to the
			// grid's default row colour.
			row.DefaultCellStyle.BackColor = check ? DataGridRowCheckedColor() : dataGridViewCategories.RowsDefaultCellStyle.BackColor;
		}

		/// <summary>
		/// Aktualisieren der Grid abhängig der Kategorie.
		/// </summary>
		/// <param name="classId">Wenn angegeben werden nur die Kategorien angezeigt die zur jeweiligen ClasseID gehören.</param>
		private void UpdateGridCategories(ClassIds classId = ClassIds.N_A)
		{
			// Rows are rebuilt, not hidden, so the rule objects in list_categoryRules are the only
			// place where the ticks of filtered-out rules live.
			dataGridViewCategories.Rows.Clear();

			foreach (CategoryRule category in list_categoryRules)
			{
				// N_A is the "no filter" value and shows every rule.
				if (classId == ClassIds.N_A || category.EntityClassId == classId)
				{
					CreateRow(category);
				}
			}
		}

		/// <summary>
		/// Anzeigen der Kategorie im Grid.
		/// </summary>
		/// <param name="category"></param>
		private void CreateRow(CategoryRule category)
		{
			try
			{
				// Each row gets the context menu, so right-clicking any row offers select all and
				// deselect all.
				DataGridViewRow row = new DataGridViewRow { Tag = category, Height = MinHeightRow, ContextMenuStrip = contextMenuStrip };

				row.CreateCells(dataGridViewCategories);

				row.Cells[_CategoryName.Index].Value = category.DisplayName;
				row.Cells[_EntityClassId.Index].Value = category.EntityClassId;
				row.Cells[_Description.Index].Value = category.Description;

				// Cell value and colour are set before the row is added, and setting them writes
				// category.Checked back unchanged.
				SetDataGridRowCheckBox(category.Checked, row);
				dataGridViewCategories.Rows.Add(row);
			}
			catch (Exception ex)
			{
				LogError(ex.Message, System.Reflection.MethodInfo.GetCurrentMethod());
				// After logging, the error is passed on, so UpdateGridCategories stops at this
				// rule and later rules get no row.
				throw ex;
			}
		}

		/// <summary>
		/// Methode die bei Änderung der Config aufgerufen wird.

		/// Setzt die gelesenen Kategorien von Vault in List und prüft ob sie in der Config enthalten sind.
		/// </summary>
		public sealed override void UpdateValuesBySaveConfig()
		{
			try
			{
				// A new list with new rule objects, so ticks not yet saved are dropped and the
				// state is taken from _config again. The grid is then rebuilt under the current
				// filter, so its rows hold the new rule objects.
				list_categoryRules = new List<CategoryRule>();

				foreach (EntityCategory category in _listEntityCategory)
				{
					CategoryRule rule = new CategoryRule
					{
						CategoryId = category.ID,
						DisplayName = category.Name,
						Description = category.Description,
						EntityClassId = ParseClassId(category.AssociatedEntityClass.ServerId)
					};

					// A rule is ticked only if the config has an entry with this category ID whose
					// Checked is true. For example, a config entry for ID 7 with Checked false
					// leaves category 7 unticked. Config entries for IDs that are not in the
					// category list are dropped.
					rule.Checked = _config.CategoryRules.FirstOrDefault(x => x.CategoryId == category.ID && x.Checked) != null;
					list_categoryRules.Add(rule);
				}
				UpdateGridCategories(ParseClassId(comboBoxClassFilter.Text));
			}
			catch (Exception ex)
			{
				LogError(ex.Message, System.Reflection.MethodInfo.GetCurrentMethod());
			}
		}

		/// <summary>
		/// Methode die die Eingeben zum Speichern in der Config zurück gibt.

		/// </summary>
		/// <returns>CategoryRulesConfig</returns>
		public sealed override object GetValues()
		{
			CategoryRulesConfig categoryRulesConfig = new CategoryRulesConfig();

			try
			{
				// Only ticked rules are saved, in the order of the category list. This includes
				// ticked rules hidden by the filter.
				categoryRulesConfig.CategoryRules = list_categoryRules.Where(x => x.Checked).ToList();
			}
			catch (Exception ex)
			{
				LogError(ex.Message, System.Reflection.MethodInfo.GetCurrentMethod());
			}

			return categoryRulesConfig;
		}

		#region Komponenten-Designer
		/// <summary>
		/// Verwendete Ressourcen bereinigen.
		/// </summary>
		/// <param name="disposing"></param>
		protected override void Dispose(bool disposing)
		{
			if (disposing && components != null)
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		/// <summary>
		/// Aufbau der Steuerelemente.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(CategoryRulesControl));
			this.groupBoxCategories = new System.Windows.Forms.GroupBox();
			this.dataGridViewCategories = new System.Windows.Forms.DataGridView();
			this._CheckRow = new System.Windows.Forms.DataGridViewCheckBoxColumn();
			this._CategoryName = new System.Windows.Forms.DataGridViewTextBoxColumn();
			this._EntityClassId = new System.Windows.Forms.DataGridViewTextBoxColumn();
			this._Description = new System.Windows.Forms.DataGridViewTextBoxColumn();
			this.comboBoxClassFilter = new System.Windows.Forms.ComboBox();
			this.labelClassFilter = new System.Windows.Forms.Label();
			this.tableLayoutPanel1 = new System.Windows.Forms.TableLayoutPanel();
			this.contextMenuStrip = new System.Windows.Forms.ContextMenuStrip(this.components);
			this.menuSelectAll = new System.Windows.Forms.ToolStripMenuItem();
			this.menuDeselectAll = new System.Windows.Forms.ToolStripMenuItem();
			this.menuCategoriesSelectAll = new System.Windows.Forms.ToolStripMenuItem();
			this.menuCategoriesDeselectAll = new System.Windows.Forms.ToolStripMenuItem();
			this.menuCategories = new System.Windows.Forms.ToolStripMenuItem();
			this.groupBoxCategories.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.dataGridViewCategories)).BeginInit();
			this.tableLayoutPanel1.SuspendLayout();
			this.contextMenuStrip.SuspendLayout();
			this.SuspendLayout();
			// 
			// groupBoxCategories
			// 
			this.groupBoxCategories.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
			| System.Windows.Forms.AnchorStyles.Left)
			| System.Windows.Forms.AnchorStyles.Right)));
			this.groupBoxCategories.Controls.Add(this.dataGridViewCategories);
			this.groupBoxCategories.Controls.Add(this.comboBoxClassFilter);
			this.groupBoxCategories.Controls.Add(this.labelClassFilter);
			this.groupBoxCategories.Location = new System.Drawing.Point(2, 2);
			this.groupBoxCategories.Margin = new System.Windows.Forms.Padding(2);
			this.groupBoxCategories.Name = "groupBoxCategories";
			this.groupBoxCategories.Padding = new System.Windows.Forms.Padding(2);
			this.groupBoxCategories.Size = new System.Drawing.Size(450, 238);
			this.groupBoxCategories.TabIndex = 0;
			this.groupBoxCategories.TabStop = false;
			this.groupBoxCategories.Text = "Kategorien";
			// 
			// dataGridViewCategories
			// 
			this.dataGridViewCategories.AllowUserToAddRows = false;
			this.dataGridViewCategories.AllowUserToDeleteRows = false;
			this.dataGridViewCategories.AllowUserToResizeRows = false;
			this.dataGridViewCategories.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
			| System.Windows.Forms.AnchorStyles.Left)
			| System.Windows.Forms.AnchorStyles.Right)));
			this.dataGridViewCategories.AutoSizeColumnsMode = System.Windows.Forms.DataGridViewAutoSizeColumnsMode.Fill;
			this.dataGridViewCategories.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
			this.dataGridViewCategories.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
			this._CheckRow,
			this._CategoryName,
			this._EntityClassId,
			this._Description});
			this.dataGridViewCategories.Location = new System.Drawing.Point(6, 58);
			this.dataGridViewCategories.Name = "dataGridViewCategories";
			this.dataGridViewCategories.RowHeadersVisible = false;
			this.dataGridViewCategories.RowTemplate.DefaultCellStyle.ForeColor = System.Drawing.SystemColors.ControlText;
			this.dataGridViewCategories.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.FullRowSelect;
			this.dataGridViewCategories.ShowCellErrors = false;
			this.dataGridViewCategories.ShowCellToolTips = false;
			this.dataGridViewCategories.ShowEditingIcon = false;
			this.dataGridViewCategories.ShowRowErrors = false;
			this.dataGridViewCategories.Size = new System.Drawing.Size(437, 175);
			this.dataGridViewCategories.TabIndex = 14;
			this.dataGridViewCategories.CellContentClick += new System.Windows.Forms.DataGridViewCellEventHandler(this.dataGridViewCategories_CellContentClick);
			this.dataGridViewCategories.CellMouseDoubleClick += new System.Windows.Forms.DataGridViewCellMouseEventHandler(this.dataGridViewCategories_CellMouseDoubleClick);
			this.dataGridViewCategories.MouseDown += new System.Windows.Forms.MouseEventHandler(this.dataGridViewCategories_MouseDown);
			// 
			// _CheckRow
			// 
			this._CheckRow.FillWeight = 20F;
			this._CheckRow.HeaderText = "Auswahl";
			this._CheckRow.Name = "_CheckRow";
			this._CheckRow.Resizable = System.Windows.Forms.DataGridViewTriState.True;
			this._CheckRow.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.Automatic;
			// 
			// _CategoryName
			// 
			this._CategoryName.HeaderText = "Kategorie";
			this._CategoryName.Name = "_CategoryName";
			this._CategoryName.ReadOnly = true;
			// 
			// _EntityClassId
			// 
			this._EntityClassId.FillWeight = 40F;
			this._EntityClassId.HeaderText = "Klasse";
			this._EntityClassId.Name = "_EntityClassId";
			this._EntityClassId.ReadOnly = true;
			// 
			// _Description
			// 
			this._Description.HeaderText = "Beschreibung";
			this._Description.Name = "_Description";
			this._Description.ReadOnly = true;
			// 
			// comboBoxClassFilter
			// 
			this.comboBoxClassFilter.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
			| System.Windows.Forms.AnchorStyles.Right)));
			this.comboBoxClassFilter.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.comboBoxClassFilter.FormattingEnabled = true;
			this.comboBoxClassFilter.Location = new System.Drawing.Point(154, 21);
			this.comboBoxClassFilter.Margin = new System.Windows.Forms.Padding(2);
			this.comboBoxClassFilter.MaxDropDownItems = 5;
			this.comboBoxClassFilter.Name = "comboBoxClassFilter";
			this.comboBoxClassFilter.Size = new System.Drawing.Size(289, 21);
			this.comboBoxClassFilter.TabIndex = 1;
			this.comboBoxClassFilter.SelectedIndexChanged += new System.EventHandler(this.comboBoxClassFilter_SelectedIndexChanged);
			// 
			// labelClassFilter
			// 
			this.labelClassFilter.AutoSize = true;
			this.labelClassFilter.Location = new System.Drawing.Point(5, 23);
			this.labelClassFilter.Margin = new System.Windows.Forms.Padding(2, 0, 2, 0);
			this.labelClassFilter.Name = "labelClassFilter";
			this.labelClassFilter.Size = new System.Drawing.Size(134, 13);
			this.labelClassFilter.TabIndex = 0;
			this.labelClassFilter.Text = "Filter nach Klasse:";
			// 
			// tableLayoutPanel1
			// 
			this.tableLayoutPanel1.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
			| System.Windows.Forms.AnchorStyles.Left)
			| System.Windows.Forms.AnchorStyles.Right)));
			this.tableLayoutPanel1.ColumnCount = 1;
			this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
			this.tableLayoutPanel1.Controls.Add(this.groupBoxCategories, 0, 0);
			this.tableLayoutPanel1.Location = new System.Drawing.Point(6, 6);
			this.tableLayoutPanel1.Margin = new System.Windows.Forms.Padding(2);
			this.tableLayoutPanel1.Name = "tableLayoutPanel1";
			this.tableLayoutPanel1.RowCount = 1;
			this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
			this.tableLayoutPanel1.Size = new System.Drawing.Size(454, 242);
			this.tableLayoutPanel1.TabIndex = 1;
			// 
			// contextMenuStrip
			// 
			this.contextMenuStrip.ImageScalingSize = new System.Drawing.Size(20, 20);
			this.contextMenuStrip.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
			this.menuSelectAll,
			this.menuDeselectAll});
			this.contextMenuStrip.Name = "contextMenuStrip";
			this.contextMenuStrip.Size = new System.Drawing.Size(223, 56);
			// 
			// menuSelectAll
			// 
			this.menuSelectAll.Image = ((System.Drawing.Image)(resources.GetObject("menuSelectAll.Image")));
			this.menuSelectAll.Name = "menuSelectAll";
			this.menuSelectAll.ShortcutKeys = ((System.Windows.Forms.Keys)((System.Windows.Forms.Keys.Control | System.Windows.Forms.Keys.A)));
			this.menuSelectAll.Size = new System.Drawing.Size(222, 26);
			this.menuSelectAll.Text = "Alle auswählen";
			this.menuSelectAll.Click += new System.EventHandler(this.menuSelectAll_Click);
			// 
			// menuDeselectAll
			// 
			this.menuDeselectAll.Image = ((System.Drawing.Image)(resources.GetObject("menuDeselectAll.Image")));
			this.menuDeselectAll.Name = "menuDeselectAll";
			this.menuDeselectAll.ShortcutKeys = ((System.Windows.Forms.Keys)((System.Windows.Forms.Keys.Control | System.Windows.Forms.Keys.U)));
			this.menuDeselectAll.Size = new System.Drawing.Size(222, 26);
			this.menuDeselectAll.Text = "Alle abwählen";
			this.menuDeselectAll.Click += new System.EventHandler(this.menuDeselectAll_Click);
			// 
			// menuCategoriesSelectAll
			// 
			this.menuCategoriesSelectAll.Image = ((System.Drawing.Image)(resources.GetObject("menuCategoriesSelectAll.Image")));
			this.menuCategoriesSelectAll.Name = "menuCategoriesSelectAll";
			this.menuCategoriesSelectAll.ShortcutKeys = ((System.Windows.Forms.Keys)((System.Windows.Forms.Keys.Control | System.Windows.Forms.Keys.A)));
			this.menuCategoriesSelectAll.Size = new System.Drawing.Size(218, 22);
			this.menuCategoriesSelectAll.Text = "Alle auswählen";
			this.menuCategoriesSelectAll.Click += new System.EventHandler(this.menuSelectAll_Click);
			// 
			// menuCategoriesDeselectAll
			// 
			this.menuCategoriesDeselectAll.Image = ((System.Drawing.Image)(resources.GetObject("menuCategoriesDeselectAll.Image")));
			this.menuCategoriesDeselectAll.Name = "menuCategoriesDeselectAll";
			this.menuCategoriesDeselectAll.ShortcutKeys = ((System.Windows.Forms.Keys)((System.Windows.Forms.Keys.Control | System.Windows.Forms.Keys.U)));
			this.menuCategoriesDeselectAll.Size = new System.Drawing.Size(218, 22);
			this.menuCategoriesDeselectAll.Text = "Alle abwählen";
			this.menuCategoriesDeselectAll.Click += new System.EventHandler(this.menuDeselectAll_Click);
			// 
			// menuCategories
			// 
			this.menuCategories.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
			this.menuCategoriesSelectAll,
			this.menuCategoriesDeselectAll});
			this.menuCategories.Name = "menuCategories";
			this.menuCategories.Size = new System.Drawing.Size(207, 22);
			this.menuCategories.Text = "Kategorien";
			// 
			// CategoryRulesControl
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
			this.Controls.Add(this.tableLayoutPanel1);
			this.Margin = new System.Windows.Forms.Padding(0, 1, 0, 1);
			this.Name = "CategoryRulesControl";
			this.Padding = new System.Windows.Forms.Padding(0, 1, 0, 1);
			this.Size = new System.Drawing.Size(466, 254);
			this.groupBoxCategories.ResumeLayout(false);
			this.groupBoxCategories.PerformLayout();
			((System.ComponentModel.ISupportInitialize)(this.dataGridViewCategories)).EndInit();
			this.tableLayoutPanel1.ResumeLayout(false);
			this.contextMenuStrip.ResumeLayout(false);
			this.ResumeLayout(false);
		}
		#endregion
	}
	#endregion


	#region Properties
	/// <summary>

	/// Properties für Config

	/// </summary>
	[Serializable]
	public class CategoryRulesConfig
	{
		/// <summary>
		/// Liste der Einschränkungen.

		/// </summary>
		public List<CategoryRule> CategoryRules { get; set; }
	}

	/// <summary>
	/// A category that a rule applies to when Checked.
	/// </summary>
	[Serializable]
	public class CategoryRule
	{
		/// <summary>
		/// Checked flag
		/// </summary>
		[System.Xml.Serialization.XmlAttribute]
		public bool Checked { get; set; }

		/// <summary>
		/// ClassID
		/// </summary>
		[System.Xml.Serialization.XmlAttribute]
		public ClassIds EntityClassId { get; set; }

		/// <summary>
		/// Category ID
		/// </summary>
		[System.Xml.Serialization.XmlAttribute]
		public long CategoryId { get; set; }

		/// <summary>
		/// Category name
		/// </summary>
		[System.Xml.Serialization.XmlAttribute]
		public string DisplayName { get; set; }

		/// <summary>
		/// Category description
		/// </summary>
		[System.Xml.Serialization.XmlAttribute]
		public string Description { get; set; }
	}
	#endregion
}
