// Stand-in for the SDK's ItemService: items, item numbers, BOM links and promotion.
using System;
using Autodesk.Connectivity.WebServicesTools;

namespace Autodesk.Connectivity.WebServices
{
    public class ItemService
    {
        readonly VaultServer _server;
        internal ItemService(VaultServer server) { _server = server; }

        public UnitOfMeasure[] GetAllUnitsOfMeasure() => throw VaultServer.Later("items");
        public Item[] FindItemRevisionsBySearchConditions(SrchCond[] conditions, SrchSort[] sortConditions, bool latestOnly, ref string bookmark, out SrchStatus searchStatus) => throw VaultServer.Later("items");
        public Item GetLatestItemByItemNumber(string itemNumber) => throw VaultServer.Later("items");
        public Item GetLatestItemByItemMasterId(long itemMasterId) => throw VaultServer.Later("items");
        public Item[] GetItemsByIds(long[] itemIds) => throw VaultServer.Later("items");
        public Item[] EditItems(long[] itemRevisionIds) => throw VaultServer.Later("items");
        public Item AddItemRevision(long categoryId) => throw VaultServer.Later("items");
        public ItemNum[] AddItemNumbers(long[] itemMasterIds, long[] numberingSchemeIds, StringArray[] fieldInputs, out ProductRestric[] restrictions) => throw VaultServer.Later("items");
        public void CommitItemNumbers(long[] itemMasterIds, string[] itemNumbers) => throw VaultServer.Later("items");
        public void DeleteUnusedItemNumbers(long[] itemMasterIds) => throw VaultServer.Later("items");
        public void UndoEditItems(long[] itemIds) => throw VaultServer.Later("items");
        public void DeleteUncommittedItems(bool allUsers) => throw VaultServer.Later("items");
        public Item[] UpdateItemProperties(long[] itemRevisionIds, PropInstParamArray[] propInstParamArrays) => throw VaultServer.Later("items");
        public void UpdateAndCommitItems(Item[] items) => throw VaultServer.Later("items");
        public Item[] UpdateItemCategories(long[] itemMasterIds, long[] categoryIds, string comment) => throw VaultServer.Later("items");
        public ItemFileAssoc[] GetItemFileAssociationsByItemIds(long[] itemIds, ItemFileLnkTypOpt linkTypeOptions) => throw VaultServer.Later("items");
        public ItemAssoc[] GetItemBOMAssociationsByItemIds(long[] itemIds, bool recurse) => throw VaultServer.Later("items");
        public void AddFilesToPromote(long[] fileIds, ItemAssignAll assignAll, bool assignAllToItem) => throw VaultServer.Later("items");
        public void UpdatePromoteComponents(long[] itemRevisionIds, ItemAssignAll assignAll, bool assignAllToItem) => throw VaultServer.Later("items");
        public GetPromoteOrderResults GetPromoteComponentOrder(out DateTime timestamp) => throw VaultServer.Later("items");
        public void PromoteComponents(DateTime timestamp, long[] componentIds) => throw VaultServer.Later("items");
        public void PromoteComponentLinks(long[] componentIds) => throw VaultServer.Later("items");
        public ItemsAndFiles GetPromoteComponentsResults(DateTime timestamp) => throw VaultServer.Later("items");
    }
}
