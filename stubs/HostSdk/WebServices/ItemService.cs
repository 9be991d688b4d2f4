// Stand-in for the SDK's ItemService: items, item numbers, BOM links and promotion.
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Connectivity.WebServicesTools;

namespace Autodesk.Connectivity.WebServices
{
    public class ItemService
    {
        readonly VaultServer _server;
        internal ItemService(VaultServer server) { _server = server; }

        public UnitOfMeasure[] GetAllUnitsOfMeasure() => _server.Units.ToArray();

        /// <summary>Operator 3 (is exactly) on the item's stored property values; no conditions find every item.
        /// Items the logged-in user may not read count in TotalHits but are left out of their page; an empty page comes back null.</summary>
        public Item[] FindItemRevisionsBySearchConditions(SrchCond[] conditions, SrchSort[] sortConditions, bool latestOnly, ref string bookmark, out SrchStatus searchStatus)
        {
            var items = latestOnly ? _server.LatestItems : _server.Items.Where(i => !_server.ItemEdits.Contains(i));
            // The sortConditions argument is not used in this stub, unlike Vault, which orders the
            // hits by those sort conditions.
            return _server.Page(items.Where(i => _server.Matches("ITEM", i.Id, conditions)), ref bookmark, out searchStatus, i => i.MasterId);
        }

        public Item GetLatestItemByItemNumber(string itemNumber) =>
            _server.LatestItems.FirstOrDefault(i => i.ItemNum == itemNumber) ?? throw VaultServer.Error("No item with number " + itemNumber + ".");

        public Item GetLatestItemByItemMasterId(long itemMasterId) =>
            _server.LatestItems.FirstOrDefault(i => i.MasterId == itemMasterId) ?? throw VaultServer.Error("No item with master id " + itemMasterId + ".");

        public Item[] GetItemsByIds(long[] itemIds) => itemIds.Select(_server.ItemById).ToArray();

        /// <summary>The edit copy of each revision: the open one, or a new version of the latest.</summary>
        public Item[] EditItems(long[] itemRevisionIds) => itemRevisionIds.Select(revId => _server.ItemEdits.FirstOrDefault(i => i.RevId == revId)
            ?? _server.EditCopy(_server.LatestItems.FirstOrDefault(i => i.RevId == revId) ?? throw VaultServer.Error("No item revision " + revId + "."))).ToArray();

        public Item AddItemRevision(long categoryId)
        {
            var cat = _server.Categories.FirstOrDefault(c => c.ID == categoryId && c.AssociatedEntityClass.ServerId == "ITEM") ?? throw VaultServer.Error("No item category " + categoryId + ".");
            var item = new Item { Id = _server.NewId(), Title = "", Detail = "", Comm = "", Cat = VaultServer.CatInfoOf(cat) };
            item.MasterId = item.RevId = item.Id;
            _server.Items.Add(item);
            _server.ItemEdits.Add(item);
            _server.StoreItemValues(item);
            return item;
        }

        /// <summary>Each number is the scheme's field inputs in a row; a number in use is refused.</summary>
        public ItemNum[] AddItemNumbers(long[] itemMasterIds, long[] numberingSchemeIds, StringArray[] fieldInputs, out ProductRestric[] restrictions)
        {
            restrictions = new ProductRestric[0];
            return itemMasterIds.Select((masterId, i) =>
            {
                if (!_server.NumberingSchemes.Any(s => s.SchmID == numberingSchemeIds[i])) throw VaultServer.Error("No numbering scheme " + numberingSchemeIds[i] + ".");
                string number = string.Concat(fieldInputs[i].Items);
                if (_server.ItemNumberInUse(number)) throw VaultServer.Error("The item number " + number + " is in use.");
                _server.PendingItemNumbers[masterId] = number;
                return new ItemNum { ItemMasterId = masterId, ItemNum1 = number };
            }).ToArray();
        }

        public void CommitItemNumbers(long[] itemMasterIds, string[] itemNumbers)
        {
            for (int i = 0; i < itemMasterIds.Length; i++)
            {
                _server.PendingItemNumbers.Remove(itemMasterIds[i]);
                foreach (var item in _server.Items.Where(it => it.MasterId == itemMasterIds[i]).ToList())
                {
                    item.ItemNum = itemNumbers[i];
                    _server.StoreItemValues(item);
                }
            }
        }

        public void DeleteUnusedItemNumbers(long[] itemMasterIds)
        {
            foreach (long id in itemMasterIds) _server.PendingItemNumbers.Remove(id);
        }

        public void UndoEditItems(long[] itemIds)
        {
            foreach (var item in GetItemsByIds(itemIds))
                _server.RemoveItem(_server.ItemEdits.Contains(item) ? item : throw VaultServer.Error("The item " + item.ItemNum + " is not in edit."));
        }

        public void DeleteUncommittedItems(bool allUsers)
        {
            // The allUsers flag is ignored here and every open edit copy is removed, unlike Vault,
            // where false limits the deletion to the current user's uncommitted items.
            foreach (var item in _server.ItemEdits.ToList()) _server.RemoveItem(item);
        }

        public Item[] UpdateItemProperties(long[] itemRevisionIds, PropInstParamArray[] propInstParamArrays)
        {
            return itemRevisionIds.Select((revId, i) =>
            {
                var item = _server.ItemEdits.FirstOrDefault(it => it.RevId == revId) ?? throw VaultServer.Error("The item revision " + revId + " is not in edit.");
                foreach (var p in propInstParamArrays[i].Items) _server.SetPropertyValue("ITEM", item.Id, p.PropDefId, p.Val);
                return item;
            }).ToArray();
        }

        /// <summary>Stores the fields of each edit copy and commits it.</summary>
        public void UpdateAndCommitItems(Item[] items)
        {
            foreach (var item in items)
            {
                var stored = _server.ItemById(item.Id);
                if (!_server.ItemEdits.Remove(stored)) throw VaultServer.Error("The item " + item.ItemNum + " is not in edit.");
                stored.Title = item.Title; stored.Detail = item.Detail; stored.Comm = item.Comm; stored.UnitId = item.UnitId; stored.LfCycStateId = item.LfCycStateId;
                _server.StoreItemValues(stored);
            }
        }

        /// <summary>Each item gets a new committed version in its new category.</summary>
        public Item[] UpdateItemCategories(long[] itemMasterIds, long[] categoryIds, string comment)
        {
            return itemMasterIds.Select((masterId, i) =>
            {
                var cat = _server.Categories.First(c => c.ID == categoryIds[i]);
                var item = _server.EditCopy(GetLatestItemByItemMasterId(masterId));
                item.Cat = VaultServer.CatInfoOf(cat);
                item.Comm = comment;
                UpdateAndCommitItems(new[] { item });
                return item;
            }).ToArray();
        }

        public ItemFileAssoc[] GetItemFileAssociationsByItemIds(long[] itemIds, ItemFileLnkTypOpt linkTypeOptions) =>
            _server.ItemFileLinks.Where(l => itemIds.Contains(l.ParItemId) && (l.Typ & linkTypeOptions) != 0).ToArray();

        public ItemAssoc[] GetItemBOMAssociationsByItemIds(long[] itemIds, bool recurse)
        {
            var links = _server.ItemBomLinks.Where(l => itemIds.Contains(l.ParItemID)).Select(l => new ItemAssoc
            { ParItemID = l.ParItemID, CldItemID = l.CldItemID, IsIncluded = l.IsIncluded, CldHasCldren = _server.ItemBomLinks.Any(c => c.ParItemID == l.CldItemID) }).ToArray();
            var children = links.Where(l => l.CldHasCldren).Select(l => l.CldItemID).Distinct().ToArray();
            return recurse && children.Length > 0 ? links.Concat(GetItemBOMAssociationsByItemIds(children, true)).ToArray() : links;
        }

        /// <summary>
        /// The assignAll and assignAllToItem arguments are ignored in this stub, unlike Vault,
        /// which uses them to decide how promoted files are assigned to items.
        /// </summary>
        public void AddFilesToPromote(long[] fileIds, ItemAssignAll assignAll, bool assignAllToItem) => _server.ToPromote.AddRange(fileIds.Select(id => _server.FileById(id).Id));

        /// <summary>Queues the latest version of the primary file of each item revision.</summary>
        public void UpdatePromoteComponents(long[] itemRevisionIds, ItemAssignAll assignAll, bool assignAllToItem) =>
            _server.ToPromote.AddRange(_server.ItemFileLinks.Where(l => l.Typ == ItemFileLnkTypOpt.Primary && itemRevisionIds.Contains(_server.ItemById(l.ParItemId).RevId))
                .Select(l => _server.LatestFile(_server.FileById(l.CldFileId).MasterId).Id));

        /// <summary>The queued files first, then the files they hold as children.</summary>
        public GetPromoteOrderResults GetPromoteComponentOrder(out DateTime timestamp)
        {
            timestamp = _server.PromoteStamp = DateTime.Now;
            long[] primary = _server.ToPromote.Distinct().ToArray();
            _server.ToPromote.Clear();
            _server.Promoted.Clear();
            return new GetPromoteOrderResults
            {
                PrimaryArray = primary,
                NonPrimaryArray = primary.SelectMany(id => _server.ChildFileIds(id)).Except(primary).Distinct().ToArray(),
            };
        }

        /// <summary>Each file's item: unchanged (status 1) when it is linked to this version, moved to it in an edit copy (2), or new (3).</summary>
        public void PromoteComponents(DateTime timestamp, long[] componentIds)
        {
            if (timestamp != _server.PromoteStamp) throw VaultServer.Error("The promotion order is out of date.");
            foreach (var file in componentIds.Select(_server.FileById))
            {
                var link = _server.LatestItems.SelectMany(i => _server.ItemFileLinks.Where(l => l.ParItemId == i.Id && l.Typ == ItemFileLnkTypOpt.Primary))
                    .FirstOrDefault(l => _server.FileById(l.CldFileId).MasterId == file.MasterId);
                if (link?.CldFileId == file.Id) { _server.Promoted.Add((_server.ItemById(link.ParItemId), 1)); continue; }
                Item item;
                if (link != null) item = EditItems(new[] { _server.ItemById(link.ParItemId).RevId })[0];
                else
                {
                    item = AddItemRevision(_server.Categories.First(c => c.IsDefault && c.AssociatedEntityClass.ServerId == "ITEM").ID);
                    item.Title = System.IO.Path.GetFileNameWithoutExtension(file.Name);
                    if (_server.ItemNumberInUse(item.Title)) throw VaultServer.Error("The item number " + item.Title + " is in use.");
                    CommitItemNumbers(new[] { item.MasterId }, new[] { item.Title });
                }
                _server.ItemFileLinks.RemoveAll(l => l.ParItemId == item.Id && l.Typ == ItemFileLnkTypOpt.Primary);
                _server.ItemFileLinks.Add(new ItemFileAssoc { ParItemId = item.Id, Typ = ItemFileLnkTypOpt.Primary, CldFileId = file.Id, FileName = file.Name });
                _server.Promoted.Add((item, link == null ? 3 : 2));
            }
        }

        /// <summary>Links the item of each parent file to the item of each child file given here.</summary>
        public void PromoteComponentLinks(long[] componentIds)
        {
            foreach (var parent in _server.Promoted.Select(p => p.Item).ToList())
                foreach (var fileLink in _server.ItemFileLinks.Where(l => l.ParItemId == parent.Id && l.Typ == ItemFileLnkTypOpt.Primary).ToList())
                    foreach (long cldFileId in _server.ChildFileIds(fileLink.CldFileId).Intersect(componentIds))
                        foreach (var child in _server.ItemFileLinks.Where(l => l.CldFileId == cldFileId && l.Typ == ItemFileLnkTypOpt.Primary).ToList())
                            if (!_server.ItemBomLinks.Any(b => b.ParItemID == parent.Id && b.CldItemID == child.ParItemId))
                                _server.ItemBomLinks.Add(new ItemAssoc { ParItemID = parent.Id, CldItemID = child.ParItemId, IsIncluded = true });
        }

        public ItemsAndFiles GetPromoteComponentsResults(DateTime timestamp) =>
            new ItemsAndFiles { ItemRevArray = _server.Promoted.Select(p => p.Item).ToArray(), StatusArray = _server.Promoted.Select(p => p.Status).ToArray() };
    }
}
