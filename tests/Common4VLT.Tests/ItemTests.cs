/*
 * Builds a fresh in-memory VaultServer for every test, since xUnit constructs the class once per
 * test. The constructor then connects, creates the ItemMaster, and seeds a Material property, the
 * Part and Tool categories, three units and a free-text item numbering scheme. Each test drives
 * ItemMaster, CoMaster, CustEntMaster or Flags through the connection and then checks the results
 * either through the web services or by reading the server's lists directly.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Connectivity.WebServices;
using Autodesk.Connectivity.WebServicesTools;
using Autodesk.DataManagement.Client.Framework.Vault.Currency.Connections;
using Autodesk.DataManagement.Client.Framework.Vault.Currency.Properties;
using Ixsato.EVVETIA.Common4VLT;
using Ixsato.EVVETIA.Common4VLT.Properties;
using Xunit;
using PropType = Autodesk.DataManagement.Client.Framework.Vault.Currency.Properties.PropertyDefinition.PropertyDataType;

namespace Common4VLT.Tests
{
    public class ItemTests
    {
        readonly VaultServer server = new VaultServer();
        readonly Connection cn;
        readonly ItemMaster im;
        readonly PropertyDefinition material;
        readonly long partCat, toolCat;

        public ItemTests()
        {
            cn = TestServer.Connect(server);
            im = new ItemMaster(cn);
            // Material is bound to the ITEM class only; Part is created with it attached, and the
            // later mapping tests rely on this property.
            material = server.AddPropertyDefinition("Material", PropType.String, new[] { "ITEM" });
            partCat = server.AddCategory("ITEM", "Part", true, material.Id).ID;
            toolCat = server.AddCategory("ITEM", "Tool").ID;
            server.Units.Add(new UnitOfMeasure { Id = 1, UnitName = "Each", Abbr = "ea", BaseUofMID = 1, Conversion = 1 });
            server.Units.Add(new UnitOfMeasure { Id = 2, UnitName = "Meter", Abbr = "m", BaseUofMID = 2, Conversion = 1 });
            // Millimeter shares Meter's base unit 2 with a conversion of 1000, so conversion
            // between them works, while Each (base 1) cannot convert to either.
            server.Units.Add(new UnitOfMeasure { Id = 3, UnitName = "Millimeter", Abbr = "mm", BaseUofMID = 2, Conversion = 1000 });
            // This is the only item numbering scheme; GetEditableItemReleasesTheNumberOnFailure
            // clears it to make item creation fail.
            server.NumberingSchemes.Add(new NumSchm { SchmID = 50, Name = "EVVETIA free", EntClassId = "ITEM", IsDflt = true, FieldArray = new[] { new NumSchmField { FieldTyp = FieldType.FreeText } } });
        }

        PropertyDefinition Sys(string name) => cn.PropertyManager.GetPropertyDefinitionBySystemName(name);
        /// <summary>
        /// Reads a property through PropertyManager on an ItemRevision wrapped around the raw
        /// web-service Item.
        /// </summary>
        object Val(Item item, PropertyDefinition def) => cn.PropertyManager.GetPropertyValue(new Autodesk.DataManagement.Client.Framework.Vault.Currency.Entities.ItemRevision(cn, item), def, null);

        [Fact]
        public void UnitsAndCategories()
        {
            Assert.Equal(3, im.Uoms.Count());
            Assert.Equal("Meter", im.UomById(2).UnitName);
            // Abbreviation lookup ignores case: "MM" finds unit 3.
            Assert.True(im.UomByUnitAbbreviationAvailable("MM", out var mm) && mm.Id == 3);
            Assert.False(im.UomByUnitNameAvailable("Liter", out _));
            // Meter (conversion 1) to Millimeter (conversion 1000) turns 1.5 into 1.5 × 1000 =
            // 1500.
            Assert.True(im.TryConvertQty(2, 1.5, 3, out double qty) && qty == 1500);
            // Each and Meter have different base units, so the conversion reports false rather
            // than throwing.
            Assert.False(im.TryConvertQty(1, 1, 2, out _));
            // An unknown unit id on either side throws instead of returning false.
            Assert.Throws<Exception>(() => im.TryConvertQty(9, 1, 2, out _));
            Assert.Throws<Exception>(() => im.TryConvertQty(1, 1, 9, out _));
            Assert.Equal(new[] { "Part", "Tool" }, im.Cats.Select(c => c.Name));
            Assert.Equal(partCat, im.CatDefault.Id);
            Assert.Equal(1, im.UomDefault.Id);
            // The default unit comes from a vault option stored as text; the leading space must
            // still parse to id 3, which a newly built ItemMaster then reports.
            server.VaultOptions[SystemVariables.DefaultUnitOfMeasure_ID] = " 3";
            Assert.Equal(3, new ItemMaster(cn).UomDefault.Id);
        }

        [Fact]
        public void ChildItemsAndSummaries()
        {
            var items = new[] { "A", "B", "C", "D" }.Select(n => im.CreateItem(n)).ToArray();
            server.ItemBomLinks.Add(new ItemAssoc { ParItemID = items[0].Id, CldItemID = items[1].Id, IsIncluded = true });
            server.ItemBomLinks.Add(new ItemAssoc { ParItemID = items[1].Id, CldItemID = items[2].Id, IsIncluded = true });
            // The link from A to D is excluded from the BOM.
            server.ItemBomLinks.Add(new ItemAssoc { ParItemID = items[0].Id, CldItemID = items[3].Id, IsIncluded = false });
            // With these flags the result holds the root A, the included chain B and C, and also
            // the excluded D. With a single false only B and C remain: the items reached through
            // included links, without the root.
            Assert.Equal("ABCD", string.Concat(im.GetAllChildItems(items[0].Id, true, false).Select(i => i.ItemNum)));
            Assert.Equal("BC", string.Concat(im.GetAllChildItems(items[0].Id, false).Select(i => i.ItemNum)));

            var data = new ItemPropertyData("A", im.Cats.First()) { Title = "T", Uom = im.UomById(1), LfCycStateId = 0, PropVals = { [material] = "Steel" } };
            // ToString prints one labelled line each for number, category, title, description,
            // unit (abbreviation, then name) and lifecycle state, then the count of set properties
            // and each property's name and value.
            Assert.Equal("\r\n Nummer:  A\r\n Category:  Part\r\n Titel:  T\r\n Beschreibung:  \r\n Einheit:  ea,  Each\r\n Lebenslaufstatus:  0\r\n Anz. Eigenschaften gesetzt:  1\r\n Material:  Steel", data.ToString());
            Assert.Throws<Exception>(() => new ItemBomRow(null));
        }

        /// <summary>
        /// Adds a file to the root folder with one byte of content; the given ids become child file
        /// associations, which is how an assembly gets its part.
        /// </summary>
        Autodesk.DataManagement.Client.Framework.Vault.Currency.Entities.FileIteration AddFile(string name, params long[] children) =>
            cn.FileManager.AddFile(cn.FolderManager.RootFolder, name, "", DateTime.Now, children.Select(c => new FileAssocParam { CldFileId = c }), null, FileClassification.None, false, new System.IO.MemoryStream(new byte[1]));

        [Fact]
        public void UpdateItemsByAssociatedFilesAndQueueTheirVisualization()
        {
            var part = AddFile("Bracket.ipt");
            var docs = cn.WebServiceManager.DocumentService;
            // Updating from a file with no item creates one whose number is the file name without
            // its extension.
            Assert.True(im.UpdateItemByAssociatedFile(docs.GetFilesByIds(new[] { part.EntityIterationId })[0], out string msg, out var ex), msg);
            Assert.True(im.ItemExists("Bracket", out var bracket));
            var asm = AddFile("Frame.iam", part.EntityIterationId);
            // Because Frame.iam references the part, the new Frame item gets Bracket as its only
            // BOM child.
            Assert.True(im.UpdateItemByAssociatedFile(docs.GetFilesByIds(new[] { asm.EntityIterationId })[0], out msg, out ex), msg);
            Assert.True(im.ItemExists("Frame", out var frame));
            Assert.Equal(new[] { bracket.Id }, im.GetAllChildItems(frame.Id, false).Select(i => i.Id));

            // Check out and check in a new version of the part so that the item's primary link
            // points at an outdated iteration.
            docs.CheckoutFile(part.EntityIterationId, CheckoutFileOptions.Master, "pc", "", "", out _);
            string tmp = System.IO.Path.GetTempFileName();
            var part2 = cn.FileManager.CheckinFile(part, "", false, null, null, false, null, FileClassification.None, false, new Autodesk.DataManagement.Client.Framework.Currency.FilePathAbsolute(tmp));
            System.IO.File.Delete(tmp);
            // The Item overload produces exactly one new item version and moves the primary file
            // link to the newly checked-in iteration.
            Assert.True(im.UpdateItemByAssociatedFile(bracket, out msg, out ex), msg);
            var bracket2 = cn.WebServiceManager.ItemService.GetLatestItemByItemMasterId(bracket.MasterId);
            Assert.Equal(bracket.VerNum + 1, bracket2.VerNum);
            Assert.Equal(part2.EntityIterationId, cn.WebServiceManager.ItemService.GetItemFileAssociationsByItemIds(new[] { bracket2.Id }, ItemFileLnkTypOpt.Primary)[0].CldFileId);

            // Passing a string returns false and reports UnsupportedEntityType through the out
            // exception rather than throwing.
            Assert.False(im.UpdateItemByAssociatedFile("Bracket", out msg, out ex));
            Assert.Contains(Resources.UnsupportedEntityType, ex.Message);

            // The assembly's visualization is marked as already synchronized, so only the part's
            // file gets a job, which is why exactly one ipt job is expected.
            server.Files.Single(f => f.Id == asm.EntityIterationId).DesignVisAttmtStatus = DesignVisualizationAttachmentStatus.Syncronized;
            Assert.True(im.CreateDwfJobsForItems(new[] { bracket2, frame }, out string err) && err == "");
            Assert.Equal("com.autodesk.datamanagement.job.dwf.ipt", server.JobQueue.Single().JobType);
            server.JobQueue.Clear();
            server.JobQueueEnabled = false;
            // With the job queue disabled the call returns false, and the error text names the
            // file followed by the JobQueueDisabled message.
            Assert.False(im.CreateDwfJobsForItems(new[] { bracket2 }, out err));
            Assert.Contains("Bracket.ipt: " + Resources.JobQueueDisabled, err);
        }

        [Fact]
        public void ItemPropertiesMappedToThePrimaryFile()
        {
            var inventor = server.AddContentSourceProvider("Inventor");
            inventor.WriteSources = new[] { ".ipt" };
            server.ContentSourceIdsByExtension[".ipt"] = inventor.Id;
            var fileMat = server.AddPropertyDefinition("File material", PropType.String, new[] { "FILE" });
            // Item Material reads from the component property "Mat" and File material writes to
            // it, so the two properties are linked through that shared name.
            server.AddMapping(material, "ITEM", inventor, "Mat", MappingDirection.Read);
            server.AddMapping(fileMat, "FILE", inventor, "Mat", MappingDirection.Write);
            var file = cn.WebServiceManager.DocumentService.GetFilesByIds(new[] { AddFile("Bracket.ipt").EntityIterationId })[0];
            server.FileContents[file.Id].ComponentProperties["Mat"] = "Steel";
            Assert.True(im.UpdateItemByAssociatedFile(file, out _, out _));
            Assert.True(im.ItemExists("Bracket", out var item));
            var title = Sys("Title");
            Dictionary<PropertyDefinition, object> Props() => new Dictionary<PropertyDefinition, object> { [material] = "Brass", [title] = "B" };

            // Only Material has a path to the file; Title has no mapping, so the result holds just
            // the file property id with the item's value.
            Assert.Equal(new Dictionary<long, object> { [fileMat.Id] = "Brass" }, im.GetFilePropsByItemProps(Props(), file));
            var props = Props();
            // Mapped entries are removed from the ref dictionary, leaving only Title, and their
            // values come back keyed by file property id along with the primary file.
            Assert.True(im.GetPropertiesForComponent(item, ref props, out var primary, out var fileVals));
            Assert.Equal((file.Id, "Brass", title), (primary.Id, fileVals[fileMat.Id], props.Keys.Single()));

            props = Props();
#pragma warning disable CS0618
            // CS0618 is suppressed because this variant is marked obsolete; it returns the same
            // values keyed by PropertyDefinition instead of by id.
            Assert.True(im.GetPropertiesDrivenByFile(item, ref props, out primary, out var byDef));
#pragma warning restore CS0618
            Assert.Equal(("Brass", title), (byDef[fileMat], props.Keys.Single()));
        }

        [Fact]
        public void ChangeOrders()
        {
            server.Workflows.Add(new Workflow { Id = 70, IsDflt = true });
            server.Routings.Add(new Routing { Id = 71, WorkflowId = 70 });
            // Routing 72 is the default within default workflow 70, and 71 is a second routing in
            // the same workflow.
            server.Routings.Add(new Routing { Id = 72, WorkflowId = 70, IsDflt = true });
            server.NumberingSchemes.Add(new NumSchm { SchmID = 73, Name = "ECO", EntClassId = "CO", IsAct = true, IsDflt = true });
            server.ChangeOrders.Add(new ChangeOrder { Id = 74, Num = "CO-LOCKED", Locked = true });
            var co = new CoMaster(cn);
            Assert.Equal((70L, 72L), (co.DefaultWorkflow.Id, co.DefaultRouting.Id));
            Assert.Equal(70, co.AllLcStatesAndActivities[70].Workflow.Id);

            // The first call finds no change order and creates it, so created is true.
            Assert.True(co.EditableCoAvailable("CO-1", out var co1, out bool created, out _) && created && co1.Num == "CO-1");
            Assert.True(co.CoExists("CO-1") && !co.CoExists("CO-2"));
            // The second call finds the existing change order and returns it without creating
            // another.
            Assert.True(co.EditableCoAvailable("CO-1", out var again, out created, out _) && !created && again.Id == co1.Id);
            // "eco" names the scheme without matching its case, so a number is generated from it;
            // the extra argument 71 is passed alongside.
            Assert.True(co.EditableCoAvailable("eco", out var bySchm, out _, out _, 71) && bySchm.Num == "ECO-0001");
            // A null number falls back to the default scheme, whose counter continues at ECO-0002.
            Assert.True(co.EditableCoAvailable(null, out var byDflt, out _, out _) && byDflt.Num == "ECO-0002");
            // A locked change order yields false, a null result and a message naming it.
            Assert.False(co.EditableCoAvailable("CO-LOCKED", out var locked, out _, out string msg));
            Assert.Null(locked);
            Assert.Contains(string.Format(Resources.TheChangeOrder0IsLockedByAnotherUser, "CO-LOCKED"), msg);
        }

        [Fact]
        public void CustomEntityExists()
        {
            var guid = server.AddPropertyDefinition("Item Master GUID", PropType.String, new[] { "CUSTENT" }, systemName: "Item Master GUID");
            var ce = server.AddCustomEntity("Press");
            server.SetPropertyValue("CUSTENT", ce.Id, guid.Id, "g-1");
            // With a null GUID the entity is matched by name alone.
            Assert.True(CustEntMaster.CustEntExists(cn, null, "Press", out var found) && found == ce);
            // The name match ignores case when the GUID also matches.
            Assert.True(CustEntMaster.CustEntExists(cn, "g-1", "press", out _));
            // A GUID that doesn't match fails even when the name is right, and the out value is
            // set to null.
            Assert.False(CustEntMaster.CustEntExists(cn, "g-2", "Press", out found));
            Assert.Null(found);
        }

        [Fact]
        public void CategoryAndLifecycleFlags()
        {
            // Flags are read from bracketed tags in the descriptions: Part carries PURCH and
            // NOBOM, and Tool carries none.
            server.Categories.First(c => c.ID == partCat).Description = "bought [PURCH] [NOBOM]";
            server.Categories.First(c => c.ID == toolCat).Description = "made";
            server.LifeCycles.Add(new LfCycDef { Id = 80, Descr = "release", StateArray = new[] { new LfCycState { Id = 81, Descr = "Work [WIP]" }, new LfCycState { Id = 82, Descr = "Released" } } });
            server.LifeCycles.Add(new LfCycDef { Id = 83, Descr = "none" });
            var flags = new Flags(cn);
            Assert.True(flags.CatIsPurchased(partCat) && !flags.CatIsPurchased(toolCat));
            // A combined mask matches only when every flag in it is present, so PURCH|MFG is false
            // for Part.
            Assert.True(flags.HasFlag(partCat, Flags.CategoryFlags.PURCH | Flags.CategoryFlags.NOBOM));
            Assert.False(flags.HasFlag(partCat, Flags.CategoryFlags.PURCH | Flags.CategoryFlags.MFG));
            // NoFlag holds only for a description without any tags.
            Assert.True(flags.HasFlag(toolCat, Flags.CategoryFlags.NoFlag) && !flags.HasFlag(partCat, Flags.CategoryFlags.NoFlag));
            Assert.Equal(new[] { partCat }, flags.GetCatsByClassIdAndCatFlag(Enums.ClassIds.ITEM, Flags.CategoryFlags.PURCH).Select(c => c.ID));
            Assert.True(flags.HasFlag(81, Flags.LfCycStateFlags.WIP) && !flags.HasFlag(82, Flags.LfCycStateFlags.WIP));
            // Lifecycle definition 80's own description has no tags, even though one of its states
            // is tagged WIP.
            Assert.True(flags.HasFlag(80, Flags.LfCycleFlags.NoFlag));
            Assert.True(flags.AnyStateInLfCycDefContainsFlag(80, Flags.LfCycStateFlags.WIP) && !flags.AnyStateInLfCycDefContainsFlag(80, Flags.LfCycStateFlags.INREV));
            // Id 0, unknown ids and negative ids throw instead of returning false.
            Assert.Throws<Exception>(() => flags.HasFlag(0, Flags.CategoryFlags.PURCH));
            Assert.Throws<Exception>(() => flags.HasFlag(999, Flags.CategoryFlags.PURCH));
            Assert.Throws<Exception>(() => flags.HasFlag(999, Flags.LfCycStateFlags.WIP));
            Assert.Throws<Exception>(() => flags.HasFlag(-1, Flags.LfCycleFlags.NoFlag));
            Assert.Throws<Exception>(() => flags.AnyStateInLfCycDefContainsFlag(999, Flags.LfCycStateFlags.WIP));
        }

        [Fact]
        public async System.Threading.Tasks.Task CreateFindAndEditItems()
        {
            // A page size of 2 forces GetAllLatestItems through more than one search page once
            // three items exist.
            server.SearchPageSize = 2;
            // No category is given, so the item lands in the default category Part, as the next
            // assertion shows.
            var data = new ItemPropertyData("P-1") { Title = "Bolt", Description = "M8", Uom = im.UomById(3) };
            data.PropVals[material] = "Steel";
            var bolt = im.CreateItem(data);
            Assert.Equal(("P-1", "Bolt", "M8", 3L, "Part"), (bolt.ItemNum, bolt.Title, bolt.Detail, bolt.UnitId, bolt.Cat.CatName));
            Assert.Equal("Steel", Val(bolt, material));
            im.CreateItem("P-2", toolCat);
            im.CreateItem("P-3");
            // A duplicate number throws, and the message starts with that number.
            Assert.Contains("P-1" + Resources.ItemAlreadyExists, Assert.Throws<Exception>(() => im.CreateItem("P-1")).Message);

            Assert.True(im.ItemExists("P-2") && im.ItemExists("P-3", out var p3) && p3.ItemNum == "P-3");
            // The static overload also matches item numbers without regard to case.
            Assert.True(ItemMaster.ItemExists(cn, "p-2", out var p2) && p2.Cat.CatName == "Tool");
            Assert.False(im.ItemExists("P-4") || im.ItemExists(" "));
            Assert.Equal(new[] { "P-1", "P-2", "P-3" }, im.GetAllLatestItems().Select(i => i.ItemNum));
            // Setting the system Units property to the unit name "Meter" resolves to unit id 2.
            var nut = im.CreateItem(new ItemPropertyData("P-4") { PropVals = { [Sys("Units")] = "Meter" } });
            Assert.Equal((cn.WebServiceManager.ItemService.GetLatestItemByItemNumber("P-4").Id, 2L), (nut.Id, nut.UnitId));

            // For an existing item, created is false and the editable copy is one version ahead.
            var edit = im.GetEditableItem("P-1", out bool created);
            Assert.False(created);
            Assert.Equal(bolt.VerNum + 1, edit.VerNum);

            // A missing number creates the item in the given category.
            var fresh = im.GetEditableItem("P-9", out created, toolCat);
            Assert.True(created && fresh.ItemNum == "P-9" && fresh.Cat.CatId == toolCat);

            cn.WebServiceManager.SecurityService.UpdateACL(p2.MasterId, new[] { new ACE { UserGrpId = server.LoggedInUserId, PermisArray = new[] { new AccessPermis { Id = 1 } } } }, PrpgType.ROOT);
            // The lookups run on a background task with a five-second limit, so a hang fails the
            // test instead of blocking it.
            var hidden = System.Threading.Tasks.Task.Run(() => (im.ItemExists("P-2"), string.Concat(im.GetAllLatestItems().Select(i => i.ItemNum))));
            Assert.Same(hidden, await System.Threading.Tasks.Task.WhenAny(hidden, System.Threading.Tasks.Task.Delay(5000)));
            // After the ACL change P-2 can no longer be seen: ItemExists fails and the listing
            // leaves it out.
            Assert.Equal((false, "P-1P-3P-4"), await hidden);
        }

        [Fact]
        public void GetEditableItemReleasesTheNumberOnFailure()
        {
            server.NumberingSchemes.Clear();
            var ex = Assert.Throws<Exception>(() => im.GetEditableItem("P-1", out _));
            Assert.Contains(Resources.MappedNumberingSchemeNotFound, ex.Message);
            // No item may remain on the server after the failure, so the number taken for P-1 must
            // have been released.
            Assert.Empty(server.Items);
        }

        [Fact]
        public void UpdateProperties()
        {
            var item = im.CreateItem(new ItemPropertyData("P-1") { PropVals = { [material] = "Steel" } });
            // Values equal to the stored ones, with the empty Title among them, produce no new
            // item, so the returned id stays the same.
            var unchanged = im.UpdateProperties(im.GetEditableItem("P-1", out _), new Dictionary<PropertyDefinition, object> { [material] = "Steel", [Sys("Title")] = "" }, true);
            Assert.Equal(item.Id, unchanged.Id);

            // The category is matched by name regardless of case ("tool"), and the unit by its
            // name.
            var changed = im.UpdateProperties(im.GetEditableItem("P-1", out _), new Dictionary<PropertyDefinition, object>
            { [material] = "Brass", [Sys("Title")] = "Nut", [Sys("CategoryName")] = "tool", [Sys("Units")] = "Meter" }, true);
            Assert.Equal(("Nut", "Tool", 2L), (changed.Title, changed.Cat.CatName, changed.UnitId));
            Assert.Equal("Brass", Val(changed, material));

            // Changing the number throws ItemRenumberingIsNotSupported.
            var renumber = Assert.Throws<Exception>(() => im.UpdateProperties(im.GetEditableItem("P-1", out _), new Dictionary<PropertyDefinition, object> { [Sys("Number")] = "P-2" }, true));
            Assert.Contains(Resources.ItemRenumberingIsNotSupported, renumber.Message);
            // The last stored item is still the one from the successful update, so the failed
            // renumbering added nothing.
            Assert.Equal(changed.Id, server.Items.Last().Id);
        }
    }
}
