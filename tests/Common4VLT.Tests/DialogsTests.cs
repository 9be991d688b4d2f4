/*
 * Opens the library's dialogs, fills their controls and clicks their buttons as a user would, then
 * checks captions, colours, return values and the files, folders and clipboard text they produce.
 * A modal dialog blocks the test thread, so WhenShown arms a timer before the call that opens one
 * and acts on the dialog from inside its message loop. A dialog opened from within another dialog
 * is handled by arming a further WhenShown inside the handler. All flattens a form's control tree
 * so controls can be found by type or name. Dialogs that need a vault run against an in-memory
 * server from TestServer.Connect.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Ixsato.EVVETIA.Common4VLT;
using Ixsato.EVVETIA.Common4VLT.Forms;
using Ixsato.EVVETIA.Common4VLT.Properties;
using Autodesk.Connectivity.Explorer.Extensibility;
using Ws = Autodesk.Connectivity.WebServices;
using Autodesk.Connectivity.WebServicesTools;
using Autodesk.DataManagement.Client.Framework.Vault.Currency.Connections;
using Ent = Autodesk.DataManagement.Client.Framework.Vault.Currency.Entities;
using Xunit;
using UF = Ixsato.EVVETIA.Common4VLT.Utilities.Forms;
using VT = Ixsato.EVVETIA.Common4VLT.VaultTools;

[assembly: AssemblyDescription("Tests of the common library")]
[assembly: AssemblyCopyright("(c) Test")]
// Forms of all test classes share one X display and Application.OpenForms: the classes run one after another.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Common4VLT.Tests
{
    /// <summary>The dialogs, shown and driven as a user drives them.</summary>
    public class DialogsTests
    {
        /// <summary>Runs act on the next visible form of type T, e.g. inside a modal ShowDialog.</summary>
        internal static void WhenShown<T>(Action<T> act, Func<T, bool> which = null) where T : Form
        {
            // A Windows Forms timer ticks on the UI thread. It keeps ticking inside a modal
            // ShowDialog's message loop, so it can reach a dialog that is blocking the caller.
            var timer = new Timer { Interval = 50 };
            timer.Tick += (s, e) =>
            {
                // Without a filter, any visible form of type T matches, including a form the test
                // is already showing. Callers therefore pass which to pick the intended form.
                var form = Application.OpenForms.OfType<T>().FirstOrDefault(f => f.Visible && (which == null || which(f)));
                if (form == null) return;
                // The timer is disposed before act runs. act may itself open a modal dialog, and a
                // live timer would then find this form again and act twice.
                timer.Dispose();
                act(form);
            };
            // The timer must be armed before the call that opens the dialog, because that call
            // does not return until the dialog closes.
            timer.Start();
        }

        static T Shown<T>(T form) where T : Form
        {
            // Shows the form non-modally and pumps messages, so Load and layout have run before
            // controls are inspected.
            form.Show();
            Application.DoEvents();
            return form;
        }

        /// <summary>
        /// Lists every nested control depth-first, each parent before its children.
        /// </summary>
        static IEnumerable<Control> All(Control c) => c.Controls.Cast<Control>().SelectMany(x => new[] { x }.Concat(All(x)));

        [Fact]
        public void AboutBoxShowsTheProductAssembly()
        {
            var product = typeof(DialogsTests).Assembly;
            using (var box = Shown(new AboutBox(product, "http://help.example")))
            {
                var texts = All(box).OfType<Label>().Select(l => l.Text).ToList();
                Assert.All(new[] { "Common4VLT.Tests", "Tests of the common library", "(c) Test", "Common4VLT.Tests.dll" }, t => Assert.Contains(t, texts));
                Assert.Contains(All(box).OfType<LinkLabel>(), l => l.Text.Length > 0);
                Assert.Equal(Resources.About_TitleTextDefault, box.Text);
                // Passing a help link shows the Help button; the second box, built without one,
                // hides it.
                Assert.True(All(box).Single(c => c.Name == "btnHelp").Visible);
            }
            using (var box = new AboutBox(product) { TitleText = "About it" })
            {
                Shown(box);
                // TitleText replaces the default caption.
                Assert.Equal("About it", box.Text);
                Assert.False(All(box).Single(c => c.Name == "btnHelp").Visible);
            }
        }

        [Fact]
        public void ProgressFormShowsPercentTotalAndNoBar()
        {
            using (var form = Shown(new ProgressForm("Copying", "App")))
            {
                var bar = form.Controls.OfType<ProgressBar>().Single();
                // With one number, the bar shows that number directly as the percentage.
                form._ShowAdditionalInfo("first", 40);
                Assert.Equal(("first", true, 40), (form.Controls["labelAdditionalInfo"].Text, bar.Visible, bar.Value));
                // With two numbers the bar shows a ratio: 2 of 8 gives 25 percent.
                form._ShowAdditionalInfo("second", 8, 2);
                Assert.Equal(25, bar.Value);
                // 5 of 3 would be about 167 percent, and the bar stops at 100.
                form._ShowAdditionalInfo("third", 3, 5);
                Assert.Equal(100, bar.Value);
                // Text alone hides the bar, while the caption and main label stay as constructed.
                form._ShowAdditionalInfo("done");
                Assert.False(bar.Visible);
                Assert.Equal(("Copying", "App"), (form.Controls["labelInfo"].Text, form.Text));
            }
        }

        [Fact]
        public void ResultFormTintsRowsByState()
        {
            // The test expects each result state to get its own row colour. OK rows use
            // RowBackColorResultOk, warnings use light yellow and errors light pink. The OK
            // message " fine " is expected to appear trimmed.
            var items = new[] { new ResultItem("A", " fine "), new ResultItem("B", "warn", Enums.Result.Warning), new ResultItem("C", "bad", Enums.Result.Error) };
            using (var form = new ResultForm(items, "Title") { FormCaption = "Checked", EntityNameColumnHeaderText = "File", ResultColumnHeaderText = "Outcome", RowBackColorResultOk = Color.Honeydew, FormIcon = SystemIcons.Warning })
            {
                Shown(form);
                var grid = (DataGridView)form.Controls["dgvResults"];
                Assert.Equal(("Checked", "File", "Outcome"), (form.Text, grid.Columns[0].HeaderText, grid.Columns[1].HeaderText));
                Assert.Same(SystemIcons.Warning, form.Icon);
                Assert.Equal(new[] { Color.Honeydew, Color.LightYellow, Color.LightPink }, grid.Rows.Cast<DataGridViewRow>().Select(r => r.DefaultCellStyle.BackColor));
                Assert.Equal("fine", grid.Rows[0].Cells[1].Value);
                ((Button)form.Controls["btnClose"]).PerformClick();
                // The Close button hides the form.
                Assert.False(form.Visible);
            }
        }

        [Fact]
        public void RestrictionsJoinAndAnAdministratorMayIgnoreThem()
        {
            var list = new Dictionary<string, string>();
            // Messages for the same key are joined with "; ", and a message already present is not
            // added again. F1 collects "locked" and then "no rights", and the later repeats of
            // both add nothing; F2 comes from the dictionary.
            Restrictions.AddToResultList(ref list, "F1", "locked");
            Restrictions.AddToResultList(ref list, new KeyValuePair<string, string>("F1", "no rights"));
            Restrictions.AddToResultList(ref list, new Dictionary<string, string> { { "F1", "locked" }, { "F2", "checked out" } });
            Restrictions.AddToResultList(ref list, "F1", "no rights");
            Assert.Equal(("locked; no rights", "checked out"), (list["F1"], list["F2"]));

            // Called with only the list, both restrictions come back.
            Assert.Equal(2, Restrictions.GetAdminDialogResultRestrictions(list).Count);

            string shownText = null, file = Path.Combine(Path.GetTempPath(), "restrictions.txt");
            // Deleted first so that only the save below can create the file; File.Delete does
            // nothing when the file is absent.
            File.Delete(file);
            // Cancel leaves the list as it is, and the dialog's caption is the title passed in.
            WhenShown<RestrictionsResultForm>(f => { shownText = f.Text; f.CancelButton.PerformClick(); });
            Assert.Equal(2, Restrictions.GetAdminDialogResultRestrictions(list, true, "Check").Count);
            Assert.Equal("Check", shownText);

            // The grid's context menu is private. Item 0 copies the grid to the clipboard and item
            // 1 saves it to a file, as the clipboard and file checks below show.
            ContextMenuStrip Menu(RestrictionsResultForm f) => (ContextMenuStrip)typeof(RestrictionsResultForm).GetField("_dataGridTextContextMenuStrip", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(f);
            WhenShown<RestrictionsResultForm>(f =>
            {
                var menu = Menu(f);
                menu.Items[0].PerformClick();
                // Armed before item 1 is clicked, because that click blocks until the Save As
                // dialog closes. The file-name box is found as the combo box whose text is empty,
                // and accepting the dialog writes the file.
                WhenShown<Form>(d => { d.Controls.OfType<ComboBox>().First(c => c.Text == "").Text = file; d.AcceptButton.PerformClick(); }, d => d.Text == "Save As");
                menu.Items[1].PerformClick();
                // Accepting as an administrator ignores the restrictions, so the call below
                // returns an empty list.
                f.AcceptButton.PerformClick();
            });
            using (var owner = Shown(new Form()))
                Assert.Empty(Restrictions.GetAdminDialogResultRestrictions(list, true, parentForm: owner));
            // Each row is copied as key, tab, message and newline. The saved file holds the same
            // text in UTF-8.
            string grid = "F1\tlocked; no rights" + Environment.NewLine + "F2\tchecked out" + Environment.NewLine;
            Assert.Equal(grid, Clipboard.GetText());
            Assert.Equal(grid, File.ReadAllText(file, System.Text.Encoding.UTF8));
            // Copying an empty grid puts empty text on the clipboard, which replaces the earlier
            // grid text.
            using (var empty = Shown(new RestrictionsResultForm("None", "", new Dictionary<string, string>())))
                Menu(empty).Items[0].PerformClick();
            Assert.Equal("", Clipboard.GetText());
        }

        /// <summary>
        /// Selection with settable id, label and type, enough for the command arguments.
        /// </summary>
        class Selection : ISelection { public long Id { get; set; } public string Label { get; set; } public SelectionTypeId TypeId { get; set; } }
        /// <summary>
        /// Serves as both the command context and its application, so both lead to the same
        /// connection and selection.
        /// </summary>
        class Client : ICommandContext, IApplication
        {
            public Connection Connection { get; set; }
            public IApplication Application => this;
            public IEnumerable<ISelection> CurrentSelectionSet { get; set; }
        }

        static string[] Internals(Connection cn, SelectionTypeId type, params long[] ids)
        {
            // Each id becomes one selection of the given type, labelled "L" followed by the id.
            var e = new CommandItemEventArgs(new Client { Connection = cn, CurrentSelectionSet = ids.Select(i => new Selection { Id = i, Label = "L" + i, TypeId = type }).ToList() });
            using (var form = Shown(new Internals(e)))
            {
                string text = All(form).OfType<TextBox>().Single().Text;
                // The form's only button closes it.
                All(form).OfType<Button>().Single().PerformClick();
                Assert.False(form.Visible);
                // Blank lines and heading lines that end with a colon are dropped, leaving only
                // the data lines.
                return text.Split(new[] { '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries).Where(l => !l.EndsWith(":")).ToArray();
            }
        }

        [Fact]
        public void InternalsListsTheIdsOfTheSelection()
        {
            var server = new VaultServer();
            var cn = TestServer.Connect(server);
            // Two versions of master 500, so its latest version is 502.
            server.Files.AddRange(new[] { new Ws.File { Id = 501, MasterId = 500, Name = "a.ipt", VerNum = 1, VerName = "A" }, new Ws.File { Id = 502, MasterId = 500, Name = "a.ipt", VerNum = 2, VerName = "B" } });
            server.Items.Add(new Ws.Item { Id = 601, MasterId = 600, ItemNum = "100-1", LfCycStateId = 7 });
            server.ChangeOrders.Add(new Ws.ChangeOrder { Id = 701, Num = "CO-1", StateId = 3 });
            var folder = FolderMaster.FolderAvailable(cn, "$/P");

            // A file selection carries a master id; its line gives the master id, the latest
            // version id and the name.
            Assert.Equal(new[] { "500, 502, a.ipt" }, Internals(cn, SelectionTypeId.File, 500));
            // Versions are listed under a file heading that names the master id, newest first.
            Assert.Equal(new[] { "File a.ipt (master id 500)", "502, 2, B", "501, 1, A" }, Internals(cn, SelectionTypeId.FileVersion, 501, 502));
            // An item line gives the master id, the id, the lifecycle state id and the number.
            Assert.Equal(new[] { "600, 601, 7, 100-1" }, Internals(cn, SelectionTypeId.Item, 601));
            Assert.Equal(new[] { "701, CO-1, 3" }, Internals(cn, SelectionTypeId.ChangeOrder, 701));
            // A folder gives a parent-id line followed by its name and id.
            Assert.Equal(new[] { "Parent folder id: " + folder.ParId, "P, " + folder.Id }, Internals(cn, SelectionTypeId.Folder, folder.Id));
            // A custom object is shown by its label, id and type name.
            Assert.Equal(new[] { "L9, 9, CustomObject" }, Internals(cn, SelectionTypeId.CustomObject, 9));
        }

        /// <summary>
        /// Raises TreeView's protected double-click handler directly with a left-button, two-click
        /// event, since the control offers no public way to raise it.
        /// </summary>
        static void DoubleClick(TreeNode node) => typeof(TreeView).GetMethod("OnNodeMouseDoubleClick", BindingFlags.NonPublic | BindingFlags.Instance)
            .Invoke(node.TreeView, new object[] { new TreeNodeMouseClickEventArgs(node, MouseButtons.Left, 2, 0, 0) });

        [Fact]
        public void FolderCloneFormClonesUnderThePickedTargetAndKeepsItsSettings()
        {
            var server = new VaultServer();
            // With these roles the ACL option is available. With no roles, the third form below
            // shows it unchecked and disabled.
            server.Roles["Administrator"] = new long[] { 111 };
            server.UserRoles[server.LoggedInUserId] = new[] { "Administrator", "WorkflowAssignment" };
            var cat = server.AddCategory("FLDR", "Project");
            var cn = TestServer.Connect(server);
            var ext = cn.WebServiceManager.DocumentServiceExtensions;
            var src = ext.AddFolderWithCategory("Proj", FolderMaster.FolderAvailable(cn, "$/Templates").Id, false, cat.ID);
            // The source Proj has A below it and B below A, all in the Project category.
            ext.AddFolderWithCategory("B", ext.AddFolderWithCategory("A", src.Id, false, cat.ID).Id, false, cat.ID);
            FolderMaster.FolderAvailable(cn, "$/Projects/2026");
            Control C(Form f, string name) => All(f).Single(c => c.Name == name);

            // The preferred target is $/Projects and the base name is Bridge. Depth setting 1
            // copies one level below the source, as the checks after OK show.
            using (var form = Shown(new FolderCloneForm("Clone", cn, src.FullName, "$/Projects", "Bridge", true, 1, true, true, true)))
            {
                C(form, "textBoxProjectNumber").Text = "P-7";
                // The cloned folder name is built as project number, " - ", base name.
                Assert.Equal("P-7 - Bridge", C(form, "textBoxClonedFolderName").Text);
                // The picker opens with $/Projects selected, and its first child is 2026.
                WhenShown<VaultFolderSelectDialog>(dlg =>
                {
                    var tree = All(dlg).OfType<TreeView>().Single();
                    tree.SelectedNode = tree.SelectedNode.Nodes[0];
                    dlg.AcceptButton.PerformClick();
                });
                ((Button)C(form, "buttonChooseTarget")).PerformClick();
                Assert.Equal("$/Projects/2026", C(form, "textBoxTargetPath").Text);
                ((Button)C(form, "buttonOK")).PerformClick();
                // A successful clone closes the form. A is copied under the new folder, and B
                // below A is not.
                Assert.False(form.Visible);
            }
            var docs = cn.WebServiceManager.DocumentService;
            Assert.True(FolderMaster.FolderExists(docs, "$/Projects/2026/P-7 - Bridge/A", out _));
            Assert.False(FolderMaster.FolderExists(docs, "$/Projects/2026/P-7 - Bridge/A/B", out _));

            // Built without caption or paths, the form reopens with the previous source, target,
            // depth and ACL choice.
            using (var form = Shown(new FolderCloneForm(null, cn)))
            {
                Assert.Equal((src.FullName, "$/Projects/2026", 1), (C(form, "textBoxSourcePath").Text, C(form, "textBoxTargetPath").Text, ((ComboBox)C(form, "comboBoxDepth")).SelectedIndex));
                Assert.True(((CheckBox)C(form, "checkBoxIncludingACL")).Checked);
                ((Button)C(form, "buttonOK")).PerformClick();
                // The test expects the form to stay open when OK is pressed without further input.
                Assert.True(form.Visible);
            }
            // With no roles, the ACL option must be both unchecked and disabled.
            server.UserRoles[server.LoggedInUserId] = new string[0];
            using (var form = Shown(new FolderCloneForm(null, cn)))
            {
                Assert.False(((CheckBox)C(form, "checkBoxIncludingACL")).Checked || C(form, "checkBoxIncludingACL").Enabled);
                C(form, "textBoxProjectNumber").Text = "P-8";
                C(form, "textBoxTargetPath").Text = "$/Missing";
                // A target path that does not exist makes the form open a second form, which is
                // closed here. Afterwards OK is enabled again and the ACL option is still
                // disabled.
                WhenShown<Form>(box => box.Close(), f => f != form);
                ((Button)C(form, "buttonOK")).PerformClick();
                Assert.Equal((true, false), (C(form, "buttonOK").Enabled, C(form, "checkBoxIncludingACL").Enabled));
            }
        }

        [Fact]
        public void FolderPickerOpensAtThePreferredFolderFetchesOnDemandAndAddsValidFolders()
        {
            var cn = TestServer.Connect();
            FolderMaster.FolderAvailable(cn, "$/Projects/P-1");
            FolderMaster.FolderAvailable(cn, "$/Templates/T-1");
            // The picker opens on the preferred folder, with adding folders allowed.
            using (var dlg = Shown(new VaultFolderSelectDialog(cn, "$/Projects") { _allowAddFolder = true }))
            {
                var tree = All(dlg).OfType<TreeView>().Single();
                // Node paths use backslashes, the TreeView's default path separator, while
                // SelectedFolder keeps the vault path.
                Assert.Equal(("$/Projects", @"$\Projects\P-1"), (dlg.SelectedFolder.FullName, tree.SelectedNode.Nodes[0].FullPath));
                var templates = tree.Nodes[0].Nodes.Cast<TreeNode>().Single(n => n.Text == "Templates");
                // The children of Templates are not fetched until the node is double-clicked.
                Assert.Empty(templates.Nodes);
                DoubleClick(templates);
                Assert.Equal("T-1", templates.Nodes[0].Text);

                // Three nested dialogs. The name input gets "a/b", which is refused with a form
                // captioned InvalidName. Before that refusal closes, a handler is armed for the
                // second name input, which gets a padded name and is accepted. The exact-Form type
                // filter skips the picker itself, which is a subclass of Form.
                WhenShown<Form>(input =>
                {
                    All(input).OfType<TextBox>().Single().Text = "a/b";
                    WhenShown<Form>(refusal =>
                    {
                        WhenShown<Form>(again => { All(again).OfType<TextBox>().Single().Text = " Drawings "; again.AcceptButton.PerformClick(); }, f => f.GetType() == typeof(Form));
                        refusal.Close();
                    }, f => f.Text == Resources.InvalidName);
                    input.AcceptButton.PerformClick();
                }, f => f.GetType() == typeof(Form));
                ((Button)All(dlg).Single(c => c.Name == "btnAdd")).PerformClick();
                // The new folder appears under the selected node with its surrounding spaces
                // trimmed, and it exists on the server.
                Assert.Equal(new[] { "Drawings", "P-1" }, tree.SelectedNode.Nodes.Cast<TreeNode>().Select(n => n.Text).OrderBy(n => n));
                Assert.True(FolderMaster.FolderExists(cn.WebServiceManager.DocumentService, "$/Projects/Drawings", out _));
            }
        }

        [Fact]
        public void GridAndWindowLayoutAreSavedRestoredAndResetAndInputBoxReturnsTheText()
        {
            // Manual start position keeps the given bounds when the form is shown, so the saved
            // bounds are known.
            using (var form = new Form { Name = "LayoutForm", StartPosition = FormStartPosition.Manual, Bounds = new Rectangle(30, 40, 300, 200) })
            {
                var grid = new DataGridView { Name = "grid", ColumnCount = 2 };
                form.Controls.Add(grid);
                Shown(form);
                (grid.Columns[0].Width, grid.RowHeadersWidth) = (150, 60);
                // Saves the column widths and the row-header width under key T, and the window
                // bounds under the form.
                UF.DataGridViewSave(grid, "T");
                UF.FormSave(form);

                (grid.Columns[0].Width, grid.RowHeadersWidth) = (50, 45);
                form.Bounds = new Rectangle(5, 5, 250, 150);
                // Restore writes the stored sizes back over the changed ones.
                UF.DataGridViewRestore(grid, "T");
                UF.FormRestore(form);
                Assert.Equal((150, 60), (grid.Columns[0].Width, grid.RowHeadersWidth));
                Assert.Equal(new Rectangle(30, 40, 300, 200), form.Bounds);

                // After a reset, restore yields the grid's default sizes: 100 for the column and
                // 43 for the row headers.
                UF.DataGridViewReset(grid, "T");
                UF.DataGridViewRestore(grid, "T");
                Assert.Equal((100, 43), (grid.Columns[0].Width, grid.RowHeadersWidth));
            }

            string value = "old";
            WhenShown<Form>(f => { All(f).OfType<TextBox>().Single().Text = "new"; f.AcceptButton.PerformClick(); }, f => f.Text == "Name");
            Assert.Equal(DialogResult.OK, UF.InputBox(null, "Name", "Folder:", ref value));
            Assert.Equal("new", value);
            // Cancel returns DialogResult.Cancel, yet the test expects the typed text to be
            // written back to value.
            WhenShown<Form>(f => { All(f).OfType<TextBox>().Single().Text = "typed"; f.CancelButton.PerformClick(); }, f => f.Text == "Name");
            Assert.Equal(DialogResult.Cancel, UF.InputBox(null, "Name", "Folder:", ref value));
            Assert.Equal("typed", value);
        }

        [Fact]
        public void StaticRestrictionsComeFromTheClientDll()
        {
            var server = new VaultServer();
            var cn = TestServer.Connect(server);
            server.ChangeOrders.Add(new Ws.ChangeOrder { Id = server.NewId(), Num = "CO-1", Locked = true });
            var entities = new List<Ent.IEntity> { new Ent.Folder(cn, FolderMaster.FolderAvailable(cn, "$/P")), new Ent.ChangeOrder(cn, server.ChangeOrders[0]) };
            // The restrictions DLL is looked up in the common application data folder under its
            // resource name.
            string dll = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), Resources.RestrictionsDLL);
            File.Delete(dll);
            // Without the DLL, a single error item comes back, and its message names the expected
            // path.
            var error = Assert.Single(VT.Restrictions.GetStaticRestrictions(cn, entities));
            Assert.Equal((Resources.Error, Enums.Result.Error), (error.EntitityName, error.ResultState));
            Assert.Contains(dll, error.ResultMessage);

            // With the DLL copied from the test output, each entity gets its own item: OK for the
            // folder and Error for the locked change order.
            File.Copy(Path.Combine(Path.GetDirectoryName(typeof(DialogsTests).Assembly.Location), Resources.RestrictionsDLL), dll);
            var items = VT.Restrictions.GetStaticRestrictions(cn, entities).ToList();
            Assert.Equal(new[] { "P", "CO-1" }, items.Select(i => i.EntitityName));
            Assert.Equal(new[] { Enums.Result.OK, Enums.Result.Error }, items.Select(i => i.ResultState).ToArray());
        }
    }
}
