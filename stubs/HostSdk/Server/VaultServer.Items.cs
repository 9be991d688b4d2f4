// Stand-in for the PDM server's items, numbering schemes, change orders, workflows, lifecycles and custom entities.
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Connectivity.WebServices;
using N = Autodesk.DataManagement.Client.Framework.Vault.Currency.Properties.PropertyDefinitionDictionary.PropertySystemNames;

namespace Autodesk.Connectivity.WebServicesTools
{
    public partial class VaultServer
    {
        /// <summary>Every version of every item, committed or in edit; the versions of one item share MasterId and RevId.
        /// Services hand out these stored objects, so an edit copy that a caller changes is what a commit stores.</summary>
        public List<Item> Items { get; } = new List<Item>();
        public List<UnitOfMeasure> Units { get; } = new List<UnitOfMeasure>();
        /// <summary>BOM links between item ids; CldHasCldren is computed when they are read.</summary>
        public List<ItemAssoc> ItemBomLinks { get; } = new List<ItemAssoc>();
        public List<ItemFileAssoc> ItemFileLinks { get; } = new List<ItemFileAssoc>();
        public List<NumSchm> NumberingSchemes { get; } = new List<NumSchm>();
        public List<LfCycDef> LifeCycles { get; } = new List<LfCycDef>();
        public List<ChangeOrder> ChangeOrders { get; } = new List<ChangeOrder>();
        public List<Workflow> Workflows { get; } = new List<Workflow>();
        public List<Routing> Routings { get; } = new List<Routing>();
        public List<CustEnt> CustomEntities { get; } = new List<CustEnt>();
        /// <summary>Hits per page of a search.</summary>
        public int SearchPageSize { get; set; } = 100;

        /// <summary>Item versions not yet committed (new items and edit copies).</summary>
        internal HashSet<Item> ItemEdits { get; } = new HashSet<Item>();
        /// <summary>Numbers added to item masters and not yet committed.</summary>
        internal Dictionary<long, string> PendingItemNumbers { get; } = new Dictionary<long, string>();

        /// <summary>Files queued for promotion, the last promotion's stamp, and its items with their status.</summary>
        internal List<long> ToPromote { get; } = new List<long>();
        internal DateTime PromoteStamp { get; set; }
        internal List<(Item Item, int Status)> Promoted { get; } = new List<(Item, int)>();

        internal Item ItemById(long id) => Items.FirstOrDefault(i => i.Id == id) ?? throw Error("No item with id " + id + ".");

        internal IEnumerable<Item> LatestItems => Items.Where(i => !ItemEdits.Contains(i)).GroupBy(i => i.MasterId).Select(g => g.OrderBy(i => i.VerNum).Last());

        internal bool ItemNumberInUse(string number) => Items.Any(i => i.ItemNum == number) || PendingItemNumbers.ContainsValue(number);

        internal void RemoveItem(Item item)
        {
            Items.Remove(item);
            ItemEdits.Remove(item);
            ItemFileLinks.RemoveAll(l => l.ParItemId == item.Id);
            ItemBomLinks.RemoveAll(l => l.ParItemID == item.Id);
            PropertyValues.Remove(("ITEM", item.Id));
        }

        /// <summary>A new version in edit with the item's fields, property values, file and BOM links.</summary>
        internal Item EditCopy(Item item)
        {
            var copy = new Item
            {
                Id = NewId(), MasterId = item.MasterId, RevId = item.RevId, ItemNum = item.ItemNum, Title = item.Title, Detail = item.Detail,
                Comm = item.Comm, UnitId = item.UnitId, VerNum = item.VerNum + 1, LfCycStateId = item.LfCycStateId, Cat = item.Cat,
            };
            Items.Add(copy);
            ItemEdits.Add(copy);
            if (PropertyValues.TryGetValue(("ITEM", item.Id), out var values)) PropertyValues[("ITEM", copy.Id)] = new Dictionary<long, object>(values);
            ItemFileLinks.AddRange(ItemFileLinks.Where(l => l.ParItemId == item.Id).Select(l => new ItemFileAssoc { ParItemId = copy.Id, Typ = l.Typ, CldFileId = l.CldFileId, FileName = l.FileName }).ToList());
            ItemBomLinks.AddRange(ItemBomLinks.Where(l => l.ParItemID == item.Id).Select(l => new ItemAssoc { ParItemID = copy.Id, CldItemID = l.CldItemID, IsIncluded = l.IsIncluded }).ToList());
            StoreItemValues(copy);
            return copy;
        }

        /// <summary>The item's fields as the values of its system properties; its class is the content source of its primary file ("" without one).</summary>
        internal void StoreItemValues(Item item)
        {
            var primary = ItemFileLinks.FirstOrDefault(l => l.ParItemId == item.Id && l.Typ == ItemFileLnkTypOpt.Primary);
            string itemClass = primary == null ? "" : ContentSourceProviders.FirstOrDefault(p => p.Id == ContentSourceId(primary.CldFileId))?.SystemName ?? "";
            foreach (var (name, value) in new[] { (N.ItemMasterNumber, item.ItemNum), (N.ItemMasterTitle, item.Title), (N.ItemDescription, item.Detail),
                (N.Category, item.Cat?.CatName), (N.ItemUnitsOfMeasure, Units.FirstOrDefault(u => u.Id == item.UnitId)?.UnitName), (N.Class, itemClass) })
                SetPropertyValue("ITEM", item.Id, PropertyDefinitions.First(p => p.SystemName == name).Id, value);
        }

        /// <summary>Whether every condition (is exactly, ignoring case) holds for the entity's stored values.</summary>
        internal bool Matches(string entityClassId, long entityId, SrchCond[] conditions) => (conditions ?? new SrchCond[0]).All(c => c.SrchOper == (long)SearchOperator.Equals
            ? string.Equals(GetPropertyValue(entityClassId, entityId, c.PropDefId)?.ToString(), c.SrchTxt, StringComparison.OrdinalIgnoreCase)
            : throw Error("Search operator " + c.SrchOper + " is not served."));

        /// <summary>A custom entity with its name stored as its "Name" value.</summary>
        public CustEnt AddCustomEntity(string name, CatInfo cat = null)
        {
            var ce = new CustEnt { Id = NewId(), Name = name, Cat = cat };
            CustomEntities.Add(ce);
            StoreSystemValues("CUSTENT", ce.Id, name, cat);
            return ce;
        }

        internal IEnumerable<long> ChildFileIds(long fileId) => FileAssociations.TryGetValue(fileId, out var a) ? a.Select(c => c.CldFileId) : new long[0];

        /// <summary>One page of the hits from the position in the bookmark; the bookmark then points past it.</summary>
        internal T[] Page<T>(IEnumerable<T> hits, ref string bookmark, out SrchStatus status, Func<T, long> masterId = null)
        {
            var all = hits.ToList();
            // Hits whose master's ACL denies the logged-in user read (permission 1) count in TotalHits but are left out of
            // the pages; an empty page then comes back null.
            var visible = masterId == null ? all : all.Where(h => !(EntityACLs.TryGetValue(masterId(h), out var acl)
                && acl.ACEArray.Any(e => e.UserGrpId == LoggedInUserId && e.PermisArray?.Any(p => p.Id == 1 && !p.Val) == true))).ToList();
            int from = string.IsNullOrEmpty(bookmark) ? 0 : int.Parse(bookmark);
            var page = visible.Skip(from).Take(SearchPageSize).ToArray();
            bookmark = (from + page.Length).ToString();
            status = new SrchStatus { TotalHits = all.Count };
            return page.Length == 0 && masterId != null ? null : page;
        }
    }
}
