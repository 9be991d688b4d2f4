/*
 * Checks PropertyMaster on a server filled with property definitions, values, categories,
 * content-source mappings and file contents. Definitions are found by display name and class,
 * values are read for several entities with per-call or per-type defaults, an item number is read
 * from mapped file properties, and image bytes are scaled into thumbnails. Each fact builds its
 * own VaultServer and Connection, so definitions added in one test are not seen in another.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using Autodesk.Connectivity.WebServices;
using Autodesk.Connectivity.WebServicesTools;
using Autodesk.DataManagement.Client.Framework.Vault.Currency.Properties;
using Ixsato.EVVETIA.Common4VLT;
using Xunit;
using static Ixsato.EVVETIA.Common4VLT.Enums;
using Folder = Autodesk.DataManagement.Client.Framework.Vault.Currency.Entities.Folder;
using T = Autodesk.DataManagement.Client.Framework.Vault.Currency.Properties.PropertyDefinition.PropertyDataType;

namespace Common4VLT.Tests
{
    public class PropertyTests
    {
        [Fact]
        public void PropertyMasterFindsDefinitionsAndReadsValues()
        {
            var server = new VaultServer();
            var cn = TestServer.Connect(server);
            var folder = FolderMaster.FolderAvailable(cn, "$/A");
            // Description applies to folders and files, Qty only to folders, State only to items.
            var desc = server.AddPropertyDefinition("Description", T.String, new[] { "FLDR", "FILE" });
            var qty = server.AddPropertyDefinition("Qty", T.Numeric, new[] { "FLDR" }, 5);
            var state = server.AddPropertyDefinition("State", T.String, new[] { "ITEM" });
            // "Released" is the only value in State's list, so GetEnumeratedPropVal can accept
            // "Released" and reject "Draft".
            state.ValueList.Add(new PropertyDefinition.EnumeratedValue("Released"));
            server.SetPropertyValue("FLDR", folder.Id, desc.Id, "Top");
            var cat = server.AddCategory("FLDR", "Project", false, desc.Id, qty.Id);

            // Display names match case-insensitively. A name whose definition does not apply to
            // the asked class, here State for FLDR, throws.
            Assert.Same(desc, PropertyMaster.GetVdfPropDefDictByPropDispNames(cn, ClassIds.FLDR, new Dictionary<string, object> { ["description"] = 1 }).Keys.Single());
            Assert.Throws<Exception>(() => PropertyMaster.GetVdfPropDefDictByPropDispNames(cn, ClassIds.FLDR, new Dictionary<string, object> { ["State"] = 1 }));
            // ClassIds.N_A finds State without a class check, while FLDR throws. Adding the
            // IncludeSystem filter to a Description lookup also throws.
            Assert.Same(state, PropertyMaster.GetPropDefsByPropDispNames(cn, new[] { "State" }, ClassIds.N_A).Single());
            Assert.Throws<Exception>(() => PropertyMaster.GetPropDefsByPropDispNames(cn, new[] { "State" }, ClassIds.FLDR));
            Assert.Throws<Exception>(() => PropertyMaster.GetPropDefsByPropDispNames(cn, new[] { "Description" }, ClassIds.FLDR, PropertyDefinitionFilter.IncludeSystem));
            // FLDR definitions include the system ones, Category Name and Name, and come back
            // sorted by display name.
            Assert.Equal(new[] { "Category Name", "Description", "Name", "Qty" }, PropertyMaster.GetPropertyDefinitionsWithFriendlyDataType(cn, ClassIds.FLDR).Select(p => p.DisplayName));

            Assert.Equal("Released", PropertyMaster.GetEnumeratedPropVal(state, "Released", true));
            Assert.Null(PropertyMaster.GetEnumeratedPropVal(state, "Draft", true));
            // GetPropInstParamArray passes "Draft" through unchanged, with no check against
            // State's list.
            Assert.Equal("Draft", PropertyMaster.GetPropInstParamArray(new Dictionary<PropertyDefinition, object> { [state] = "Draft" }).Items.Single().Val);
            // A category returns its user-defined ids in the order given, and an unknown id such
            // as -5 gives an empty array.
            Assert.Equal(new[] { desc.Id, qty.Id }, PropertyMaster.GetUserDefinedPropDefIdsByCategory(cn.WebServiceManager, cat.ID));
            Assert.Empty(PropertyMaster.GetUserDefinedPropDefIdsByCategory(cn.WebServiceManager, -5));

            // The ids are the folder and its parent; only the folder has a Description value.
            long[] ids = { folder.Id, folder.ParId };
            // The result follows the order of ids: "Top" for the folder and the given default "-"
            // for the parent. An unknown definition id throws.
            Assert.Equal(new object[] { "Top", "-" }, PropertyMaster.GetSinglePropVal(cn, ClassIds.FLDR, ids, desc.Id, "-"));
            Assert.Throws<Exception>(() => PropertyMaster.GetSinglePropVal(cn, ClassIds.FLDR, ids, -1, "-"));
            // GetEntsPropVals keys its result by entity id. Missing values become the type default
            // ("" for string, 0 for numeric), and a defaults array whose length differs from the
            // name count throws.
            var ents = PropertyMaster.GetEntsPropVals(cn, ClassIds.FLDR, ids, new[] { "Description", "Qty" });
            Assert.Equal(new object[] { "Top", 0 }, ents[folder.Id]);
            Assert.Equal(new object[] { "", 0 }, ents[folder.ParId]);
            Assert.Throws<Exception>(() => PropertyMaster.GetEntsPropVals(cn, ClassIds.FLDR, ids, new[] { "Description", "Qty" }, new object[1]));
            // Here the parent's Qty reads as 5, and a defaults array of two for one definition
            // throws.
            Assert.Equal(5, PropertyMaster.GetPropVals(cn, ClassIds.FLDR, ids, new[] { desc, qty })[folder.ParId][qty]);
            Assert.Throws<Exception>(() => PropertyMaster.GetPropVals(cn, ClassIds.FLDR, ids, new[] { desc }, new object[2]));
            var entity = new Folder(cn, folder);
            // For a single entity the given defaults fill gaps: Description is "Top", and Qty
            // takes "x".
            Assert.Equal(new object[] { "Top", "x" }, PropertyMaster.GetPropVals(cn, entity, new[] { "Description", "Qty" }, new object[] { "-", "x" }));
            Assert.Throws<Exception>(() => PropertyMaster.GetPropVals(cn, entity, new[] { desc }, new object[2]));
            // Type defaults: string gives "", bool gives false and date gives DateTime.MinValue.
            Assert.Equal(new object[] { "", false, DateTime.MinValue },
                PropertyMaster.GetDefaultPropValues(new[] { desc, server.AddPropertyDefinition("B", T.Bool, new string[0]), server.AddPropertyDefinition("D", T.Date, new string[0]) }));
            // Skipping the first two FLDR definitions leaves a string and a numeric one, so the
            // numeric default reads as 0.
            Assert.Equal(new object[] { "", 0 }, PropertyMaster.GetDefaultPropValues(cn.WebServiceManager.PropertyService.GetPropertyDefinitionsByEntityClassId("FLDR").Skip(2).ToArray()));
        }

        [Fact]
        public void GetItemNumberByFilePropertiesReadsTheMappedBomOrComponentPropertyInReadOrder()
        {
            var server = new VaultServer();
            var cn = TestServer.Connect(server);
            var folder = new Folder(cn, FolderMaster.FolderAvailable(cn, "$/A"));
            // Builds a BOM whose property 7 has moniker "partnumber" and one component value, so
            // each file carries its own part number.
            BOM Bom(string number) => new BOM { PropArray = new[] { new BOMProp { Id = 7, Moniker = "partnumber" } }, CompAttrArray = new[] { new BOMCompAttr { Id = 1, PropId = 7, Val = number } } };
            var a = ConditionTests.File(cn, folder, "a.ipt", null, Bom("P-100"));
            var b = ConditionTests.File(cn, folder, "b.ipt", null, Bom("P-200"));
            var c = ConditionTests.File(cn, folder, "c.txt", null, Bom("P-300"));
            // With no content source provider or mapping in place, no item number is found.
            Assert.Null(PropertyMaster.GetItemNumberByFileProperties(a));

            var provider = server.AddContentSourceProvider("CAD");
            server.ContentSourceIdsByExtension[".ipt"] = provider.Id;
            var map = cn.PropertyManager.GetPropertyDefinitionBySystemName(SystemPropertyDefinitionIds.MapFileNumbering);
            // Two read mappings feed MapFileNumbering for the .ipt provider: StockNumber with 1
            // and PartNumber with 2.
            server.AddMapping(map, SystemPropertyDefinitionIds.MapFileNumbering, provider, "PartNumber", MappingDirection.Read, 2);
            server.AddMapping(map, SystemPropertyDefinitionIds.MapFileNumbering, provider, "StockNumber", MappingDirection.Read, 1);
            server.FileContents[a.EntityIterationId].ComponentProperties["StockNumber"] = " ";
            server.FileContents[b.EntityIterationId].ComponentProperties["StockNumber"] = "S-1";
            // a's StockNumber is blank, so the PartNumber value P-100 is used. b's StockNumber
            // "S-1" wins. c.txt has no provider for its extension and gives null.
            Assert.Equal("P-100", PropertyMaster.GetItemNumberByFileProperties(a));
            Assert.Equal("S-1", PropertyMaster.GetItemNumberByFileProperties(b));
            Assert.Null(PropertyMaster.GetItemNumberByFileProperties(c));
        }

        [Fact]
        public void GetThumbnailScalesAnImageAndGivesNullForOtherBytes()
        {
            var stream = new MemoryStream();
            new Bitmap(40, 30).Save(stream, ImageFormat.Png);
            // A 40×30 PNG scaled to 16×12 keeps its size exactly. Bytes that are not an image, or
            // a value that is not a byte array, give null.
            Assert.Equal(new Size(16, 12), PropertyMaster.GetThumbnail(stream.ToArray(), 16, 12).Size);
            Assert.Null(PropertyMaster.GetThumbnail(new byte[] { 1, 2, 3 }, 16, 12));
            Assert.Null(PropertyMaster.GetThumbnail("text", 16, 12));
        }
    }
}
