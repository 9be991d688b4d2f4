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
            material = server.AddPropertyDefinition("Material", PropType.String, new[] { "ITEM" });
            partCat = server.AddCategory("ITEM", "Part", true, material.Id).ID;
            toolCat = server.AddCategory("ITEM", "Tool").ID;
            server.Units.Add(new UnitOfMeasure { Id = 1, UnitName = "Each", Abbr = "ea", BaseUofMID = 1, Conversion = 1 });
            server.Units.Add(new UnitOfMeasure { Id = 2, UnitName = "Meter", Abbr = "m", BaseUofMID = 2, Conversion = 1 });
            server.Units.Add(new UnitOfMeasure { Id = 3, UnitName = "Millimeter", Abbr = "mm", BaseUofMID = 2, Conversion = 1000 });
            server.NumberingSchemes.Add(new NumSchm { SchmID = 50, Name = "EVVETIA free", EntClassId = "ITEM", IsDflt = true, FieldArray = new[] { new NumSchmField { FieldTyp = FieldType.FreeText } } });
        }

        PropertyDefinition Sys(string name) => cn.PropertyManager.GetPropertyDefinitionBySystemName(name);
        object Val(Item item, PropertyDefinition def) => cn.PropertyManager.GetPropertyValue(new Autodesk.DataManagement.Client.Framework.Vault.Currency.Entities.ItemRevision(cn, item), def, null);

        [Fact]
        public void UnitsAndCategories()
        {
            Assert.Equal(3, im.Uoms.Count());
            Assert.Equal("Meter", im.UomById(2).UnitName);
            Assert.True(im.UomByUnitAbbreviationAvailable("MM", out var mm) && mm.Id == 3);
            Assert.False(im.UomByUnitNameAvailable("Liter", out _));
            Assert.True(im.TryConvertQty(2, 1.5, 3, out double qty) && qty == 1500);
            Assert.False(im.TryConvertQty(1, 1, 2, out _));
            Assert.Throws<Exception>(() => im.TryConvertQty(9, 1, 2, out _));
            Assert.Throws<Exception>(() => im.TryConvertQty(1, 1, 9, out _));
            Assert.Equal(new[] { "Part", "Tool" }, im.Cats.Select(c => c.Name));
            Assert.Equal(partCat, im.CatDefault.Id);
        }

        [Fact]
        public void CreateFindAndEditItems()
        {
            server.SearchPageSize = 2;
            var data = new ItemPropertyData("P-1") { Title = "Bolt", Description = "M8", Uom = im.UomById(3) };
            data.PropVals[material] = "Steel";
            var bolt = im.CreateItem(data);
            Assert.Equal(("P-1", "Bolt", "M8", 3L, "Part"), (bolt.ItemNum, bolt.Title, bolt.Detail, bolt.UnitId, bolt.Cat.CatName));
            Assert.Equal("Steel", Val(bolt, material));
            im.CreateItem("P-2", toolCat);
            im.CreateItem("P-3");
            Assert.Contains("P-1" + Resources.ItemAlreadyExists, Assert.Throws<Exception>(() => im.CreateItem("P-1")).Message);

            Assert.True(im.ItemExists("P-2") && im.ItemExists("P-3", out var p3) && p3.ItemNum == "P-3");
            Assert.True(ItemMaster.ItemExists(cn, "p-2", out var p2) && p2.Cat.CatName == "Tool");
            Assert.False(im.ItemExists("P-4") || im.ItemExists(" "));
            Assert.Equal(new[] { "P-1", "P-2", "P-3" }, im.GetAllLatestItems().Select(i => i.ItemNum));

            var edit = im.GetEditableItem("P-1", out bool created);
            Assert.False(created);
            Assert.Equal(bolt.VerNum + 1, edit.VerNum);

            var fresh = im.GetEditableItem("P-9", out created, toolCat);
            Assert.True(created && fresh.ItemNum == "P-9" && fresh.Cat.CatId == toolCat);
        }

        [Fact]
        public void GetEditableItemReleasesTheNumberOnFailure()
        {
            server.NumberingSchemes.Clear();
            var ex = Assert.Throws<Exception>(() => im.GetEditableItem("P-1", out _));
            Assert.Contains(Resources.MappedNumberingSchemeNotFound, ex.Message);
            Assert.Empty(server.Items);
        }

        [Fact]
        public void UpdateProperties()
        {
            var item = im.CreateItem(new ItemPropertyData("P-1") { PropVals = { [material] = "Steel" } });
            var unchanged = im.UpdateProperties(im.GetEditableItem("P-1", out _), new Dictionary<PropertyDefinition, object> { [material] = "Steel", [Sys("Title")] = "" }, true);
            Assert.Equal(item.Id, unchanged.Id);

            var changed = im.UpdateProperties(im.GetEditableItem("P-1", out _), new Dictionary<PropertyDefinition, object>
            { [material] = "Brass", [Sys("Title")] = "Nut", [Sys("CategoryName")] = "tool", [Sys("Units")] = "Meter" }, true);
            Assert.Equal(("Nut", "Tool", 2L), (changed.Title, changed.Cat.CatName, changed.UnitId));
            Assert.Equal("Brass", Val(changed, material));

            var renumber = Assert.Throws<Exception>(() => im.UpdateProperties(im.GetEditableItem("P-1", out _), new Dictionary<PropertyDefinition, object> { [Sys("Number")] = "P-2" }, true));
            Assert.Contains(Resources.ItemRenumberingIsNotSupported, renumber.Message);
            Assert.Equal(changed.Id, server.Items.Last().Id);
        }
    }
}
