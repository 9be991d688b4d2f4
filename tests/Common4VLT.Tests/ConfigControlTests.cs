/*
 * Drives the two rule-editing controls the way a user would, then checks the configuration each
 * returns from GetValues. The tests use their private combo boxes, buttons and grid handlers,
 * reached by name through the F and Call reflection helpers. Each control is hosted in a shown
 * form so its handles and grid rows exist before anything is read. The condition test also checks
 * the produced rules with ConditionMaster against one folder's property values on an in-memory
 * server.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Autodesk.Connectivity.WebServicesTools;
using Autodesk.DataManagement.Client.Framework.Vault.Currency.Properties;
using Ixsato.EVVETIA.Common4VLT;
using Ixsato.EVVETIA.Common4VLT.ConfigControls;
using Xunit;
using static Ixsato.EVVETIA.Common4VLT.Enums;
using Folder = Autodesk.DataManagement.Client.Framework.Vault.Currency.Entities.Folder;
using T = Autodesk.DataManagement.Client.Framework.Vault.Currency.Properties.PropertyDefinition.PropertyDataType;

namespace Common4VLT.Tests
{
    public class ConfigControlTests
    {
        /// <summary>
        /// Reads a private instance field by its exact name and casts it to T2. If the field is
        /// renamed, GetField returns null and the call fails with NullReferenceException, so these
        /// strings must match the control's field names.
        /// </summary>
        static T2 F<T2>(object o, string name) => (T2)o.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(o);
        /// <summary>
        /// Invokes a private instance event handler the way the grid event would. An exception
        /// thrown inside the handler reaches the test wrapped in TargetInvocationException.
        /// </summary>
        static void Call(object o, string name, params object[] args) => o.GetType().GetMethod(name, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(o, args);

        /// <summary>
        /// Shows the control in a form and pumps pending messages, so creation and load handlers
        /// have run and the grid is filled before the test reads it.
        /// </summary>
        static Form Show(Control control)
        {
            var form = new Form();
            form.Controls.Add(control);
            form.Show();
            Application.DoEvents();
            return form;
        }

        /// <summary>
        /// Clears the selection first, so exactly the given row is selected when the next button is
        /// pressed.
        /// </summary>
        static void Select(DataGridView grid, int row)
        {
            grid.ClearSelection();
            grid.Rows[row].Selected = true;
        }

        [Fact]
        public void ConditionRulesControlAddsEditsMovesSwitchesAndDeletesRules()
        {
            var server = new VaultServer();
            var cn = TestServer.Connect(server);
            var folder = new Folder(cn, FolderMaster.FolderAvailable(cn, "$/A"));
            var text = server.AddPropertyDefinition("Text", T.String, new[] { "FLDR" });
            var flag = server.AddPropertyDefinition("Flag", T.Boolean, new[] { "FLDR" });
            var due = server.AddPropertyDefinition("Due", T.DateTime, new[] { "FLDR" });
            var weight = server.AddPropertyDefinition("Weight", T.Numeric, new[] { "FLDR" });
            var grade = server.AddPropertyDefinition("Grade", T.Numeric, new[] { "FLDR" });
            grade.ValueList.Add(new PropertyDefinition.EnumeratedValue(5.0));
            // These values satisfy every rule added below except Text IsEqual x: "abc" contains
            // "b", the flag is true, the date is today, 250.7 is greater than 250.5 and Grade is
            // 5.
            server.SetPropertyValue("FLDR", folder.Id, text.Id, "abc");
            server.SetPropertyValue("FLDR", folder.Id, flag.Id, true);
            server.SetPropertyValue("FLDR", folder.Id, due.Id, DateTime.Today);
            server.SetPropertyValue("FLDR", folder.Id, weight.Id, 250.7);
            server.SetPropertyValue("FLDR", folder.Id, grade.Id, 5.0);
            var saved = new ConditionRulesConfig { AtLeastOne = true, ConditionRules = { ConditionTests.Rule(ClassIds.FLDR, text, "Contains", "b") } };
            // The FLDR class offers all five properties, while FILE offers only Text.
            var control = new ConditionRulesControl(new Dictionary<ClassIds, List<PropertyDefinition>> { [ClassIds.FLDR] = new List<PropertyDefinition> { text, flag, due, weight, grade }, [ClassIds.FILE] = new List<PropertyDefinition> { text } }, saved);
            using var form = Show(control);
            var grid = F<DataGridView>(control, "grid_ConditionRules");
            // Column 5 shows the value of the saved rule.
            Assert.Equal("b", grid.Rows[0].Cells[5].Value);

            // Fills in the class, property, function and value, then presses Add. The value editor
            // is read from _control after the property is chosen, because its type depends on it:
            // a combo box for Boolean, a date picker for DateTime, a numeric spinner for Numeric,
            // and a combo box again for Numeric with a value list.
            void Add(PropertyDefinition def, string function, Action<Control> setValue)
            {
                F<ComboBox>(control, "comboBoxEntityClassId").SelectedItem = ClassIds.FLDR;
                F<ComboBox>(control, "comboBoxProperty").SelectedItem = def;
                F<ComboBox>(control, "comboBoxFunction").SelectedItem = function;
                setValue(F<Control>(control, "_control"));
                F<Button>(control, "button_AddRow").PerformClick();
            }
            Add(flag, "Is", c => ((ComboBox)c).SelectedItem = true);
            Add(due, "Is", c => ((DateTimePicker)c).Value = DateTime.Today);
            Add(weight, "GreaterThan", c => ((NumericUpDown)c).Value = 250.5m);
            Add(grade, "IsEqual", c => ((ComboBox)c).SelectedItem = "5");
            Add(text, "IsEqual", c => c.Text = "x");
            // The rules come back in grid order, with the saved Contains rule first and then the
            // five added rules.
            var config = (ConditionRulesConfig)control.GetValues();
            Assert.True(config.AtLeastOne);
            Assert.Equal(new[] { "Text", "Flag", "Due", "Weight", "Grade", "Text" }, config.ConditionRules.Select(r => r.DisplayName));
            // The x rule is left out because "abc" is not equal to "x"; the test expects the other
            // five to hold for the folder.
            Assert.True(ConditionMaster.EntityMatchesConditions(cn, folder, config.ConditionRules.Where(r => r.Value != "x").ToList()));

            // Row 5 becomes Text IsNotEqual x, and Move Up swaps it with Grade. Then the saved
            // Contains rule at row 0 is deleted, and clicking the check cell of the new row 0
            // unchecks Flag. The result is Flag, Due, Weight, Text, Grade.
            Select(grid, 5);
            F<ComboBox>(control, "comboBoxFunction").SelectedItem = "IsNotEqual";
            F<Button>(control, "button_EditRow").PerformClick();
            F<Button>(control, "button_MoveUp").PerformClick();
            Select(grid, 0);
            F<Button>(control, "button_DeleteRow").PerformClick();
            Select(grid, 0);
            Call(control, "Grid_ConditionRules_CellContentClick", grid, new DataGridViewCellEventArgs(0, 0));
            config = (ConditionRulesConfig)control.GetValues();
            Assert.Equal(new[] { "Flag", "Due", "Weight", "Text", "Grade" }, config.ConditionRules.Select(r => r.DisplayName));
            Assert.Equal("IsNotEqual", config.ConditionRules[3].Condition);
            Assert.False(config.ConditionRules[0].Checked);
            // Every rule now holds, because "abc" differs from "x".
            Assert.True(ConditionMaster.EntityMatchesConditions(cn, folder, config.ConditionRules));

            // After a descending sort, GetValues follows the displayed row order, and each row's
            // Tag is its ConditionRule object.
            grid.Sort(grid.Columns[0], ListSortDirection.Descending);
            Assert.Equal(grid.Rows.Cast<DataGridViewRow>().Select(r => r.Tag), ((ConditionRulesConfig)control.GetValues()).ConditionRules);
            // Pressing Edit below may open a modal dialog. This timer closes any modal form every
            // 50 ms, so PerformClick returns and the test can go on.
            using var closer = new Timer { Interval = 50, Enabled = true };
            closer.Tick += (s, e) => Application.OpenForms.Cast<Form>().Where(f => f.Modal).ToList().ForEach(f => f.Close());
            Select(grid, 0);
            F<ComboBox>(control, "comboBoxEntityClassId").SelectedItem = ClassIds.FILE;
            F<Button>(control, "button_EditRow").PerformClick();
            // Switching the class to FILE and pressing Edit is expected to leave the rule
            // unchanged; it keeps FLDR.
            Assert.Equal(ClassIds.FLDR, ((ConditionRule)grid.Rows[0].Tag).EntityClassId);
        }

        [Fact]
        public void CategoryRulesControlChecksFiltersAndGivesTheCheckedRules()
        {
            var server = new VaultServer();
            // Two FILE categories and one ITEM category, so the class filter lists each class once
            // after the all-categories entry.
            var cats = new[] { server.AddCategory("FILE", "Part"), server.AddCategory("FILE", "Drawing"), server.AddCategory("ITEM", "Purchased") };
            // Only the Drawing category starts checked.
            var saved = new CategoryRulesConfig { CategoryRules = new List<CategoryRule> { new CategoryRule { CategoryId = cats[1].ID, Checked = true } } };
            var control = new CategoryRulesControl(cats.ToList(), saved);
            using var form = Show(control);
            var grid = F<DataGridView>(control, "dataGridViewCategories");
            // Returns the ids of the checked categories in category list order, read through
            // GetValues.
            Func<long[]> checkedIds = () => ((CategoryRulesConfig)control.GetValues()).CategoryRules.Select(r => r.CategoryId).ToArray();
            Assert.Equal(new[] { cats[1].ID }, checkedIds());

            var filter = F<ComboBox>(control, "comboBoxClassFilter");
            Assert.Equal(new object[] { "(All categories)", "FILE", "ITEM" }, filter.Items.Cast<object>());
            // Filtering to ITEM leaves a single row, whose column 1 holds the category name.
            filter.SelectedItem = "ITEM";
            Assert.Equal("Purchased", grid.Rows.Cast<DataGridViewRow>().Single().Cells[1].Value);
            // Clicking the check cell of that row checks Purchased, which then follows Drawing in
            // list order.
            Call(control, "dataGridViewCategories_CellContentClick", grid, new DataGridViewCellEventArgs(0, 0));
            Assert.Equal(new[] { cats[1].ID, cats[2].ID }, checkedIds());

            // Index 0 is the all-categories entry, so all three rows are back.
            filter.SelectedIndex = 0;
            Assert.Equal(3, grid.Rows.Count);
            // Select all and deselect all act on every category, not only on those a filter shows.
            F<ToolStripMenuItem>(control, "menuSelectAll").PerformClick();
            Assert.Equal(cats.Select(c => c.ID), checkedIds());
            F<ToolStripMenuItem>(control, "menuDeselectAll").PerformClick();
            Assert.Empty(checkedIds());
            // The test expects select all to still check every category after
            // UpdateValuesBySaveConfig.
            control.UpdateValuesBySaveConfig();
            F<ToolStripMenuItem>(control, "menuSelectAll").PerformClick();
            Assert.Equal(cats.Select(c => c.ID), checkedIds());
        }
    }
}
