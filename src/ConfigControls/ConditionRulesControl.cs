/*
 * Edits an ordered list of condition rules, where each rule is an entity class, a property, a
 * function and a value, together with an "at least one" flag. Picking a class fills the property
 * combo from the dictionary passed in. Picking a property fills the function combo for its data
 * type and swaps in a fitting value control. Add, Edit and Delete build a rule from the three
 * combos and the value control, or change or remove the selected one, while _conditionRules and
 * the grid rows (each row holding its rule in Tag) are kept in step. GetValues copies the flag and
 * every rule, ticked or not, into a new ConditionRulesConfig.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.ComponentModel;
using System.Drawing;
using System.Reflection;
using System.Windows.Forms;

using Autodesk.DataManagement.Client.Framework.Vault.Currency.Properties;
using static Ixsato.EVVETIA.Common4VLT.Enums;

namespace Ixsato.EVVETIA.Common4VLT.ConfigControls;

public class ConditionRulesControl : BaseConfigControl
{
    /// <summary>
    /// First entry of the value combo for list-valued properties. It is stored as the rule's Value
    /// text when picked.
    /// </summary>
    private const string nullOrEmptyString = "Null or Empty";
    private ConditionRulesConfig _config;

    /// <summary>
    /// Property definitions per entity class. The keys fill the class combo, and the lists fill the
    /// property combo.
    /// </summary>
    private Dictionary<ClassIds, List<PropertyDefinition>> _dictionaryProperties;
    private List<ConditionRule> _conditionRules;
    private List<string> _funcsForString;
    private List<string> _funcsForNumeric;
    private List<string> _funcsForDateTime;
    private List<string> _funcsForBoolean;
    private List<string> _funcsForEnumerated;
    internal List<ComboValue> _comboEnum;
    /// <summary>
    /// The value input now in cell (3, 1) of the input table. It starts as the designer's text box
    /// and is replaced on every property change.
    /// </summary>
    private Control _control;

    private IContainer? components;
    private GroupBox groupBox_AddEdit;
    private TableLayoutPanel tableLayoutPanel_AddEdit;
    private TableLayoutPanel tableLayoutPanel_Input;
    private Label label_property;
    private Label label_function;
    private Label label_value;
    private ComboBox comboBoxProperty;
    private ComboBox comboBoxFunction;
    private TextBox m_textbox_Value;
    private Panel panel_Grid;
    private DataGridView grid_ConditionRules;
    private TableLayoutPanel tableLayoutPanel_Main;
    private Label label_entityClassId;
    private ComboBox comboBoxEntityClassId;
    private TableLayoutPanel tableLayoutPanel_Buttons;
    private Button button_MoveDown;
    private Button button_AddRow;
    private Button button_EditRow;
    private Button button_DeleteRow;
    private Button button_MoveUp;
    private DataGridViewCheckBoxColumn col_checked;
    private DataGridViewTextBoxColumn col_displayName;
    private DataGridViewTextBoxColumn col_class;
    private DataGridViewTextBoxColumn col_dataType;
    private DataGridViewTextBoxColumn col_function;
    private DataGridViewTextBoxColumn col_value;
    private CheckBox checkBox_atLeastOne;

    public ConditionRulesControl(Dictionary<ClassIds, List<PropertyDefinition>> dictionaryProperties, ConditionRulesConfig config)
    {
        _dictionaryProperties = dictionaryProperties;
        _config = config;
        // InitControl replaces this with an empty list, and UpdateValuesBySaveConfig then adds the
        // config's rule objects to it one by one.
        _conditionRules = config.ConditionRules;
        InitControl();
    }

    private void InitControl()
    {
        InitializeComponent();
        // This must be set before a property is picked, because
        // ComboBoxProperty_SelectedIndexChanged removes and disposes _control.
        _control = m_textbox_Value;

        this.SystemName = nameof(RibbonOptions.ConditionRules);
        this.DisplayName = RibbonOptions.ConditionRules;
        _conditionRules = new List<ConditionRule>();

        FillComboBoxEntityClassId();
        // The function lists are built once here and must exist before a property is chosen, as
        // FillComboBoxFunction takes them from these fields.
        InitFuncs();
        // Loads the saved rules last, once the combos and function lists are ready.
        UpdateValuesBySaveConfig();
    }

    private void InitFuncs()
    {
        _funcsForString = GetFuncsForString();
        _funcsForNumeric = GetFuncsForNumeric();
        _funcsForDateTime = GetFuncsForDateTime();
        _funcsForBoolean = GetFuncsForBoolean();
        _funcsForEnumerated = GetFuncsForEnumerated();
        _comboEnum = GetComboEnum();
    }

    private static List<string> GetFuncsForString()
    {
        List<string> funcs = new();
        foreach (STR_Condition val in Enum.GetValues(typeof(STR_Condition)))
        {
            funcs.Add(val.ToString());
        }
        // Sorted by name, so the function combo lists functions alphabetically, not in enum order.
        funcs = funcs.OrderBy(x => x).ToList();
        return funcs;
    }

    private static List<string> GetFuncsForNumeric()
    {
        List<string> funcs = new();
        foreach (NRC_Condition val in Enum.GetValues(typeof(NRC_Condition)))
        {
            funcs.Add(val.ToString());
        }
        funcs = funcs.OrderBy(x => x).ToList();
        return funcs;
    }

    private static List<string> GetFuncsForDateTime()
    {
        List<string> funcs = new();
        foreach (DT_Condition val in Enum.GetValues(typeof(DT_Condition)))
        {
            funcs.Add(val.ToString());
        }
        funcs = funcs.OrderBy(x => x).ToList();
        return funcs;
    }

    private static List<string> GetFuncsForBoolean()
    {
        List<string> funcs = new();
        foreach (BOL_Condition val in Enum.GetValues(typeof(BOL_Condition)))
        {
            funcs.Add(val.ToString());
        }
        // Boolean functions keep enum order and are not sorted.
        return funcs;
    }

    private static List<string> GetFuncsForEnumerated()
    {
        List<string> enums = new();
        // List-valued properties get the same function names as string properties.
        foreach (STR_Condition enumVal in Enum.GetValues(typeof(STR_Condition)))
        {
            enums.Add(enumVal.ToString());
        }
        enums = enums.OrderBy(x => x).ToList();
        return enums;
    }

    private static List<ComboValue> GetComboEnum()
    {
        List<ComboValue> list = [];
        foreach (FileType val in Enum.GetValues(typeof(FileType)))
        {
            // None is left out, and the rest are sorted by their shown name.
            if (val == FileType.None)
                continue;
            ComboValue comboValue = new();
            comboValue.Initialize(val);
            list.Add(comboValue);
        }

        list = list.OrderBy(x => x.ToString()).ToList();
        return list;
    }

    private Control GetInputControl(PropertyDefinition propDef)
    {
        Control retVal = new();

        // Properties with a value list always get a drop-down list, whatever their data type.
        if (propDef.HasListValues)
        {
            ComboBox comboBox = new ComboBox
            {
                Dock = DockStyle.Fill,
                DropDownStyle = ComboBoxStyle.DropDownList,
                Margin = new Padding(2)
            };
            comboBox.Items.Add(nullOrEmptyString);
            List<string> listOfStr = [];

            foreach (PropertyDefinition.EnumeratedValue listVal in propDef.ValueList)
            {
                if (listVal is not null && listVal.Value is not null)
                {
                    listOfStr.Add(listVal.Value.ToString()!);
                }
            }
            // The "Null or Empty" entry stays first, and the property's values follow sorted as
            // text. Null entries and null values are skipped.
            comboBox.Items.AddRange([.. listOfStr.OrderBy(x => x)]);
            comboBox.SelectedIndex = -1;
            comboBox.SelectedItem = null;
            retVal = comboBox;

        }
        else
        {
            switch (propDef.DataType)
            {
                case PropertyDefinition.PropertyDataType.String:
                    retVal = new TextBox
                    {
                        Dock = DockStyle.Fill
                    };

                    break;
                case PropertyDefinition.PropertyDataType.Numeric:
                    // Allows the full decimal range with six decimal places. Its Text, which
                    // becomes the rule's Value, therefore shows six decimals.
                    retVal = new NumericUpDown
                    {
                        Dock = DockStyle.Fill,
                        Minimum = decimal.MinValue,
                        Maximum = decimal.MaxValue,
                        DecimalPlaces = 6
                    };

                    break;
                case PropertyDefinition.PropertyDataType.Boolean:

                    // Not a drop-down list, so the user may also type text. Whatever the box shows
                    // becomes the rule's Value.
                    ComboBox comboBoxBool = new ComboBox
                    {
                        Dock = DockStyle.Fill
                    };
                    comboBoxBool.Items.AddRange(new object[] { true, false });
                    comboBoxBool.SelectedIndex = -1;
                    comboBoxBool.SelectedItem = null;
                    retVal = comboBoxBool;
                    break;
                case PropertyDefinition.PropertyDataType.DateTime:
                    retVal = new DateTimePicker
                    {
                        Dock = DockStyle.Fill
                    };

                    break;
                default:
                    // An unsupported data type throws. ComboBoxProperty_SelectedIndexChanged
                    // catches it and shows the message, leaving the old value control removed.
                    throw new NotImplementedException(string.Format(Localization.Resources.R.PropertyTypeUnknown, propDef.DataType, propDef.DisplayName));
            }
        }
        return retVal;
    }

    private void ComboBoxProperty_SelectedIndexChanged(object? sender, EventArgs e)
    {
        try
        {
            // The function combo is refilled first, so it already matches the new property even if
            // building the value control fails.
            FillComboBoxFunction();
            // The old value control is removed and disposed before the new one is built, so a
            // failure leaves the cell empty until another property is picked.
            this.tableLayoutPanel_Input.Controls.Remove(_control);
            _control.Dispose();
            // SelectedItem may be null when FillComboBoxProperty clears the list. The resulting
            // exception is caught and shown below.
            _control = GetInputControl((PropertyDefinition)this.comboBoxProperty.SelectedItem!);
            // Column 3, row 1 is the cell under the Value label, where the designer put the first
            // text box.
            this.tableLayoutPanel_Input.Controls.Add(_control, 3, 1);
        }
        catch (Exception ex)
        {
            ShowErrorMsgInApp(ex.Message, MethodBase.GetCurrentMethod());
        }
    }

    private void ComboBoxEntityClassId_SelectedIndexChanged(object? sender, EventArgs e)
    {
        // Chained refresh: a new class refills the property combo, which in turn resets the
        // function combo and the value control.
        FillComboBoxProperty();
    }

    private void Grid_ConditionRules_CellContentClick(object? sender, DataGridViewCellEventArgs e)
    {
        try
        {
            // The rule is found through the selected row. Full-row selection and MultiSelect false
            // leave at most one selected row.
            int index = GetSelectedIndex(grid_ConditionRules);

            if (e.ColumnIndex == 0 && index >= 0)
            {
                ConditionRule conditionRule = (ConditionRule)this.grid_ConditionRules.Rows[index].Tag!;

                //when checkbox is clicked, data source will not yet be true (1st time)
                bool boolValue = bool.Parse(this.grid_ConditionRules.Rows[index].Cells[this.col_checked.Index].Value.ToString()!);

                //first click (value at false) will trigger true
                if (boolValue)
                {
                    conditionRule.Checked = false;
                    this.grid_ConditionRules.Rows[e.RowIndex].Cells[this.col_checked.Index].Value = false;
                    this.grid_ConditionRules.Rows[e.RowIndex].DefaultCellStyle.BackColor = this.grid_ConditionRules.BackgroundColor;
                }
                else
                {
                    conditionRule.Checked = true;
                    this.grid_ConditionRules.Rows[e.RowIndex].Cells[this.col_checked.Index].Value = true;
                    // Active rows get the alternate colour and inactive rows the grid background,
                    // the same rule UpdateRow applies.
                    this.grid_ConditionRules.Rows[e.RowIndex].DefaultCellStyle.BackColor = AlternateColor();

                }
            }
        }
        catch (Exception ex)
        {
            ShowErrorMsgInApp(ex.Message, MethodBase.GetCurrentMethod());
        }
    }

    private void Grid_ConditionRules_CellMouseDoubleClick(object? sender, DataGridViewCellMouseEventArgs e)
    {
        //when checkbox is clicked, data source will not yet be true (1st time)
        bool boolValue = false;
        try
        {
            // Column 0 is left to CellContentClick, so a double click on the tick box is not
            // toggled here as well.
            if (e.RowIndex < 0 || e.ColumnIndex <= 0 || e.Button != MouseButtons.Left)
            {
                return; // Only handle left-clicks on an actual row
            }

            // Only for checkbox column
            if (this.grid_ConditionRules.Rows[e.RowIndex].Cells[this.col_checked.Index].EditedFormattedValue != null
                && this.grid_ConditionRules.Rows[e.RowIndex].Cells[this.col_checked.Index].EditedFormattedValue.Equals(true))
            {
                boolValue = true;
            }
            ConditionRule? conditionRule = this.grid_ConditionRules.Rows[e.RowIndex].Tag as ConditionRule;
            if (conditionRule == null)
            {
                return;
            }

            //first click (value at false) will trigger true
            if (!boolValue)
            {
                conditionRule.Checked = true;
                this.grid_ConditionRules.Rows[e.RowIndex].Cells[this.col_checked.Index].Value = true;
                this.grid_ConditionRules.Rows[e.RowIndex].DefaultCellStyle.BackColor = AlternateColor();
            }
            else
            {
                conditionRule.Checked = false;
                this.grid_ConditionRules.Rows[e.RowIndex].Cells[this.col_checked.Index].Value = false;
                this.grid_ConditionRules.Rows[e.RowIndex].DefaultCellStyle.BackColor = this.grid_ConditionRules.BackgroundColor;
            }
        }
        catch (Exception ex)
        {
            ShowErrorMsgInApp(ex.Message, MethodBase.GetCurrentMethod());
        }
    }

    private void Grid_ConditionRules_SelectionChanged(object? sender, EventArgs e)
    {
        try
        {
            int index = GetSelectedIndex(this.grid_ConditionRules);
            bool isSelected = index >= 0;
            // Edit, Delete and the move buttons only work on a selected row, so they are enabled
            // only while one exists.
            SetControlStateToRowIsSelected(isSelected);
        }
        catch (Exception ex)
        {
            ShowErrorMsgInApp(ex.Message, MethodBase.GetCurrentMethod());
        }
    }

    private void Grid_ConditionRules_MouseDown(object? sender, MouseEventArgs e)
    {
        ClearSelectionOnMouseDownBesideRows(this.grid_ConditionRules, e);
    }

    private void Grid_ConditionRules_Sorted(object? sender, EventArgs e)
    {
        // A click on the Active column header sorts the rows, so the rule list takes the rows'
        // order and row indexes keep matching list positions.
        _conditionRules = this.grid_ConditionRules.Rows.Cast<DataGridViewRow>().Select(r => (ConditionRule)r.Tag!).ToList();
    }

    private void Button_MoveDown_Click(object? sender, EventArgs e)
    {
        MoveUpDown(1);
    }

    private void Button_MoveUp_Click(object? sender, EventArgs e)
    {
        MoveUpDown(-1);
    }

    private void Button_AddRow_Click(object? sender, EventArgs e)
    {
        try
        {
            AddConditionRule();
            // Add leaves no row selected, yet the row buttons are enabled whenever the grid has
            // rows.
            SetControlStateToRowIsSelected(this.grid_ConditionRules.Rows.Count > 0);
        }
        catch (Exception ex)
        {
            ShowErrorMsgInApp(ex.Message, MethodBase.GetCurrentMethod());
        }
    }

    private void Button_EditRow_Click(object? sender, EventArgs e)
    {
        try
        {
            EditConditionRule();
            SetControlStateToRowIsSelected(this.grid_ConditionRules.Rows.Count > 0);
        }
        catch (Exception ex)
        {
            ShowErrorMsgInApp(ex.Message, MethodBase.GetCurrentMethod());
        }
    }

    private void Button_DeleteRow_Click(object? sender, EventArgs e)
    {
        try
        {
            DeleteConditionRule();
            SetControlStateToRowIsSelected(this.grid_ConditionRules.Rows.Count > 0);
        }
        catch (Exception ex)
        {
            ShowErrorMsgInApp(ex.Message, MethodBase.GetCurrentMethod());
        }
    }

    private void ConditionRulesControl_Load(object? sender, EventArgs e)
    {
        try
        {
            this.grid_ConditionRules?.ClearSelection();
            // Starts with no row selected and the row buttons disabled, even when saved rules were
            // loaded.
            SetControlStateToRowIsSelected(false);
        }
        catch (Exception ex)
        {
            ShowErrorMsgInApp(ex.Message, MethodBase.GetCurrentMethod());
        }
    }

    private void FillComboBoxEntityClassId()
    {
        try
        {
            this.comboBoxEntityClassId.Items.Clear();
            foreach (ClassIds classId in _dictionaryProperties.Keys)
            {
                this.comboBoxEntityClassId.Items.Add(classId);
            }
            // No class is preselected, so the property combo stays empty until the user picks one.
            comboBoxEntityClassId.SelectedIndex = -1;
            comboBoxEntityClassId.SelectedItem = null;
        }
        catch (Exception ex)
        {
            ShowErrorMsgInApp(ex.Message, MethodBase.GetCurrentMethod());
        }
    }

    private void FillComboBoxProperty()
    {
        try
        {
            this.comboBoxProperty.Items.Clear();
            // With no class selected, or a class missing from the dictionary, the property combo
            // stays empty.
            if (this.comboBoxEntityClassId.SelectedItem != null && _dictionaryProperties.TryGetValue((ClassIds)this.comboBoxEntityClassId.SelectedItem, out List<PropertyDefinition>? propDefs))
            {
                this.comboBoxProperty.Items.AddRange(propDefs.ToArray());
            }

            // Resetting the selection raises the property combo's change event, which empties the
            // function combo and swaps the value control.
            comboBoxProperty.SelectedIndex = -1;
            comboBoxProperty.SelectedItem = null;
        }
        catch (Exception ex)
        {
            ShowErrorMsgInApp(ex.Message, MethodBase.GetCurrentMethod());
        }
    }

    private void FillComboBoxFunction()
    {
        try
        {
            this.comboBoxFunction.Items.Clear();
            if (this.comboBoxProperty.SelectedItem != null)
            {
                PropertyDefinition propDef = (PropertyDefinition)this.comboBoxProperty.SelectedItem;
                // The combo gets its own copies of the entries, so the shared lists in the fields
                // are not changed.
                List<string> funcsForDataType = GetFuncsForDataType(propDef);
                this.comboBoxFunction.Items.AddRange([.. funcsForDataType]);
            }
            comboBoxFunction.SelectedIndex = -1;
            comboBoxFunction.SelectedItem = null;
        }
        catch (Exception ex)
        {
            ShowErrorMsgInApp(ex.Message, MethodBase.GetCurrentMethod());
        }
    }

    public sealed override void UpdateValuesBySaveConfig()
    {
        try
        {
            if (this._config == null)
            {
                return;
            }
            // The flag is restored even when the config has no rules.
            checkBox_atLeastOne.Checked = _config.AtLeastOne;

            if (_config.ConditionRules.CurrencyIsNullOrEmpty())
            {
                return;
            }

            // Each saved rule object is added to _conditionRules and gets a row, in saved order.
            this._config.ConditionRules.ForEach(AddConditionRuleAndRow);
            // Clears the selection that adding rows may leave, so the row buttons start out of
            // use.
            grid_ConditionRules.ClearSelection();
        }
        catch (Exception ex)
        {
            ShowErrorMsgInApp(ex.Message, MethodBase.GetCurrentMethod());
        }
    }

    public sealed override object GetValues()
    {
        ConditionRulesConfig config = new();
        try
        {
            config.AtLeastOne = this.checkBox_atLeastOne.Checked;
            if (_conditionRules.CurrencyIsNotNullNorEmpty())
            {
                // Rules keep the order of _conditionRules, as changed by moves and sorting.
                // Unticked rules are saved too, with Checked false.
                config.ConditionRules.AddRange(_conditionRules!);
            }
        }
        catch (Exception ex)
        {
            this.ShowErrorMsgInApp(ex.Message, MethodBase.GetCurrentMethod());
        }
        return config;
    }

    protected override void Dispose(bool disposing)
    {
        if (disposing && (components is not null))
        {
            components.Dispose();
        }
        base.Dispose(disposing);
    }

    private List<string> GetFuncsForDataType(PropertyDefinition propDef)
    {
        List<string> retVal = [];
        if (propDef.HasListValues)
        {
            // The shared field list is returned as it is, not a copy.
            retVal = _funcsForEnumerated;
        }
        else
        {
            switch (propDef.DataType)
            {
                case PropertyDefinition.PropertyDataType.String:
                    retVal = _funcsForString;
                    break;
                case PropertyDefinition.PropertyDataType.Numeric:
                    retVal = _funcsForNumeric;
                    break;
                case PropertyDefinition.PropertyDataType.Boolean:
                    retVal = _funcsForBoolean;
                    break;
                case PropertyDefinition.PropertyDataType.DateTime:
                    retVal = _funcsForDateTime;
                    break;
                default:
                    // Same message as GetInputControl for the same data types, so the function
                    // combo and the value control fail together.
                    throw new NotImplementedException(string.Format(Localization.Resources.R.PropertyTypeUnknown, propDef.DataType, propDef.DisplayName));
            }

        }
        return retVal;
    }

    private void AddConditionRule()
    {
        try
        {
            ConditionRule newConditionRule = GetCurrentConditionRule();

            // The row is created before the rule is added to the list, so a failure in
            // CreateNewDataRow leaves the list unchanged.
            CreateNewDataRow(newConditionRule);

            //add this created list to the existing list
            _conditionRules.Add(newConditionRule);
            this.grid_ConditionRules.Refresh();
        }
        catch (Exception ex)
        {
            ShowErrorMsgInApp(ex.Message, MethodBase.GetCurrentMethod());
        }
    }

    private ConditionRule GetCurrentConditionRule()
    {
        try
        {
            // New rules start ticked, so they are active until the user unticks them.
            ConditionRule conditionRule = new ConditionRule
            {
                Checked = true
            };

            UpdateConditionRule(conditionRule);
            return conditionRule;
        }
        catch (Exception ex)
        {
            this.ShowErrorMsgInApp(ex.Message, MethodBase.GetCurrentMethod());
            throw;
        }
    }

    private void CreateNewDataRow(ConditionRule conditionRule)
    {
        try
        {
            DataGridViewRow row = new()
            {
                Tag = conditionRule,
                Height = GetRowHeight()
            };
            row.CreateCells(this.grid_ConditionRules);
            UpdateRow(conditionRule, row);
            this.grid_ConditionRules.Rows.Add(row);
        }
        catch (Exception ex)
        {
            this.ShowErrorMsgInApp(ex.Message, MethodBase.GetCurrentMethod());
            throw;
        }
    }

    private void EditConditionRule()
    {
        try
        {
            int index = GetSelectedIndex(grid_ConditionRules);
            if (index < 0)
            {
                return;
            }

            ConditionRule conditionRule = (ConditionRule)this.grid_ConditionRules.Rows[index].Tag!;
            // The rule is changed in place. _conditionRules holds the same object, so it needs no
            // update.
            UpdateConditionRule(conditionRule);

            //within this table the rows has to be updated only
            UpdateRow(conditionRule, this.grid_ConditionRules.Rows[index]);
            this.grid_ConditionRules.Refresh();
        }
        catch (Exception ex)
        {
            this.ShowErrorMsgInApp(ex.Message, MethodBase.GetCurrentMethod());
            throw;
        }
    }

    private void UpdateConditionRule(ConditionRule conditionRule)
    {
        // Any of the three combos left empty makes this throw before the rule is changed (an empty
        // property combo at its DisplayName). The Add or Edit click handler then shows the error.
        string condition = this.comboBoxFunction.SelectedItem!.ToString();
        ClassIds entityClassId = (ClassIds)this.comboBoxEntityClassId.SelectedItem!;
        PropertyDefinition propDefEx = ((PropertyDefinition)(this.comboBoxProperty.SelectedItem!));
        // If this throws because a combo is empty, the selected rule keeps all its old values.
        conditionRule.DisplayName = propDefEx.DisplayName;
        conditionRule.EntityClassId = entityClassId;
        conditionRule.Condition = condition;

        // The rule stores only the control's text. For example, a date picker stores its shown
        // date text and the value combo stores the picked entry.
        conditionRule.Value = this._control.Text;
        conditionRule.PropDefId = propDefEx.Id;
        // DataType is stored as the enum name text, for example "String". A property with a value
        // list is stored as String, because it is offered the enumerated (string) functions.
        conditionRule.DataType = (propDefEx.HasListValues ? PropertyDefinition.PropertyDataType.String : propDefEx.DataType).ToString();
    }

    private void UpdateRow(ConditionRule conditionRule, DataGridViewRow row)
    {
        row.Cells[this.col_checked.Index].Value = conditionRule.Checked;
        row.Cells[this.col_displayName.Index].Value = conditionRule.DisplayName;
        row.Cells[this.col_class.Index].Value = conditionRule.EntityClassId;
        row.Cells[this.col_dataType.Index].Value = conditionRule.DataType;
        row.Cells[this.col_function.Index].Value = conditionRule.Condition;
        row.Cells[this.col_value.Index].Value = conditionRule.Value;

        // The background colour is White, set in InitializeComponent.
        row.DefaultCellStyle.BackColor = conditionRule.Checked ? this.AlternateColor() : this.grid_ConditionRules.BackgroundColor;
    }

    private void DeleteConditionRule()
    {
        try
        {
            int index = GetSelectedIndex(this.grid_ConditionRules);
            if (index < 0)
            {
                return;
            }

            //within this table the rows has to be updated only
            ConditionRule conditionRule = (ConditionRule)this.grid_ConditionRules.Rows[index].Tag!;
            // Removed by reference, so the rule goes out of the list at whatever position it holds
            // there.
            _conditionRules.Remove(conditionRule);

            this.grid_ConditionRules.Rows.RemoveAt(index);
            this.grid_ConditionRules.Refresh();
        }
        catch (Exception ex)
        {
            this.ShowErrorMsgInApp(ex.Message, MethodBase.GetCurrentMethod());
            throw;
        }
    }

    private void MoveUpDown(int direction)
    {
        try
        {
            // A negative index means no row is selected, and nothing is moved.
            int index = GetSelectedIndex(this.grid_ConditionRules);
            if (index < 0)
            {
                return;
            }

            ConditionRule conditionRuleMoveFromTo = (ConditionRule)this.grid_ConditionRules.Rows[index].Tag!;
            bool isValid = IsDirectionValid(this.grid_ConditionRules, direction);

            if (isValid)
            {
                MoveInList(conditionRuleMoveFromTo, index, direction);
            }
        }
        catch (Exception ex)
        {
            this.ShowErrorMsgInApp(ex.Message, MethodBase.GetCurrentMethod());
            throw;
        }
    }

    private void MoveInList(ConditionRule conditionRuleMoveFromTo, int index, int direction)
    {
        // Removing first shifts later items left, so index + direction is the target slot in both
        // directions. For example, with [A, B, C], moving B down gives [A, C] and then [A, C, B],
        // and moving B up gives [B, A, C].
        this._conditionRules.Remove(conditionRuleMoveFromTo);
        this._conditionRules.Insert(index + direction, conditionRuleMoveFromTo);
    }

    private void SetControlStateToRowIsSelected(bool state)
    {
        try
        {
            // Add is not touched here, so it stays usable with no row selected.
            this.button_MoveDown.Enabled = state;
            this.button_DeleteRow.Enabled = state;
            this.button_EditRow.Enabled = state;
            this.button_MoveUp.Enabled = state;
        }
        catch (Exception ex)
        {
            ShowErrorMsgInApp(ex.Message, MethodBase.GetCurrentMethod());
            throw;
        }
    }

    private void AddConditionRuleAndRow(ConditionRule conditionRule)
    {
        // The rule is added to the list before its row, the reverse of AddConditionRule.
        _conditionRules.Add(conditionRule);
        CreateNewDataRow(conditionRule);
    }

    private void InitializeComponent()
    {
        this.groupBox_AddEdit = new GroupBox();
        this.tableLayoutPanel_AddEdit = new TableLayoutPanel();
        this.tableLayoutPanel_Input = new TableLayoutPanel();
        this.label_property = new Label();
        this.label_function = new Label();
        this.label_value = new Label();
        this.comboBoxProperty = new ComboBox();
        this.comboBoxFunction = new ComboBox();
        this.m_textbox_Value = new TextBox();
        this.label_entityClassId = new Label();
        this.comboBoxEntityClassId = new ComboBox();
        this.panel_Grid = new Panel();
        this.grid_ConditionRules = new DataGridView();
        this.col_checked = new DataGridViewCheckBoxColumn();
        this.col_displayName = new DataGridViewTextBoxColumn();
        this.col_class = new DataGridViewTextBoxColumn();
        this.col_dataType = new DataGridViewTextBoxColumn();
        this.col_function = new DataGridViewTextBoxColumn();
        this.col_value = new DataGridViewTextBoxColumn();
        this.tableLayoutPanel_Buttons = new TableLayoutPanel();
        this.button_MoveDown = new Button();
        this.button_AddRow = new Button();
        this.button_EditRow = new Button();
        this.button_DeleteRow = new Button();
        this.button_MoveUp = new Button();
        this.tableLayoutPanel_Main = new TableLayoutPanel();
        this.checkBox_atLeastOne = new CheckBox();
        this.groupBox_AddEdit.SuspendLayout();
        this.tableLayoutPanel_AddEdit.SuspendLayout();
        this.tableLayoutPanel_Input.SuspendLayout();
        this.panel_Grid.SuspendLayout();
        ((ISupportInitialize)this.grid_ConditionRules).BeginInit();
        this.tableLayoutPanel_Buttons.SuspendLayout();
        this.tableLayoutPanel_Main.SuspendLayout();
        this.SuspendLayout();
        // 
        // groupBox_AddEdit
        // 
        this.groupBox_AddEdit.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
        this.groupBox_AddEdit.Controls.Add(this.tableLayoutPanel_AddEdit);
        this.groupBox_AddEdit.Location = new Point(2, 2);
        this.groupBox_AddEdit.Margin = new Padding(2);
        this.groupBox_AddEdit.Name = "groupBox_AddEdit";
        this.groupBox_AddEdit.Padding = new Padding(2);
        this.groupBox_AddEdit.Size = new Size(495, 222);
        this.groupBox_AddEdit.TabIndex = 1;
        this.groupBox_AddEdit.TabStop = false;
        this.groupBox_AddEdit.Text = "Condition rules";
        // 
        // tableLayoutPanel_AddEdit
        // 
        this.tableLayoutPanel_AddEdit.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
        this.tableLayoutPanel_AddEdit.ColumnCount = 1;
        this.tableLayoutPanel_AddEdit.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100F));
        this.tableLayoutPanel_AddEdit.Controls.Add(this.tableLayoutPanel_Input, 0, 0);
        this.tableLayoutPanel_AddEdit.Controls.Add(this.panel_Grid, 0, 2);
        this.tableLayoutPanel_AddEdit.Controls.Add(this.tableLayoutPanel_Buttons, 0, 1);
        this.tableLayoutPanel_AddEdit.Location = new Point(7, 17);
        this.tableLayoutPanel_AddEdit.Margin = new Padding(2);
        this.tableLayoutPanel_AddEdit.Name = "tableLayoutPanel_AddEdit";
        this.tableLayoutPanel_AddEdit.RowCount = 3;
        this.tableLayoutPanel_AddEdit.RowStyles.Add(new RowStyle(SizeType.Absolute, 54F));
        this.tableLayoutPanel_AddEdit.RowStyles.Add(new RowStyle(SizeType.Absolute, 42F));
        this.tableLayoutPanel_AddEdit.RowStyles.Add(new RowStyle(SizeType.Absolute, 61F));
        this.tableLayoutPanel_AddEdit.Size = new Size(483, 201);
        this.tableLayoutPanel_AddEdit.TabIndex = 0;
        // 
        // tableLayoutPanel_Input
        // 
        this.tableLayoutPanel_Input.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
        this.tableLayoutPanel_Input.ColumnCount = 4;
        this.tableLayoutPanel_Input.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 25F));
        this.tableLayoutPanel_Input.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 25F));
        this.tableLayoutPanel_Input.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 25F));
        this.tableLayoutPanel_Input.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 25F));
        this.tableLayoutPanel_Input.Controls.Add(this.label_property, 1, 0);
        this.tableLayoutPanel_Input.Controls.Add(this.label_function, 2, 0);
        this.tableLayoutPanel_Input.Controls.Add(this.label_value, 3, 0);
        this.tableLayoutPanel_Input.Controls.Add(this.comboBoxProperty, 1, 1);
        this.tableLayoutPanel_Input.Controls.Add(this.comboBoxFunction, 2, 1);
        this.tableLayoutPanel_Input.Controls.Add(this.m_textbox_Value, 3, 1);
        this.tableLayoutPanel_Input.Controls.Add(this.label_entityClassId, 0, 0);
        this.tableLayoutPanel_Input.Controls.Add(this.comboBoxEntityClassId, 0, 1);
        this.tableLayoutPanel_Input.Location = new Point(2, 2);
        this.tableLayoutPanel_Input.Margin = new Padding(2);
        this.tableLayoutPanel_Input.Name = "tableLayoutPanel_Input";
        this.tableLayoutPanel_Input.RowCount = 2;
        this.tableLayoutPanel_Input.RowStyles.Add(new RowStyle(SizeType.Absolute, 20F));
        this.tableLayoutPanel_Input.RowStyles.Add(new RowStyle());
        this.tableLayoutPanel_Input.Size = new Size(479, 50);
        this.tableLayoutPanel_Input.TabIndex = 0;
        // 
        // label_property
        // 
        this.label_property.AutoSize = true;
        this.label_property.Location = new Point(121, 2);
        this.label_property.Margin = new Padding(2, 2, 2, 0);
        this.label_property.Name = "label_property";
        this.label_property.Size = new Size(46, 13);
        this.label_property.TabIndex = 0;
        this.label_property.Text = "Property";
        // 
        // label_function
        // 
        this.label_function.AutoSize = true;
        this.label_function.Location = new Point(240, 2);
        this.label_function.Margin = new Padding(2, 2, 2, 0);
        this.label_function.Name = "label_function";
        this.label_function.Size = new Size(51, 13);
        this.label_function.TabIndex = 1;
        this.label_function.Text = "Function";
        // 
        // label_value
        // 
        this.label_value.AutoSize = true;
        this.label_value.Location = new Point(359, 2);
        this.label_value.Margin = new Padding(2, 2, 2, 0);
        this.label_value.Name = "label_value";
        this.label_value.Size = new Size(34, 13);
        this.label_value.TabIndex = 2;
        this.label_value.Text = "Value";
        // 
        // comboBoxProperty
        // 
        this.comboBoxProperty.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
        this.comboBoxProperty.DropDownStyle = ComboBoxStyle.DropDownList;
        this.comboBoxProperty.FormattingEnabled = true;
        this.comboBoxProperty.Location = new Point(121, 22);
        this.comboBoxProperty.Margin = new Padding(2);
        this.comboBoxProperty.MaxDropDownItems = 15;
        this.comboBoxProperty.Name = "comboBoxProperty";
        this.comboBoxProperty.Size = new Size(115, 21);
        this.comboBoxProperty.Sorted = true;
        this.comboBoxProperty.TabIndex = 4;
        this.comboBoxProperty.SelectedIndexChanged += new EventHandler(this.ComboBoxProperty_SelectedIndexChanged);
        // 
        // comboBoxFunction
        // 
        this.comboBoxFunction.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
        this.comboBoxFunction.DropDownStyle = ComboBoxStyle.DropDownList;
        this.comboBoxFunction.FormattingEnabled = true;
        this.comboBoxFunction.Location = new Point(240, 22);
        this.comboBoxFunction.Margin = new Padding(2);
        this.comboBoxFunction.MaxDropDownItems = 10;
        this.comboBoxFunction.Name = "comboBoxFunction";
        this.comboBoxFunction.Size = new Size(115, 21);
        this.comboBoxFunction.TabIndex = 5;
        // 
        // m_textbox_Value
        // 
        this.m_textbox_Value.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
        this.m_textbox_Value.Location = new Point(359, 22);
        this.m_textbox_Value.Margin = new Padding(2);
        this.m_textbox_Value.Name = "m_textbox_Value";
        this.m_textbox_Value.Size = new Size(118, 20);
        this.m_textbox_Value.TabIndex = 6;
        // 
        // label_entityClassId
        // 
        this.label_entityClassId.AutoSize = true;
        this.label_entityClassId.Location = new Point(2, 2);
        this.label_entityClassId.Margin = new Padding(2, 2, 2, 0);
        this.label_entityClassId.Name = "label_entityClassId";
        this.label_entityClassId.Size = new Size(61, 13);
        this.label_entityClassId.TabIndex = 6;
        this.label_entityClassId.Text = "Entity class";
        // 
        // comboBoxEntityClassId
        // 
        this.comboBoxEntityClassId.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
        this.comboBoxEntityClassId.DropDownStyle = ComboBoxStyle.DropDownList;
        this.comboBoxEntityClassId.FormattingEnabled = true;
        this.comboBoxEntityClassId.Location = new Point(2, 22);
        this.comboBoxEntityClassId.Margin = new Padding(2);
        this.comboBoxEntityClassId.MaxDropDownItems = 15;
        this.comboBoxEntityClassId.Name = "comboBoxEntityClassId";
        this.comboBoxEntityClassId.Size = new Size(115, 21);
        this.comboBoxEntityClassId.Sorted = true;
        this.comboBoxEntityClassId.TabIndex = 3;
        this.comboBoxEntityClassId.SelectedIndexChanged += new EventHandler(this.ComboBoxEntityClassId_SelectedIndexChanged);
        // 
        // panel_Grid
        // 
        this.panel_Grid.Controls.Add(this.grid_ConditionRules);
        this.panel_Grid.Dock = DockStyle.Fill;
        this.panel_Grid.Location = new Point(2, 98);
        this.panel_Grid.Margin = new Padding(2);
        this.panel_Grid.Name = "panel_Grid";
        this.panel_Grid.Size = new Size(479, 101);
        this.panel_Grid.TabIndex = 1;
        // 
        // grid_ConditionRules
        // 
        this.grid_ConditionRules.AllowUserToAddRows = false;
        this.grid_ConditionRules.AllowUserToDeleteRows = false;
        this.grid_ConditionRules.AllowUserToResizeRows = false;
        this.grid_ConditionRules.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
        this.grid_ConditionRules.AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.Fill;
        this.grid_ConditionRules.BackgroundColor = Color.White;
        this.grid_ConditionRules.ColumnHeadersHeightSizeMode = DataGridViewColumnHeadersHeightSizeMode.AutoSize;
        this.grid_ConditionRules.Columns.AddRange(new DataGridViewColumn[] { this.col_checked, this.col_displayName, this.col_class, this.col_dataType, this.col_function, this.col_value });
        this.grid_ConditionRules.Location = new Point(0, 1);
        this.grid_ConditionRules.MultiSelect = false;
        this.grid_ConditionRules.Name = "grid_ConditionRules";
        this.grid_ConditionRules.RowHeadersVisible = false;
        this.grid_ConditionRules.SelectionMode = DataGridViewSelectionMode.FullRowSelect;
        this.grid_ConditionRules.ShowCellErrors = false;
        this.grid_ConditionRules.ShowCellToolTips = false;
        this.grid_ConditionRules.ShowEditingIcon = false;
        this.grid_ConditionRules.ShowRowErrors = false;
        this.grid_ConditionRules.Size = new Size(475, 97);
        this.grid_ConditionRules.TabIndex = 0;
        this.grid_ConditionRules.CellContentClick += new DataGridViewCellEventHandler(this.Grid_ConditionRules_CellContentClick);
        this.grid_ConditionRules.CellMouseDoubleClick += new DataGridViewCellMouseEventHandler(this.Grid_ConditionRules_CellMouseDoubleClick);
        this.grid_ConditionRules.SelectionChanged += new EventHandler(this.Grid_ConditionRules_SelectionChanged);
        this.grid_ConditionRules.MouseDown += new MouseEventHandler(this.Grid_ConditionRules_MouseDown);
        this.grid_ConditionRules.Sorted += new EventHandler(this.Grid_ConditionRules_Sorted);
        // 
        // col_checked
        // 
        this.col_checked.FillWeight = 20F;
        this.col_checked.HeaderText = "Active";
        this.col_checked.Name = "col_checked";
        this.col_checked.Resizable = DataGridViewTriState.True;
        this.col_checked.SortMode = DataGridViewColumnSortMode.Automatic;
        // 
        // col_displayName
        // 
        this.col_displayName.HeaderText = "Property";
        this.col_displayName.Name = "col_displayName";
        this.col_displayName.ReadOnly = true;
        // 
        // col_class
        // 
        this.col_class.HeaderText = "Class";
        this.col_class.Name = "col_class";
        this.col_class.ReadOnly = true;
        // 
        // col_dataType
        // 
        this.col_dataType.HeaderText = "Data type";
        this.col_dataType.Name = "col_dataType";
        this.col_dataType.ReadOnly = true;
        // 
        // col_function
        // 
        this.col_function.HeaderText = "Function";
        this.col_function.Name = "col_function";
        this.col_function.ReadOnly = true;
        // 
        // col_value
        // 
        this.col_value.HeaderText = "Value";
        this.col_value.Name = "col_value";
        this.col_value.ReadOnly = true;
        // 
        // tableLayoutPanel_Buttons
        // 
        this.tableLayoutPanel_Buttons.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
        this.tableLayoutPanel_Buttons.ColumnCount = 6;
        this.tableLayoutPanel_Buttons.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100F));
        this.tableLayoutPanel_Buttons.ColumnStyles.Add(new ColumnStyle());
        this.tableLayoutPanel_Buttons.ColumnStyles.Add(new ColumnStyle());
        this.tableLayoutPanel_Buttons.ColumnStyles.Add(new ColumnStyle());
        this.tableLayoutPanel_Buttons.ColumnStyles.Add(new ColumnStyle());
        this.tableLayoutPanel_Buttons.ColumnStyles.Add(new ColumnStyle());
        this.tableLayoutPanel_Buttons.Controls.Add(this.button_MoveDown, 4, 0);
        this.tableLayoutPanel_Buttons.Controls.Add(this.button_AddRow, 1, 0);
        this.tableLayoutPanel_Buttons.Controls.Add(this.button_EditRow, 2, 0);
        this.tableLayoutPanel_Buttons.Controls.Add(this.button_DeleteRow, 3, 0);
        this.tableLayoutPanel_Buttons.Controls.Add(this.button_MoveUp, 5, 0);
        this.tableLayoutPanel_Buttons.Controls.Add(this.checkBox_atLeastOne, 0, 0);
        this.tableLayoutPanel_Buttons.Location = new Point(2, 56);
        this.tableLayoutPanel_Buttons.Margin = new Padding(2);
        this.tableLayoutPanel_Buttons.Name = "tableLayoutPanel_Buttons";
        this.tableLayoutPanel_Buttons.RowCount = 1;
        this.tableLayoutPanel_Buttons.RowStyles.Add(new RowStyle(SizeType.Percent, 100F));
        this.tableLayoutPanel_Buttons.Size = new Size(479, 38);
        this.tableLayoutPanel_Buttons.TabIndex = 2;
        // 
        // button_MoveDown
        // 
        this.button_MoveDown.Image = Properties.Resources.ArrowDown;
        this.button_MoveDown.Location = new Point(409, 2);
        this.button_MoveDown.Margin = new Padding(2);
        this.button_MoveDown.Name = "button_MoveDown";
        this.button_MoveDown.Size = new Size(32, 32);
        this.button_MoveDown.TabIndex = 3;
        this.button_MoveDown.UseVisualStyleBackColor = true;
        this.button_MoveDown.Click += new EventHandler(this.Button_MoveDown_Click);
        // 
        // button_AddRow
        // 
        this.button_AddRow.Image = Properties.Resources.RowAdd;
        this.button_AddRow.Location = new Point(301, 2);
        this.button_AddRow.Margin = new Padding(2);
        this.button_AddRow.Name = "button_AddRow";
        this.button_AddRow.Size = new Size(32, 32);
        this.button_AddRow.TabIndex = 0;
        this.button_AddRow.UseVisualStyleBackColor = true;
        this.button_AddRow.Click += new EventHandler(this.Button_AddRow_Click);
        // 
        // button_EditRow
        // 
        this.button_EditRow.Image = Properties.Resources.RowReplace;
        this.button_EditRow.Location = new Point(337, 2);
        this.button_EditRow.Margin = new Padding(2);
        this.button_EditRow.Name = "button_EditRow";
        this.button_EditRow.Size = new Size(32, 32);
        this.button_EditRow.TabIndex = 1;
        this.button_EditRow.UseVisualStyleBackColor = true;
        this.button_EditRow.Click += new EventHandler(this.Button_EditRow_Click);
        // 
        // button_DeleteRow
        // 
        this.button_DeleteRow.Image = Properties.Resources.RowRemove;
        this.button_DeleteRow.Location = new Point(373, 2);
        this.button_DeleteRow.Margin = new Padding(2);
        this.button_DeleteRow.Name = "button_DeleteRow";
        this.button_DeleteRow.Size = new Size(32, 32);
        this.button_DeleteRow.TabIndex = 2;
        this.button_DeleteRow.UseVisualStyleBackColor = true;
        this.button_DeleteRow.Click += new EventHandler(this.Button_DeleteRow_Click);
        // 
        // button_MoveUp
        // 
        this.button_MoveUp.Image = Properties.Resources.ArrowUp;
        this.button_MoveUp.Location = new Point(445, 2);
        this.button_MoveUp.Margin = new Padding(2);
        this.button_MoveUp.Name = "button_MoveUp";
        this.button_MoveUp.Size = new Size(32, 32);
        this.button_MoveUp.TabIndex = 4;
        this.button_MoveUp.UseVisualStyleBackColor = true;
        this.button_MoveUp.Click += new EventHandler(this.Button_MoveUp_Click);
        // 
        // tableLayoutPanel_Main
        // 
        this.tableLayoutPanel_Main.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
        this.tableLayoutPanel_Main.ColumnCount = 1;
        this.tableLayoutPanel_Main.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100F));
        this.tableLayoutPanel_Main.Controls.Add(this.groupBox_AddEdit, 0, 0);
        this.tableLayoutPanel_Main.Location = new Point(6, 6);
        this.tableLayoutPanel_Main.Margin = new Padding(2);
        this.tableLayoutPanel_Main.Name = "tableLayoutPanel_Main";
        this.tableLayoutPanel_Main.RowCount = 1;
        this.tableLayoutPanel_Main.RowStyles.Add(new RowStyle(SizeType.Percent, 100F));
        this.tableLayoutPanel_Main.Size = new Size(499, 226);
        this.tableLayoutPanel_Main.TabIndex = 2;
        // 
        // checkBox_atLeastOne
        // 
        this.checkBox_atLeastOne.AutoSize = true;
        this.checkBox_atLeastOne.Dock = DockStyle.Bottom;
        this.checkBox_atLeastOne.Location = new Point(3, 18);
        this.checkBox_atLeastOne.Name = "checkBox_atLeastOne";
        this.checkBox_atLeastOne.Size = new Size(293, 17);
        this.checkBox_atLeastOne.TabIndex = 5;
        this.checkBox_atLeastOne.Text = "At least one rule must match";
        this.checkBox_atLeastOne.UseVisualStyleBackColor = true;
        // 
        // ConditionRulesControl
        // 
        this.AutoScaleDimensions = new SizeF(96F, 96F);
        this.AutoScaleMode = AutoScaleMode.Dpi;
        this.Controls.Add(this.tableLayoutPanel_Main);
        this.Margin = new Padding(4);
        this.Name = "ConditionRulesControl";
        this.Padding = new Padding(4);
        this.Size = new Size(512, 239);
        this.Load += new EventHandler(this.ConditionRulesControl_Load);
        this.groupBox_AddEdit.ResumeLayout(false);
        this.tableLayoutPanel_AddEdit.ResumeLayout(false);
        this.tableLayoutPanel_Input.ResumeLayout(false);
        this.tableLayoutPanel_Input.PerformLayout();
        this.panel_Grid.ResumeLayout(false);
        ((ISupportInitialize)this.grid_ConditionRules).EndInit();
        this.tableLayoutPanel_Buttons.ResumeLayout(false);
        this.tableLayoutPanel_Buttons.PerformLayout();
        this.tableLayoutPanel_Main.ResumeLayout(false);
        this.ResumeLayout(false);
    }
}
