/*
 * Checks ConditionMaster, which decides whether a Vault entity passes a list of condition rules on
 * its property values and a list of category rules. Rule and File build the inputs: Rule copies a
 * property definition into a ConditionRule, and File adds a file through the connection's
 * FileManager and then sets its category. The first test runs each data type's conditions against
 * fixed folder values and then covers how rules combine. The second test repeats category and
 * condition matching for folders, files, items and custom entities.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Autodesk.Connectivity.WebServices;
using Autodesk.Connectivity.WebServicesTools;
using Autodesk.DataManagement.Client.Framework.Vault.Currency.Entities;
using Autodesk.DataManagement.Client.Framework.Vault.Currency.Properties;
using Ixsato.EVVETIA.Common4VLT;
using Ixsato.EVVETIA.Common4VLT.ConfigControls;
using Xunit;
using static Ixsato.EVVETIA.Common4VLT.Enums;
using Folder = Autodesk.DataManagement.Client.Framework.Vault.Currency.Entities.Folder;
using T = Autodesk.DataManagement.Client.Framework.Vault.Currency.Properties.PropertyDefinition.PropertyDataType;

namespace Common4VLT.Tests
{
    public class ConditionTests
    {
        /// <summary>
        /// The display name, id and data type (the enum's name) come from the definition. on=false
        /// gives an unchecked rule, which the matcher is expected to skip.
        /// </summary>
        internal static ConditionRule Rule(ClassIds c, PropertyDefinition d, string condition, string value, bool on = true) =>
            new ConditionRule { Checked = on, EntityClassId = c, DisplayName = d.DisplayName, PropDefId = d.Id, DataType = d.DataType.ToString(), Condition = condition, Value = value };

        /// <summary>A new file in the folder, in the category (a new file has none).</summary>
        internal static FileIteration File(Autodesk.DataManagement.Client.Framework.Vault.Currency.Connections.Connection cn, Folder folder, string name, CatInfo cat, BOM bom = null)
        {
            // The category is put on the service-level file object before FileIteration wraps it,
            // so the iteration reports that category.
            var file = cn.FileManager.AddFile(folder, name, "", DateTime.Now, null, bom, FileClassification.None, false, new MemoryStream(new byte[] { 1 }));
            var wsFile = cn.WebServiceManager.DocumentService.GetFilesByIds(new[] { file.EntityIterationId })[0];
            wsFile.Cat = cat;
            return new FileIteration(cn, wsFile);
        }

        [Fact]
        public void EachDataTypesConditionsAreEvaluatedOnTheEntitysValue()
        {
            var server = new VaultServer();
            var cn = TestServer.Connect(server);
            var folder = new Folder(cn, FolderMaster.FolderAvailable(cn, "$/A"));
            // Four folder definitions, one per data type, each given a value on the folder: text
            // Alpha-1, number 5, a date, and true.
            var defs = new[] { ("Text", T.String, (object)"Alpha-1"), ("Qty", T.Numeric, 5.0), ("Due", T.DateTime, new DateTime(2024, 3, 1)), ("Flag", T.Bool, true) }
                .Select(d => { var p = server.AddPropertyDefinition(d.Item1, d.Item2, new[] { "FLDR" }); server.SetPropertyValue("FLDR", folder.Id, p.Id, d.Item3); return p; }).ToArray();
            // Each case holds a definition index, a condition, its comparison text and the
            // expected result. Text compares regardless of case (Start al and IsEqual alpha-1
            // match Alpha-1), 4,5 is read as a number below 5, and dates are written as
            // year-month-day.
            var cases = new (int Def, string Condition, string Value, bool Expected)[]
            {
                (0, "Contains", "pha", true), (0, "NotContains", "pha", false), (0, "Start", "al", true), (0, "NotStart", "al", false), (0, "End", "-1", true),
                (0, "NotEnd", "x", true), (0, "IsEmpty", "", false), (0, "NotEmpty", "", true), (0, "IsEqual", "alpha-1", true), (0, "IsNotEqual", "alpha-1", false),
                (1, "Equal", "5", true), (1, "NotEqual", "5", false), (1, "GreaterThan", "4,5", true), (1, "LowerThan", "4", false), (1, "GreaterEqual", "5", true), (1, "LowerEqual", "4", false),
                (2, "Is", "2024-03-01", true), (2, "IsNot", "2024-03-01", false), (2, "IsGreaterThan", "2024-02-01", true), (2, "IsLessThan", "2024-02-01", false),
                (2, "IsGreaterThanOrEqualTo", "2024-03-01", true), (2, "IsLessThanOrEqualTo", "2024-02-01", false),
                (3, "Is", "True", true), (3, "Is", "false", false),
            };
            foreach (var c in cases)
                Assert.True(c.Expected == ConditionMaster.EntityMatchesConditions(cn, folder, new List<ConditionRule> { Rule(ClassIds.FLDR, defs[c.Def], c.Condition, c.Value) }), c.Condition + " " + c.Value);

            // By default every rule must hold, so yes followed by no fails. With the last argument
            // true, one matching rule is enough in either order, but a lone failing rule still
            // fails.
            var yes = Rule(ClassIds.FLDR, defs[0], "Start", "A");
            var no = Rule(ClassIds.FLDR, defs[1], "Equal", "6");
            Assert.False(ConditionMaster.EntityMatchesConditions(cn, folder, new List<ConditionRule> { yes, no }));
            Assert.True(ConditionMaster.EntityMatchesConditions(cn, folder, new List<ConditionRule> { no, yes }, true));
            Assert.False(ConditionMaster.EntityMatchesConditions(cn, folder, new List<ConditionRule> { no }, true));
            // The unchecked rule and the rule for another entity class (FILE) are skipped, so only
            // yes decides.
            Assert.True(ConditionMaster.EntityMatchesConditions(cn, folder, new List<ConditionRule> { yes, Rule(ClassIds.FLDR, defs[1], "Equal", "6", false), Rule(ClassIds.FILE, defs[1], "Equal", "6") }));
            var empty = new Folder(cn, FolderMaster.FolderAvailable(cn, "$/B"));
            // Folder $/B has no Text value. Start A fails there, while IsEmpty, NotContains and
            // IsNotEqual hold, so a missing value counts as empty.
            Assert.False(ConditionMaster.EntityMatchesConditions(cn, empty, new List<ConditionRule> { yes }));
            Assert.All(new[] { "IsEmpty", "NotContains", "IsNotEqual" }, c => Assert.True(ConditionMaster.EntityMatchesConditions(cn, empty, new List<ConditionRule> { Rule(ClassIds.FLDR, defs[0], c, "a") }), c));
            // A rule whose definition does not apply to folders makes the check throw instead of
            // counting as no match.
            Assert.Throws<Exception>(() => ConditionMaster.EntityMatchesConditions(cn, folder, new List<ConditionRule> { Rule(ClassIds.FLDR, server.AddPropertyDefinition("Other", T.String, new[] { "FILE" }), "IsEmpty", "") }));
        }

        [Fact]
        public void FilesItemsFoldersAndCustomEntitiesMatchByCategoryAndConditions()
        {
            var server = new VaultServer();
            var cn = TestServer.Connect(server);
            // One text definition that applies to all classes in VaultServer.EntityClassIds.
            var text = server.AddPropertyDefinition("Text", T.String, VaultServer.EntityClassIds);
            var entities = new List<IEntity>();
            // For each class, a category and a folder of that category are made, then the entity
            // under test: the folder itself, a file in it, an item revision, or a custom entity,
            // each in that category.
            foreach (string cls in new[] { "FLDR", "FILE", "ITEM", "CUSTENT" })
            {
                var cat = server.AddCategory(cls, cls + " category");
                var info = new CatInfo { CatId = cat.ID, CatName = cat.Name };
                var wsFolder = FolderMaster.FolderAvailable(cn, "$/" + cls);
                wsFolder.Cat = info;
                var folder = new Folder(cn, wsFolder);
                IEntity e = cls == "FLDR" ? folder
                    : cls == "FILE" ? File(cn, folder, "a.ipt", info)
                    : cls == "ITEM" ? new ItemRevision(cn, cn.WebServiceManager.ItemService.AddItemRevision(cat.ID))
                    : new CustomObject(cn, server.AddCustomEntity("CE", info));
                // The value is set under EntityIterationId, so that is the id the matcher must
                // read values by.
                server.SetPropertyValue(cls, e.EntityIterationId, text.Id, "match " + cls);
                var clsId = ParseClassId(cls);
                var catRules = new List<CategoryRule> { new CategoryRule { EntityClassId = clsId, CategoryId = cat.ID, Checked = true } };
                // No category has id -1, so this rule must fail.
                var otherCat = new List<CategoryRule> { new CategoryRule { EntityClassId = clsId, CategoryId = -1, Checked = true } };
                var condRules = new List<ConditionRule> { Rule(clsId, text, "Contains", cls) };
                Assert.True(ConditionMaster.EntityMatchesCategory(cn, e, catRules), cls);
                Assert.False(ConditionMaster.EntityMatchesCategory(cn, e, otherCat), cls);
                // The combined check needs both parts. It fails with the wrong category, and also
                // with the right category when an IsEmpty condition meets a filled value.
                Assert.True(ConditionMaster.EntityMatchesConditionsAndCategory(cn, e, condRules, catRules), cls);
                Assert.False(ConditionMaster.EntityMatchesConditionsAndCategory(cn, e, condRules, otherCat), cls);
                Assert.False(ConditionMaster.EntityMatchesConditionsAndCategory(cn, e, new List<ConditionRule> { Rule(clsId, text, "IsEmpty", "") }, catRules), cls);
            }
        }
    }
}
