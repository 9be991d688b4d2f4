/*
 * Wraps one Vault server connection to find, create, edit, promote and query items, and to map
 * item property values onto the properties of an item's linked file. Units of measure, item
 * categories, the default unit and the list of writable system properties are fetched on first use
 * and kept in private fields for the life of the instance. Item creation runs through CreateItem,
 * which calls GetEditableItem to add and number a new revision and then UpdateProperties to write
 * and commit values. UpdateProperties can also be called on its own with any item opened for
 * editing by GetEditableItem. Most methods record the step they are running in a local text and
 * rethrow failures as a new exception built from that text. UpdateItemByAssociatedFile instead
 * reports failures through its out parameters.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Autodesk.Connectivity.WebServices;
using Autodesk.DataManagement.Client.Framework.Vault.Currency.Connections;
using Autodesk.DataManagement.Client.Framework.Vault.Currency.Entities;
using Autodesk.DataManagement.Client.Framework.Vault.Currency.Properties;
using static Ixsato.EVVETIA.Common4VLT.Enums;

namespace Ixsato.EVVETIA.Common4VLT
{
    /// <summary>
    /// All instance members reach the server through the connection given to the constructor; the
    /// static helpers at the end take their connection or service as an argument instead, so they
    /// can be used without an instance.
    /// </summary>
    public class ItemMaster
    {

        #region private
        /// <summary>
        /// Backing field of the private Connection property, set once by the constructor and read
        /// by every instance member that calls the server.
        /// </summary>
        private Connection m_Connection;
        /// <summary>
        /// Null until Uoms is first read, then holds the full unit list returned by
        /// GetAllUnitsOfMeasure; it is never refreshed, so units added on the server later are not
        /// seen by this instance.
        /// </summary>
        private UnitOfMeasure[] m_AllUoms;
        /// <summary>
        /// Null until Cats is first read, then holds the item categories returned by the category
        /// service for the lifetime of the instance.
        /// </summary>
        private Cat[] m_AllCats;
        /// <summary>
        /// Filled by UomDefault; it stays null when no unit matched, which makes the next read of
        /// UomDefault query the vault option again.
        /// </summary>
        private UnitOfMeasure m_DefaultUom;
        /// <summary>
        /// Built once by WritableSystemProperties from the seven system names that UpdateProperties
        /// knows how to handle.
        /// </summary>
        private List<PropertyDefinition> m_ListWritableSystemProps;
        #endregion private

        #region constructors
        /// <summary>
        /// Only stores the connection; because every cache is lazy, a new instance makes no server
        /// call until one of its members is used.
        /// </summary>
        public ItemMaster(Connection vltCn)
        {
            Connection = vltCn;
        }
        #endregion constructors

        #region properties
        private Connection Connection
        {
            set { m_Connection = value; }
            get { return m_Connection; }
        }
        /// <summary>
        /// UomById, the two Available lookups, TryConvertQty, UomDefault and the unit case of
        /// UpdateProperties all search this cached list.
        /// </summary>
        public IEnumerable<UnitOfMeasure> Uoms
        {
            get
            {
                // The server is asked only while the field is null, so if the service returned
                // null the next read would ask again.
                if (m_AllUoms == null)
                { m_AllUoms = Connection.WebServiceManager.ItemService.GetAllUnitsOfMeasure(); }
                return m_AllUoms;
            }
        }
        /// <summary>
        /// Linear search of the cached units; returns null when no unit has the given id.
        /// </summary>
        public UnitOfMeasure UomById(long uomId)
        {
            return (Uoms.FirstOrDefault(u => u.Id == uomId));
        }
        /// <summary>
        /// Comparison ignores case under the invariant culture, so "KG" finds a unit abbreviated
        /// "kg"; when several units share an abbreviation the first in the cached list wins, and on
        /// no match uom is null and the result false.
        /// </summary>
        public bool UomByUnitAbbreviationAvailable(string uomAbbreviation, out UnitOfMeasure uom)
        {
            uom = (Uoms.FirstOrDefault(u => u.Abbr.Equals(uomAbbreviation, StringComparison.InvariantCultureIgnoreCase)));
            return uom != null;
        }
        /// <summary>
        /// Same rules as the abbreviation lookup, applied to UnitName; UpdateProperties resolves
        /// the ItemUnitsOfMeasure value through this method.
        /// </summary>
        public bool UomByUnitNameAvailable(string uomName, out UnitOfMeasure uom)
        {
            uom = (Uoms.FirstOrDefault(u => u.UnitName.Equals(uomName, StringComparison.InvariantCultureIgnoreCase)));
            return uom != null;
        }
        /// <summary>
        /// Converts through each unit's Conversion factor: trgQty = srcQty / src.Conversion *
        /// trg.Conversion. For example srcQty 2.5 with src.Conversion 1 and trg.Conversion 1000
        /// gives 2500. trgQty starts at -1, which is what the caller sees when no conversion is
        /// done.
        /// </summary>
        public bool TryConvertQty(long srcUomId, double srcQty, long trgUomId, out double trgQty)
        {
            //konverzi aplikuji jen na stejném základu jednotek
            trgQty = -1;
            // Equal ids skip the lookup entirely, so the quantity passes through unchanged even
            // when the id is not among the cached units.
            if (srcUomId == trgUomId) //stejná jednotka, nečekám hlášku u stejné unity
            {
                trgQty = srcQty; 
            }
            else
            {
                UnitOfMeasure srcUom = Uoms.FirstOrDefault(u => u.Id == srcUomId);
                UnitOfMeasure trgUom = Uoms.FirstOrDefault(u => u.Id == trgUomId);

                // Unknown ids throw instead of returning false; this only happens when the two ids
                // differ.
                if (srcUom == null) 
                { throw new Exception(string.Format(Common4VLT.Properties.Resources.NeznámýIdZdrojovéhomjv04VLT, srcUomId)); }
                if (trgUom == null) 
                { throw new Exception(string.Format(Common4VLT.Properties.Resources.NeznámýIdCílovéhomjv00VLT, trgUomId)); }
                // Units on different bases are left unconverted, so trgQty stays -1 and the method
                // returns false.
                if (srcUom.BaseUofMID == trgUom.BaseUofMID)
                { trgQty = ((srcQty / srcUom.Conversion) * trgUom.Conversion); }
            }
            // Success is read from the sign of trgQty, so a negative srcQty returns false even
            // when the units share a base.
            return (trgQty >= 0);
        }
        /// <summary>
        /// Loaded once from the category service for the item entity class; CatDefault and the
        /// first CreateItem overload look categories up by id in this list.
        /// </summary>
        public IEnumerable<Cat> Cats
        {
            get
            {
                if (m_AllCats == null)
                { m_AllCats = Connection.WebServiceManager.CategoryService.GetCategoriesByEntityClassId(Ixsato.EVVETIA.Common4VLT.Enums.ClassIds.ITEM.ToString(), true); }
                return m_AllCats;
            }
        }
        /// <summary>
        /// Convenience overload for callers that only need a yes or no; the found item is
        /// discarded.
        /// </summary>
        public bool ItemExists(string itemNumber)
        { Item exItem = null; return ItemExists(itemNumber, out exItem); }
        /// <summary>
        /// Delegates to the static overload with this instance's connection, so both instance
        /// overloads share one search.
        /// </summary>
        public bool ItemExists(string itemNumber, out Item item) { return ItemExists(Connection, itemNumber, out item); }
        /// <summary>Zjistí existenci položky podle čísla položky</summary>
        /// <param name="itemNumber">položkové číslo nebo číslo komponenty</param>
        /// <param name="item">cílová položka</param>
        /// <returns>true je-li k dispozici položka</returns>
        public static bool ItemExists(Connection vltCn, string itemNumber, out Item item)
        {
            item = null;

            // A null, empty or whitespace number returns false without any server call.
            if (!string.IsNullOrWhiteSpace(itemNumber))
            {
                List<Item> itemsList = new List<Item>();
                string bookmark = string.Empty;
                SrchStatus srchStatus = null;

                SrchCond srchCond = new SrchCond();
                // The condition matches the ItemMasterNumber property exactly, as a
                // single-property Must rule; its definition id is looked up through the property
                // manager on each call.
                srchCond.PropDefId = vltCn.PropertyManager.GetPropertyDefinitionBySystemName(PropertyDefinitionDictionary.PropertySystemNames.ItemMasterNumber).Id;
                srchCond.PropTyp = PropertySearchType.SingleProperty;
                srchCond.SrchOper = (long)SearchOperator.Equals; // is exactly
                srchCond.SrchRule = SearchRuleType.Must;
                srchCond.SrchTxt = itemNumber;

                // Pages are fetched until the collected count reaches TotalHits. The bookmark
                // carries the position between calls, and srchStatus is null only before the first
                // call. A null page (e.g. hits hidden by permissions) ends the search.
                while (srchStatus == null || itemsList.Count < srchStatus.TotalHits)
                {
                    var foundItems = vltCn.WebServiceManager.ItemService.FindItemRevisionsBySearchConditions(new SrchCond[] { srchCond }, null, true, ref bookmark, out srchStatus);
                    if (foundItems != null)
                    {
                        itemsList.AddRange(foundItems);
                    }
                    else { break; }
                }

                // When the search returns more than one revision, the first in server order is
                // returned.
                if (itemsList.Any()) { item = itemsList.FirstOrDefault(); }
            }

            return item != null;
        }
        /// <summary>Defaultní kategorie pro položky</summary>
        public Cat CatDefault
        {
            get
            {
                // Not cached: each read asks the category manager for the available item
                // categories, takes the one flagged IsDefault and returns the matching entry from
                // the cached Cats list, or null if that list has no entry with the same id.
                long defCatId = Connection.CategoryManager.GetAvailableCategories(Ixsato.EVVETIA.Common4VLT.Enums.ClassIds.ITEM.ToString()).FirstOrDefault(c => c.IsDefault).ID;
                return (Cats.FirstOrDefault(c => c.Id == defCatId)); 
            }
        }
        /// <summary>Defaultní jednotka pro položky</summary>
        public UnitOfMeasure UomDefault
        {
            get
            {
                // The vault option is read only while no default unit is cached.
                if (m_DefaultUom == null)
                {
                    // Vault needs Default value for Units of measure
                    var defUomId = Connection.WebServiceManager.KnowledgeVaultService.GetVaultOption(SystemVariables.DefaultUnitOfMeasure_ID);
                    // A blank option falls back to the first cached unit; otherwise ids are
                    // compared as text after trimming the option, so an option " 3 " matches the
                    // unit whose Id is 3.
                    if (string.IsNullOrWhiteSpace(defUomId)) { m_DefaultUom = Uoms.FirstOrDefault(); }
                    else { m_DefaultUom = Uoms.FirstOrDefault(u => u.Id.ToString().Equals(defUomId.ToString().Trim())); }
                }

                return m_DefaultUom;
            }
        }
        #endregion properties

        #region public methods
        /// <summary>Získá editovatelnou položku
        /// <para>získám existující položku nebo přidám novou pomocí ItemService.AddItemRevision</para>
        /// </summary>
        /// <param name="itemNumber">číslo položky</param>
        /// <param name="catId">číslo kategorie</param>
        /// <param name="itemCreated">+ položka založena?</param>
        /// <returns>editovatelná položka</returns>
        public Item GetEditableItem(string itemNumber, out bool itemCreated, long catId = -1)
        {
            // item ends up as the returned editable item, while item2 holds a newly added revision
            // only while it still needs rolling back if a later step throws.
            Item item = null;
            Item item2 = null;
            itemCreated = false;
            // Updated before each server step so the rethrown message names the step that was
            // running.
            string sSrc2VltAct = string.Empty;

            try
            {
                // An existing item is opened for editing through EditItems, and the first returned
                // item replaces the searched one.
                if (ItemExists(itemNumber, out item))
                {
                    sSrc2VltAct = string.Format(Common4VLT.Properties.Resources.InitItem, item.ItemNum);

                    item = Connection.WebServiceManager.ItemService.EditItems(new long[] { item.RevId }).FirstOrDefault();
                }
                else // item doesn't exist yet, need to add it
                {
                    sSrc2VltAct = Common4VLT.Properties.Resources.CreateItem;
                    // Any negative catId, including the default -1, means the default item
                    // category.
                    if (catId < 0)
                    { catId = this.CatDefault.Id; }

                    // The new revision is kept in item2 so the catch block can release its number
                    // and undo the edit if numbering fails.
                    item2 = Connection.WebServiceManager.ItemService.AddItemRevision(catId);

                    sSrc2VltAct = Common4VLT.Properties.Resources.AssignItemNumber;

                    // Only application-default item schemes whose lowercased name contains
                    // EVVETIAStatic.ItemNumSchema and that consist of exactly one free-text field
                    // are accepted, because the requested number is passed as the text of that
                    // single field; with no match the creation aborts.
                    NumSchm numSchm = Connection.WebServiceManager.NumberingService
                        .GetNumberingSchemes(Ixsato.EVVETIA.Common4VLT.Enums.ClassIds.ITEM.ToString(), NumSchmType.ApplicationDefault)
                        .FirstOrDefault(num => num.Name.ToLower().Contains(Common4VLT.EVVETIAStatic.ItemNumSchema)
                            && num.FieldArray.Length == 1 && num.FieldArray[0].FieldTyp == FieldType.FreeText);

                    if (numSchm == null) { throw new Exception(Ixsato.EVVETIA.Common4VLT.Properties.Resources.MappedNumberingSchemeNotFound); }

                    ProductRestric[] restrictions = null;
                    // One StringArray per master id and one string per scheme field, so the single
                    // free-text field receives itemNumber unchanged.
                    StringArray[] itemIds = new StringArray[] { new StringArray() { Items = new string[] { itemNumber } } };
                    sSrc2VltAct = string.Format(Common4VLT.Properties.Resources.AddItemNumber, itemNumber, item2.ItemNum, numSchm.Name);
                    ItemNum[] itemNums = Connection.WebServiceManager.ItemService.AddItemNumbers(
                        new long[] { item2.MasterId }, new long[] { numSchm.SchmID }, itemIds, out restrictions);

                    // Any reported product restriction aborts the creation; the restriction codes
                    // are joined with commas into the message.
                    if (restrictions != null && restrictions.Length > 0)
                    {
                        throw new Exception(
                           Ixsato.EVVETIA.Common4VLT.Properties.Resources.ProductRestrictionsError
                           + Ixsato.EVVETIA.Common4VLT.Properties.Resources.RestrictionOccured + ": "
                           + string.Join(",", restrictions.Select(r => r.Code).ToArray()));
                    }

                    // The first number returned is committed against its item master so it becomes
                    // the item's number.
                    ItemNum itemNum = itemNums.FirstOrDefault();
                    sSrc2VltAct = string.Format(Common4VLT.Properties.Resources.CommitItemNumber, itemNum.ItemNum1);
                    Connection.WebServiceManager.ItemService.CommitItemNumbers(new long[] { itemNum.ItemMasterId }, new string[] { itemNum.ItemNum1 });
                    sSrc2VltAct = string.Format(Common4VLT.Properties.Resources.UpdatedItem, itemNum.ItemNum1);
                    // Ownership moves to item and item2 is cleared, so failures from here on no
                    // longer trigger the number and edit rollback in the catch block.
                    item = item2;
                    item2 = null;
                    // Keeps the local copy consistent with the committed number before it is
                    // passed on to UpdateProperties.
                    item.ItemNum = itemNum.ItemNum1;
                    itemCreated = true;

                    sSrc2VltAct = string.Format(Common4VLT.Properties.Resources.CheckCatProp, item.Cat);
                    // vyřeším UDP u kategorie
                    var catPropDefs = new Dictionary<PropertyDefinition, object>();
                    // Collects the definitions of the user properties assigned to the new item's
                    // category, skipping ids the property manager cannot resolve, each with a null
                    // requested value.
                    foreach (long propDefId in Common4VLT.PropertyMaster.GetUserDefinedPropDefIdsByCategory(Connection.WebServiceManager, item.Cat.CatId))
                    {
                        PropertyDefinition propDef = Connection.PropertyManager.GetPropertyDefinitionById(propDefId);
                        if (propDef != null)
                        { catPropDefs.Add(propDef, null); }
                    }
                    sSrc2VltAct = string.Format(Common4VLT.Properties.Resources.SetCatPropValue, item.Cat);
                    // Runs without commit, so the item is returned still open for editing by the
                    // caller.
                    UpdateProperties(item, catPropDefs, false);
                }
            }
            catch (Exception exc)
            {
                #region deallocate
                // Each cleanup call has its own empty catch, so a failure to delete the unused
                // number does not stop the attempt to undo the edit.
                if (item2 != null)
                {
                    try { Connection.WebServiceManager.ItemService.DeleteUnusedItemNumbers(new long[] { item2.MasterId }); }
                    catch { }
                    try { Connection.WebServiceManager.ItemService.UndoEditItems(new long[] { item2.Id }); }
                    catch { }
                }
                #endregion deallocate
                // The original exception, the step text and this method are combined by
                // AdminMaster.GetExceptionMessage into the message of the new exception.
                throw new Exception(AdminMaster.GetExceptionMessage(exc, sSrc2VltAct, System.Reflection.MethodBase.GetCurrentMethod()));
            }

            return item;
        }
        /// <summary>Obsoleted by ItemMaster.GetEditableItem</summary>
        /// <returns>exception</returns>
        [Obsolete("použij GetEditableItem", true)]
        public bool EditableItemAvailable(string itemNumber, long itemCatId, out Item editableItem, out long origLfCycStateId, out bool itemCreated, out string msg)
        {
            // The attribute's error flag makes any call a compile error; the body only throws.
            throw new Exception();
        }
        /// <summary>Updates a vault Item.</summary>
        /// <param name="editableItem">editovaná položka</param>
        /// <param name="propertyValues">nová hodnota UD property</param>
        /// <param name="commitItem">zažádá item COMMIT i bez provedených změn</param>
        public Item UpdateProperties(Item editableItem, Dictionary<PropertyDefinition, object> propertyValues, bool commitItem = false)
        {
            // Holds the step text used in the rethrown message.
            string sSrcAct2Vlt = string.Empty;
            // item is replaced by server results along the way, and the last one is what the
            // caller gets back.
            Item item = editableItem;
            // Set when user properties or system fields were sent to the server; the commit block
            // uses it to choose between commit and undo.
            bool changed = false;

            try
            {
                // Get systémové vlastnosti
                sSrcAct2Vlt = Common4VLT.Properties.Resources.EvaluatingRequestedPropertiesChanges;
                var sysProps = new Dictionary<PropertyDefinition, object>();
                var usrProps = new Dictionary<PropertyDefinition, object>();

                // Values are split by IsSystem and each is passed through
                // PropertyMaster.GetEnumeratedPropVal before it is compared or written.
                foreach (var prop in propertyValues)
                {
                    if (prop.Key.IsSystem) { sysProps.Add(prop.Key, PropertyMaster.GetEnumeratedPropVal(prop.Key, prop.Value, false)); }
                    else { usrProps.Add(prop.Key, PropertyMaster.GetEnumeratedPropVal(prop.Key, prop.Value, false)); }
                }

                sSrcAct2Vlt = Common4VLT.Properties.Resources.CheckingChangedSystemProperties;
                // Update UD Props if value changed
                ItemRevision itemRevision = new ItemRevision(Connection, item);
                bool updateItem = false;
                EntityCategory cat = null;
                if (usrProps.Count > 0)
                {
                    sSrcAct2Vlt = Common4VLT.Properties.Resources.EvaluatingUDPropertiesChanges;
                    // Reads the current values of only the requested user properties for this
                    // revision.
                    var existingVltProperties = Connection.PropertyManager.GetPropertyValues(new IEntity[] { itemRevision },
                        usrProps.Keys, null).GetValues(itemRevision);

                    sSrcAct2Vlt = Common4VLT.Properties.Resources.ClearingUnchangedProperties;
                    // Supprimer les demandes de changementde valeur s'il n'y a pas de différence avec la valeur existante
                    foreach (var existingProp in existingVltProperties)
                    { if (usrProps.ContainsKey(existingProp.Key) && (usrProps[existingProp.Key] != null && usrProps[existingProp.Key].Equals(existingProp.Value.Value))) { usrProps.Remove(existingProp.Key); } }

                    if (usrProps.Count > 0)
                    {
                        sSrcAct2Vlt = Common4VLT.Properties.Resources.CreateNewPropertyArray;
                        // Only the properties still left after the comparison are sent, in one
                        // UpdateItemProperties call for this revision.
                        var rstUsrProps = Common4VLT.PropertyMaster.GetPropInstParamArray(usrProps);
                        sSrcAct2Vlt = Common4VLT.Properties.Resources.EditingAndCheckingInItemProperties;
                        item = Connection.WebServiceManager.ItemService.UpdateItemProperties(new long[] { item.RevId }, new PropInstParamArray[] { rstUsrProps }).FirstOrDefault();
                        changed = true;
                    }
                }

                // System properties are written as fields on the Item object and sent together
                // afterwards, not through UpdateItemProperties.
                if (sysProps.Count > 0)
                {
                    foreach (var sysProp in sysProps)
                    {
                        sSrcAct2Vlt = Common4VLT.Properties.Resources.ChangingSystemProperties;
                        // Each handled case compares the request with the current field and sets
                        // updateItem only on a difference; any system property outside the seven
                        // in WritableSystemProperties reaches the default case.
                        switch (sysProp.Key.SystemName)
                        {
                            case PropertyDefinitionDictionary.PropertySystemNames.ItemMasterTitle: // Nazev
                                if (!item.Title.Equals(sysProp.Value.ToString())) { updateItem = true; item.Title = sysProp.Value.ToString(); }
                                break;
                            case PropertyDefinitionDictionary.PropertySystemNames.ItemDescription: // Popis
                                if (!item.Detail.Equals(sysProp.Value.ToString())) { updateItem = true; item.Detail = sysProp.Value.ToString(); }
                                break;
                            case PropertyDefinitionDictionary.PropertySystemNames.ItemCreationMode:
                            // ItemCreationMode shares this case, so its value is also compared
                            // with the current category name.
                            case PropertyDefinitionDictionary.PropertySystemNames.Category: // Kategorie
                                sSrcAct2Vlt = Common4VLT.Properties.Resources.SearchForRequestedCategory;
                                // This comparison is case sensitive while the lookup below is not,
                                // so a request "part" against current "Part" finds "Part" and
                                // still flags an update.
                                if (!itemRevision.Category.Name.Equals(sysProp.Value.ToString()))
                                {
                                    // The found category is only remembered here; it is applied
                                    // after the field update has been committed.
                                    cat = Connection.CategoryManager.GetAvailableCategories(ClassIds.ITEM.ToString()).FirstOrDefault(c => c.Name.Equals(sysProp.Value.ToString(), StringComparison.InvariantCultureIgnoreCase));
                                    if (cat == null)
                                    { throw new Exception(Ixsato.EVVETIA.Common4VLT.Properties.Resources.CategoryNotFound + ": " + sysProp.Value); }
                                    updateItem = true;
                                }
                                break;
                            case PropertyDefinitionDictionary.PropertySystemNames.ItemRevision:
                                sSrcAct2Vlt = "Comment";
                                if (!item.Comm.Equals(sysProp.Value.ToString())) { item.Comm = sysProp.Value.ToString(); updateItem = true; }
                                break;
                            // Renumbering is refused: the request must equal the current ItemNum
                            // exactly or the update throws.
                            case PropertyDefinitionDictionary.PropertySystemNames.ItemMasterNumber: // Nummer
                                sSrcAct2Vlt = "Number";
                                // otestuji stejnost hodnoty
                                if (!item.ItemNum.Equals(sysProp.Value.ToString()))
                                { throw new Exception(Ixsato.EVVETIA.Common4VLT.Properties.Resources.ItemRenumberingIsNotSupported); }
                                break;
                            case PropertyDefinitionDictionary.PropertySystemNames.ItemUnitsOfMeasure:  // Basis-ME
                                sSrcAct2Vlt = "Basis-ME";
                                UnitOfMeasure uom = null;
                                // The unit is resolved by its name, not by its abbreviation or id.
                                if (!UomByUnitNameAvailable(sysProp.Value.ToString(), out uom))
                                {
                                    // hledám podle jména jednotky
                                    throw new Exception(Ixsato.EVVETIA.Common4VLT.Properties.Resources.UOMNotFoundByName + ": " + sysProp.Value + ".");
                                }

                                // continue skips to the next system property, so an unchanged unit
                                // leaves updateItem as it was.
                                if (item.UnitId == uom.Id) { continue; }

                                updateItem = true;
                                item.UnitId = uom.Id;
                                break;
                            // Any other system property throws with its display name.
                            default:
                                throw new Exception(Ixsato.EVVETIA.Common4VLT.Properties.Resources.CannotUpdateSystemProperty + ": " + sysProp.Key.DisplayName);
                        }
                    }

                    if (updateItem)
                    {
                        #region Update System Props
                        sSrcAct2Vlt = Common4VLT.Properties.Resources.UpdateUncommittedItem;
                        // Commits the changed fields first; the category change is a separate
                        // service call on the item master.
                        Connection.WebServiceManager.ItemService.UpdateAndCommitItems(new Item[] { item });
                        if (cat != null)
                        {
                            sSrcAct2Vlt = Common4VLT.Properties.Resources.SetNewCategory;
                            // The category call returns the item that replaces item, and its RevId
                            // is used to reopen it below.
                            item = Connection.WebServiceManager.ItemService.UpdateItemCategories(new long[] { item.MasterId }, new long[] { cat.ID },
                                Common4VLT.Properties.Resources.CategoryChange).FirstOrDefault();
                        }
                        changed = true;

                        // The item is reopened for editing after the commit, so the commit block
                        // and callers with commitItem false receive an editable item.
                        item = Connection.WebServiceManager.ItemService.EditItems(new long[] { item.RevId }).FirstOrDefault();
                        #endregion Update System Props
                    }
                }

                #region Commit the item or undo checkout if no change applied
                if (commitItem)
                {
                    // An item whose VerNum is 0 is committed even when no property changed;
                    // otherwise an unchanged item has its edit undone instead of being committed.
                    if (changed || item.VerNum == 0)
                    {
                        sSrcAct2Vlt = Common4VLT.Properties.Resources.UpdateUncommittedItem;
                        Connection.WebServiceManager.ItemService.UpdateAndCommitItems(new Item[] { item });
                    }
                    else
                    {
                        sSrcAct2Vlt = Common4VLT.Properties.Resources.UndoCheckoutUncommittedItem;
                        Connection.WebServiceManager.ItemService.UndoEditItems(new long[] { item.Id });
                    }

                    // Reloads by master id so the caller gets the latest committed revision
                    // instead of the local edit copy.
                    item = Connection.WebServiceManager.ItemService.GetLatestItemByItemMasterId(item.MasterId);
                }
                #endregion Commit the item or undo changes if no change applied
            }
            catch (Exception exc)
            {
                // Before rethrowing, asks the item service to delete uncommitted items.
                Connection.WebServiceManager.ItemService.DeleteUncommittedItems(false);
                throw new Exception(AdminMaster.GetExceptionMessage(exc, sSrcAct2Vlt, System.Reflection.MethodBase.GetCurrentMethod()));
            }

            return item;
        }
        /// <summary>Obsoleted by ItemService.UpdateItemLifeCycleStates</summary>
        /// <returns>exception</returns>
        [Obsolete("použij ItemService.UpdateItemLifeCycleStates", true)]
        public bool LifeCycleStateChanged(Item item, long lfCycStateId, bool skipRevisionBump, out List<long> changedItemMasterIds, out string msg)
        {
            // Compile-time error through the Obsolete flag; the body only throws.
            throw new Exception();
        }
        
        /// <summary>Obsoleted by Connection.WebServiceManager.ItemService.DeleteUncommittedItems(false);</summary>
        [Obsolete("použij ItemService.DeleteUncommittedItems(false)", true)]
        public void DeleteUncommittedItemsAndUnusedItemNumbers()
        {
        }

        /// <summary>
        /// Requests DWF jobs for the files linked to the given items and collects per-file failures
        /// into errMsg instead of throwing; returns true when nothing needed a job.
        /// </summary>
        public bool CreateDwfJobsForItems(Item[] updatedItems, out string errMsg)
        {
            bool success = true;
            errMsg = string.Empty;

            // Null or empty input returns true with an empty message and no server call.
            if (updatedItems == null || updatedItems.Length == 0) { return success; }

            long[] updatedItemIds = updatedItems.Select(i => i.Id).ToArray();
            // Collects primary, secondary, tertiary, standard component and sub links in one call
            // for all the items.
            ItemFileAssoc[] itemFileAssos = Connection.WebServiceManager.ItemService
                .GetItemFileAssociationsByItemIds(updatedItemIds, ItemFileLnkTypOpt.Primary | ItemFileLnkTypOpt.PrimarySub | ItemFileLnkTypOpt.Secondary | ItemFileLnkTypOpt.SecondarySub | ItemFileLnkTypOpt.StandardComponent | ItemFileLnkTypOpt.Tertiary);

            if (itemFileAssos == null || itemFileAssos.Length == 0)
            { return success; }

            // All linked files are fetched in one call and matched to their association by
            // CldFileId inside the loop.
            File[] files = Connection.WebServiceManager.DocumentService.GetFilesByIds(itemFileAssos.Select(ifa => ifa.CldFileId).ToArray());

            string sMessage = string.Empty; // used for collecting error messages

            foreach (var itemFileAssoc in itemFileAssos)
            {
                var file = files.First(fi => fi.Id == itemFileAssoc.CldFileId);
                // Files whose visualization attachment is already synchronized or present get no
                // job.
                if (file.DesignVisAttmtStatus == Autodesk.Connectivity.WebServices.DesignVisualizationAttachmentStatus.Syncronized
                    || file.DesignVisAttmtStatus == Autodesk.Connectivity.WebServices.DesignVisualizationAttachmentStatus.Attachment)
                { continue; } // no need to regenerate DWF

                // The first suffix that matches the lowercased file name wins, so "Frame.IPT"
                // matches ".ipt" and yields the job type
                // "com.autodesk.datamanagement.job.dwf.ipt"; files with any other extension are
                // skipped.
                string[] checkFileType = new string[5] { ".idw", ".dwg", ".ipt", ".ipn", ".pdf" };
                string jobType = null;
                foreach (string fileExtension in checkFileType)
                {
                    if (itemFileAssoc.FileName.ToLower().EndsWith(fileExtension))
                    {
                        jobType = "com.autodesk.datamanagement.job.dwf" + fileExtension;
                        break;
                    }
                }

                if (!string.IsNullOrEmpty(jobType))
                {
                    // The job receives the associated file id under the parameter name
                    // FileVersionIterationId.
                    var jobParam = new JobParam();
                    jobParam.Name = "FileVersionIterationId";
                    jobParam.Val = itemFileAssoc.CldFileId.ToString();

                    string msg = string.Empty;
                    // JobMaster.CreateJob is called with the job service, type, parameter, the
                    // literal 9 and a description ending with the file name, and reports failure
                    // through msg.
                    bool newJobCreated = JobMaster.CreateJob(
                        Connection.WebServiceManager.JobService,
                        jobType,
                        new JobParam[] { jobParam },
                        9,
                        "Ixsato DWF. " + itemFileAssoc.FileName,
                        out msg);

                    // Failures are appended one line per file, so a file linked to several of the
                    // items can appear more than once.
                    if (!newJobCreated)
                    {
                        sMessage = sMessage + Environment.NewLine + itemFileAssoc.FileName + ": " + msg; 
                    }
                }
            }

            // Any collected failure turns the result false and prefixes the list with the resource
            // texts.
            if (sMessage.Length > 0)
            {
                success = false;
                errMsg = Ixsato.EVVETIA.Common4VLT.Properties.Resources.DWF + " " + Ixsato.EVVETIA.Common4VLT.Properties.Resources.JobsCouldNotBeCreated + ": " + sMessage;
            }

            return success;
        }
        /// <summary>Return all the latest Items present in the Vault.</summary>
        /// <returns>List of all latest Item revisions.</returns>
        public IEnumerable<Item> GetAllLatestItems()
        {
            // Delegates to the paged search with no search conditions, collecting every page.
            return ItemsFoundInVault(Connection.WebServiceManager.ItemService, null);
        }
        /// <summary>Zjistí childs items (components) for parent item
        /// <para>used in VLTContentService and Ixsato_Service_Extension</para>
        /// </summary>
        /// <param name="parItemId">parent item id</param>
        /// <param name="putParentItemOnList">put parent item on result list (true may be used in VLTContentService and false in Ixsato_Service_Extension </param>
        /// <param name="onlyIncludedChildren">true - only included children</param>
        /// <returns>list of items</returns>
        public List<Item> GetAllChildItems(long parItemId, bool putParentItemOnList, bool onlyIncludedChildren = true)
        {
            // Receives the full Item objects in one GetItemsByIds call at the end.
            List<Item> toolItems = new List<Item>();            
            string src2VltAct = string.Empty;

            try
            {
                var listItemIds = new List<long>();
                // With putParentItemOnList the parent id is the first entry, so it is also fetched
                // and returned ahead of its children.
                if (putParentItemOnList) { listItemIds.Add(parItemId); }

                src2VltAct = Common4VLT.Properties.Resources.GetItemComponents;
                // One call returns the BOM associations for the parent; AddCldItemsToList then
                // walks them locally, starting at the parent.
                var allBOMComponents = Connection.WebServiceManager.ItemService.GetItemBOMAssociationsByItemIds(new long[] { parItemId }, true);
                if (allBOMComponents != null && allBOMComponents.Length > 0)
                {
                    AddCldItemsToList(parItemId, allBOMComponents, ref listItemIds, onlyIncludedChildren);
                }
                // Skips the detail call when there is nothing to fetch, so a childless parent
                // without putParentItemOnList yields an empty list.
                if (listItemIds.Count > 0)
                {
                    src2VltAct = Common4VLT.Properties.Resources.GetItemComponentDetails;
                    toolItems.AddRange(Connection.WebServiceManager.ItemService.GetItemsByIds(listItemIds.ToArray()));
                }
            }
            catch (Exception exc)
            { throw new Exception(AdminMaster.GetExceptionString(exc, src2VltAct, System.Reflection.MethodBase.GetCurrentMethod())); }

            return toolItems;
        }
        /// <summary>používá se v GetAllChildItems (v ItemMaster)</summary>
        /// <param name="parItemId">Id of the parent item</param>
        /// <param name="allBOMComponents">components associations array</param>
        /// <param name="listItemIds">cumulative list of id's</param>
        /// <param name="onlyIncludedChildren">true - only included children</param>
        private void AddCldItemsToList(long parItemId, ItemAssoc[] allBOMComponents, ref List<long> listItemIds, bool onlyIncludedChildren = true)
        {
            // Walks the flat association array as a tree: only rows whose ParItemID is the current
            // parent are taken, and the method recurses into each child flagged CldHasCldren. For
            // parent 10 with children 11 (included, has children) and 12 (not included),
            // onlyIncludedChildren true adds 11 and its subtree while 12 and everything under it
            // are skipped.
            foreach (var itemAssoc in allBOMComponents.Where(x => x.ParItemID == parItemId))
            {
                // The continue comes before the recursion, so an excluded child also hides its
                // whole subtree.
                if (onlyIncludedChildren && !itemAssoc.IsIncluded) { continue; }

                // An id is added once even when it appears under several parents, but its subtree
                // is walked again each time.
                if (!listItemIds.Contains(itemAssoc.CldItemID))
                {
                    listItemIds.Add(itemAssoc.CldItemID);
                }
                if (itemAssoc.CldHasCldren) // If Item has Children, call method again
                {
                    AddCldItemsToList(itemAssoc.CldItemID, allBOMComponents, ref listItemIds, onlyIncludedChildren);
                }
            }
        }
        /// <summary>Creates an Item in the Vault.</summary>
        /// <param name="itemNumber">Alphanumerical unique number of the Item to create</param>
        /// <param name="categoryId">\default → CatDefault</param>
        public Item CreateItem(string itemNumber, long categoryId = -1)
        {
            // Any categoryId of -1 or below, or an id not among the cached Cats, leaves cat null,
            // and the other overload then uses CatDefault.
            Cat cat = null;
            if (categoryId > -1) { cat = Cats.FirstOrDefault(c => c.Id == categoryId); }

            return CreateItem(new ItemPropertyData(itemNumber, cat));
        }
        /// <summary>Vytvoří Vault Item</summary>
        /// <param name="itemPropData">položkové číslo, kategorie a vlastnosti</param>
        public Item CreateItem(ItemPropertyData itemPropData)
        {
            // Rejects an existing number, creates and numbers the item, sets title, description
            // and unit, then writes the requested properties and commits; on failure it tries to
            // release the item's number and undo its edit.
            Item item = null;
            string src2VltAct = string.Empty;
            try
            {
                // 1. Create preliminary instances
                src2VltAct = Common4VLT.Properties.Resources.CreatingDataObjectItem;

                // Null data fails before any server call.
                if (itemPropData == null) { throw new Exception(Common4VLT.Properties.Resources.ItemPropDataNotAvailable); }
                // The default category is written into the caller's object, not into a copy.
                if (itemPropData.Category == null) { itemPropData.Category = CatDefault; }

                // 2. Check
                src2VltAct = Common4VLT.Properties.Resources.CheckingArguments;
                // Checking first means GetEditableItem is expected to take its creation branch
                // instead of opening an existing item.
                if (ItemExists(itemPropData.Number)) { throw new Exception(Common4VLT.Properties.Resources.ItemNumber + itemPropData.Number + Common4VLT.Properties.Resources.ItemAlreadyExists); }

                // 3. Editovatelný Item and properties
                src2VltAct = Common4VLT.Properties.Resources.CreatingItemInVault + itemPropData.Number;
                bool itemCreated;
                // Any failure inside GetEditableItem is rolled back there, so item is still null
                // here and the cleanup below is skipped for it.
                item = GetEditableItem(itemPropData.Number, out itemCreated, itemPropData.Category.Id);

                // Title and description are overwritten even when the data holds null; the unit is
                // changed only when one is given.
                item.Title = itemPropData.Title;
                item.Detail = itemPropData.Description;
                if (itemPropData.Uom != null) { item.UnitId = itemPropData.Uom.Id; }
                src2VltAct = Ixsato.EVVETIA.Common4VLT.Properties.Resources.SetPropertyValue;
                // Title, description and unit set above are sent with the later commit. commitItem
                // true commits and returns the latest revision, which is what the caller gets.
                item = UpdateProperties(item, itemPropData.PropVals, true);
            }
            catch (Exception exc)
            {
                #region deallocate
                // Runs only once GetEditableItem has returned an item, so failures in
                // UpdateProperties also release the new number and undo the edit.
                if (item != null)
                {
                    try { Connection.WebServiceManager.ItemService.DeleteUnusedItemNumbers(new long[] { item.MasterId }); }
                    catch { }
                    try { Connection.WebServiceManager.ItemService.UndoEditItems(new long[] { item.Id }); }
                    catch { }
                }
                #endregion deallocate

                throw new Exception(AdminMaster.GetExceptionMessage(exc, src2VltAct, System.Reflection.MethodBase.GetCurrentMethod()));
            }

            return item;
        }
        /// <summary>Promotes the given file or item and updates its associated items.</summary>
        /// <param name="entity">může být Item nebo file</param>
        /// <param name="msg">error message</param>
        /// <param name="except">exception in case of error</param>
        public bool UpdateItemByAssociatedFile(Object entity, out string msg, out Exception except)
        {
            // Queues a file or item for promotion, promotes primary components and then component
            // links, and commits the items the results select; failures set msg and except and
            // return false instead of throwing.
            bool ok = true;
            string src2VltAct = Common4VLT.Properties.Resources.EmptyString;
            msg = Common4VLT.Properties.Resources.EmptyString;
            except = null;
            List<Item> itemListForUndoEdit = null;
            try
            {
                DateTime requiredStateClearDate;
                // The uppercased simple type name of the entity is matched against the
                // VaultClassName constants; an unmatched type throws and is reported through the
                // out parameters.
                switch (entity.GetType().Name.ToUpper())
                {
                    case Common4VLT.EVVETIAStatic.VaultClassName.file:
                        Connection.WebServiceManager.ItemService.AddFilesToPromote(new long[] { ((Autodesk.Connectivity.WebServices.File)entity).Id },
                            ItemAssignAll.Yes, true);
                        break;
                    case Common4VLT.EVVETIAStatic.VaultClassName.item:
                        Connection.WebServiceManager.ItemService.UpdatePromoteComponents(new long[] { ((Item)entity).RevId },
                            ItemAssignAll.Yes, true);
                        break;
                    default:
                        throw new Exception(Common4VLT.Properties.Resources.UnsupportedEntityType + ": '" + entity.GetType().Name + "'.");
                }

                // The promote order and requiredStateClearDate come from the queue filled by the
                // switch, so that step has to run first.
                Autodesk.Connectivity.WebServices.GetPromoteOrderResults order = Connection.WebServiceManager.ItemService.GetPromoteComponentOrder(out requiredStateClearDate);
                // Primary components are promoted with the same date returned by the order call,
                // and links only afterwards.
                if (order.PrimaryArray != null && order.PrimaryArray.Length > 0)
                { Connection.WebServiceManager.ItemService.PromoteComponents(requiredStateClearDate, order.PrimaryArray); }
                if (order.NonPrimaryArray != null && order.NonPrimaryArray.Length > 0)
                { Connection.WebServiceManager.ItemService.PromoteComponentLinks(order.NonPrimaryArray); }

                ItemsAndFiles rslt = Connection.WebServiceManager.ItemService.GetPromoteComponentsResults(requiredStateClearDate);
                itemListForUndoEdit = new List<Item>();
                // StatusArray is read in parallel with ItemRevArray, and only revisions whose
                // status is greater than 1 are collected for commit.
                for (int i = 0; i < rslt.ItemRevArray.Length; i++) { if (rslt.StatusArray[i] > 1) { itemListForUndoEdit.Add(rslt.ItemRevArray[i]); } }
                if (itemListForUndoEdit.Count > 0) { Connection.WebServiceManager.ItemService.UpdateAndCommitItems(itemListForUndoEdit.ToArray()); }
            }
            catch (Exception exc)
            {
                ok = false;
                msg = string.Format(Common4VLT.Properties.Resources.PromotionFailed, src2VltAct, exc.Message);
                except = exc;
#region Undo all changes in case of error
                // Undo is attempted only for items collected before the failure; an error from the
                // undo itself is ignored.
                if (itemListForUndoEdit != null && itemListForUndoEdit.Count > 0)
                { try { Connection.WebServiceManager.ItemService.UndoEditItems(itemListForUndoEdit.Select(i => i.Id).ToArray()); } catch { } }
#endregion Undo all changes in case of error
            }
            return ok;
        }
        /// <summary>Gets Item Properties driven by file properties.</summary>
        [Obsolete("použít prostý zápis vlastností do položky nebo GetPropertiesForComponent", false)]
        public bool GetPropertiesDrivenByFile(Item item, ref Dictionary<PropertyDefinition, object> itemPropVals, 
            out Autodesk.Connectivity.WebServices.File file, out Dictionary<PropertyDefinition, object> filePropVals)
        {
            // Marked obsolete without the error flag, so it still compiles for callers; it moves
            // file-driven item properties out of itemPropVals into filePropVals, keyed by the file
            // property definition.
            filePropVals = new Dictionary<PropertyDefinition, object>();
            file = null;
            string src2VltAct = string.Empty;

            try
            {
                src2VltAct = Common4VLT.Properties.Resources.CheckItemFileAssociation;
                // Only primary file links are considered; the first latest file is returned in
                // file.
                var itemFileAssos = Connection.WebServiceManager.ItemService.GetItemFileAssociationsByItemIds(new long[] { item.Id }, ItemFileLnkTypOpt.Primary);

                if (itemFileAssos != null && itemFileAssos.Length > 0)
                {
                    var primFile = Connection.WebServiceManager.DocumentService.GetLatestFilesByIds(itemFileAssos.Select(ifa => ifa.CldFileId).ToArray());
                    file = primFile.FirstOrDefault();
                    // The item's Class property value selects which content source mappings apply
                    // to each property.
                    var itemClassVal = Connection.PropertyManager.GetPropertyDefinitionBySystemName(PropertyDefinitionDictionary.PropertySystemNames.Class);
                    string val = Connection.PropertyManager.GetPropertyValue(new ItemRevision(Connection, item), itemClassVal, null).ToString();
                    var propDefsFile = Connection.PropertyManager.GetPropertyDefinitions(Common4VLT.EVVETIAStatic.VaultClassName.file, null, PropertyDefinitionFilter.IncludeUserDefined);
                    var changePropDefs = new Dictionary<PropertyDefinition, PropertyDefinition>();
                    foreach (var propDef in itemPropVals.Keys)
                    {
                        var filePropDefs = propDef.Mappings.GetContentSourcePropertyMappings(Common4VLT.EVVETIAStatic.VaultClassName.item, val);
                        if (filePropDefs != null && filePropDefs.Count() > 0)
                        {
                            // For each requested item property, the first mapping that reads from
                            // a content property is taken.
                            var filePropDef = filePropDefs.FirstOrDefault(p => p.MappingDirection == MappingDirection.Read);
                            if (filePropDef != null && filePropDef.ContentPropertyDefinition != null)
                            {
                                var ctntPropDefs = Connection.WebServiceManager.PropertyService.GetPropertyDefinitionsByContentSourceIdAndMoniker(filePropDef.ContentPropertyDefinition.Provider.Id, filePropDef.ContentPropertyDefinition.Moniker);
                                if (ctntPropDefs != null)
                                {
                                    var foundPropDefs = new List<Autodesk.Connectivity.WebServices.PropDef>();
                                    // A content definition qualifies when it has a file class
                                    // association not limited to reading, and the file class has a
                                    // write mapping for it, ordered by WritePriority.
                                    foreach (var c in ctntPropDefs.Where(pd => pd.EntClassAssocArray.Count(e => e.EntClassId.Equals(Common4VLT.EVVETIAStatic.VaultClassName.file) & e.MapDirection != AllowedMappingDirection.Read) > 0))
                                    { if (Connection.PropertyManager.GetPropertyDefinitionById(c.Id).Mappings.GetContentSourcePropertyMappings(Common4VLT.EVVETIAStatic.VaultClassName.file, val).OrderBy(p => p.WritePriority).FirstOrDefault(p => p.IsWriteMapping) != null) { foundPropDefs.Add(c); } }

                                    // The first qualifying definition becomes the target; a mapped
                                    // property with no writable file definition aborts with an
                                    // ArgumentException, which the catch block wraps.
                                    if (foundPropDefs.Count > 0)
                                    { changePropDefs.Add(propDef, Connection.PropertyManager.GetPropertyDefinitionById(foundPropDefs.FirstOrDefault().Id)); }
                                    else { throw new ArgumentException(string.Format(Common4VLT.Properties.Resources.ThePropertyNotWritableForTheItemNumberDueToTheVaultMappingDirection, propDef.DisplayName, item.ItemNum)); }
                                }
                            }
                        }
                    }

                    // Values move from the item dictionary to the file dictionary, so the caller
                    // writes only what is left to the item.
                    foreach (var kv in changePropDefs)
                    { filePropVals.Add(kv.Value, itemPropVals[kv.Key]); itemPropVals.Remove(kv.Key); }
                }
            }
            catch (Exception exc)
            { throw new Exception(AdminMaster.GetExceptionString(exc, src2VltAct, System.Reflection.MethodBase.GetCurrentMethod())); }
            // When nothing moved, both out values are set to null and the method returns false.
            bool succ = filePropVals.Any();
            if (!succ) { file = null; filePropVals = null; }

            return succ;
        }
        /// <summary>Gets Item Properties driven by file properties.</summary>
        public bool GetPropertiesForComponent(Item item, ref Dictionary<PropertyDefinition, object> itemPropVals, out Autodesk.Connectivity.WebServices.File file, out Dictionary<long, object> filePropVals)
        {
            // Moves item property values that are driven by the primary file's component
            // properties into filePropVals, keyed by file property definition id, and removes them
            // from itemPropVals.
            bool succ = false;
            file = null;
            filePropVals = new Dictionary<long, object>();
            string src2VltAct = string.Empty;

            try
            {
                // The finally block still runs on this early return and sets both out values to
                // null; the value already returned is false.
                if (itemPropVals == null) { return succ; }
                src2VltAct = Common4VLT.Properties.Resources.CheckItemFileAssociation;

                var itemFileAssos = Connection.WebServiceManager.ItemService.GetItemFileAssociationsByItemIds(new long[] { item.Id }, ItemFileLnkTypOpt.Primary);
                if (itemFileAssos != null && itemFileAssos.Length > 0)
                {
                    src2VltAct = Common4VLT.Properties.Resources.GetPrimaryFileLinkProperty;
                    var primFile = Connection.WebServiceManager.DocumentService.GetLatestFilesByIds(itemFileAssos.Select(ifa => ifa.CldFileId).ToArray());
                    file = primFile.FirstOrDefault();

                    src2VltAct = Common4VLT.Properties.Resources.Getcontentsourceid;
                    // The content source of the primary file restricts which mapped monikers are
                    // kept below.
                    var contentSourceId = Connection.WebServiceManager.DocumentService.GetContentSourceIdsByFileIds(new long[] { file.Id }).FirstOrDefault();
                    
                    src2VltAct = Common4VLT.Properties.Resources.GetContentSourcePropertyDefinitions;
                    var contentPropDefs = Connection.WebServiceManager.DocumentService.GetComponentProperties(file.Id, null);
                    // Component properties are indexed by Moniker; ToDictionary throws when two
                    // share a moniker.
                    Dictionary<string, Autodesk.Connectivity.WebServices.CompProp> contentPropDefsDictionary = contentPropDefs == null ? new Dictionary<string, Autodesk.Connectivity.WebServices.CompProp>() 
                        : contentPropDefs.ToDictionary(cp => cp.Moniker);

                    src2VltAct = Common4VLT.Properties.Resources.Getcontentsourceid;
                    var propertyDefinitionInfos = Connection.WebServiceManager.PropertyService.GetPropertyDefinitionInfosByEntityClassId(Common4VLT.EVVETIAStatic.VaultClassName.item, itemPropVals.Keys.Select(pd => pd.Id).ToArray());
                    Dictionary<long, List<string>> dicLocalPropDefId2XtrnPropMonikers = new Dictionary<long, List<string>>();
                    if (propertyDefinitionInfos != null && propertyDefinitionInfos.Length > 0)
                    {
                        foreach (Autodesk.Connectivity.WebServices.PropDefInfo propDefInfo in propertyDefinitionInfos.Where(p => p.EntClassCtntSrcPropCfgArray != null))
                        {
                            foreach (Autodesk.Connectivity.WebServices.EntClassCtntSrcPropCfg p in propDefInfo.EntClassCtntSrcPropCfgArray.Where(cfg => cfg.CtntSrcPropDefArray != null))
                            {
                                // Only item class configurations count, and their monikers are
                                // narrowed to the file's content source without duplicates.
                                if (p.EntClassId.Equals(Common4VLT.EVVETIAStatic.VaultClassName.item))
                                {
                                    Autodesk.Connectivity.WebServices.CtntSrcPropDef[] ctntSrcPropDefs = p.CtntSrcPropDefArray.Where(c => c.CtntSrcId == contentSourceId).Distinct().ToArray();
                                    dicLocalPropDefId2XtrnPropMonikers.Add(propDefInfo.PropDef.Id, ctntSrcPropDefs.Select(c => c.Moniker).Distinct().ToList());
                                }
                            }
                        }
                        
                        // vypátrám IDčka
                        var foundPropDefs = new List<PropertyDefinition>();
                        src2VltAct = Common4VLT.Properties.Resources.GetContentSourcePropertyDefinition;

                        foreach (PropertyDefinition itemPropDef in itemPropVals.Keys)
                        {
                            // Item properties without a mapping to this content source are left in
                            // itemPropVals.
                            if (dicLocalPropDefId2XtrnPropMonikers.ContainsKey(itemPropDef.Id))
                            {
                                foreach (string externalMoniker in dicLocalPropDefId2XtrnPropMonikers[itemPropDef.Id])
                                {
                                    // A moniker is used only if the file actually carries that
                                    // component property.
                                    if (contentPropDefsDictionary.ContainsKey(externalMoniker))
                                    {
                                        src2VltAct = Common4VLT.Properties.Resources.GetContentSourcePropertyDefinitions;
                                        Autodesk.Connectivity.WebServices.PropDef[] ctntPropDefs = Connection.WebServiceManager.PropertyService.GetPropertyDefinitionsByContentSourceIdAndMoniker(contentSourceId, externalMoniker);

                                        if (ctntPropDefs != null)
                                        {
                                            foreach (Autodesk.Connectivity.WebServices.PropDef ctntPropDef in ctntPropDefs)
                                            {
                                                // A file definition receives a value only once, so
                                                // when two item properties map to the same file
                                                // property, the one enumerated first in itemPropVals
                                                // keeps its value.
                                                if (ctntPropDef.EntClassAssocArray.Count(e => e.EntClassId.Equals(Common4VLT.EVVETIAStatic.VaultClassName.file) & e.MapDirection != AllowedMappingDirection.Read) > 0 && !filePropVals.ContainsKey(ctntPropDef.Id))
                                                {
                                                    filePropVals.Add(ctntPropDef.Id, itemPropVals[itemPropDef]);
                                                    foundPropDefs.Add(itemPropDef);
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }

                        src2VltAct = Common4VLT.Properties.Resources.RemoveProperty;
                        // Removal happens after the loop because itemPropVals is being enumerated
                        // above.
                        foreach (PropertyDefinition foundPropDef in foundPropDefs.Distinct())
                        { itemPropVals.Remove(foundPropDef); }
                    }
                }
            }
            catch (Exception exc)
            { throw new Exception(AdminMaster.GetExceptionString(exc, src2VltAct, System.Reflection.MethodBase.GetCurrentMethod())); }
            finally
            {
                // Runs on success, early return and exception alike, so an empty result always
                // ends with null out values.
                succ = filePropVals.Any();
                if (!succ) { file = null; filePropVals = null; } 
            }
            return succ;
        }
        /// <summary>Gets file property values mapped from the given item property values.</summary>
        public Dictionary<long, object> GetFilePropsByItemProps(Dictionary<PropertyDefinition, object> itemProps, Autodesk.Connectivity.WebServices.File file)
        {
            // Same mapping as GetPropertiesForComponent, but for a file given by the caller,
            // returning the mapped values without changing itemProps.
            Dictionary<long, object> filePropVals = new Dictionary<long, object>();
            string src2VltAct = string.Empty;
            try
            {
                // Missing input returns an empty dictionary without any server call.
                if (file == null || itemProps == null || !itemProps.Any())  { return filePropVals; }

                src2VltAct = Common4VLT.Properties.Resources.Getcontentsourceid;
                var contentSourceId = Connection.WebServiceManager.DocumentService.GetContentSourceIdsByFileIds(new long[] { file.Id }).FirstOrDefault();
                src2VltAct = Common4VLT.Properties.Resources.GetContentSourcePropertyDefinitions;
                
                var contentPropDefs = Connection.WebServiceManager.DocumentService.GetComponentProperties(file.Id, null); 
                var contentPropDefsDictionary = contentPropDefs == null ? new Dictionary<string, Autodesk.Connectivity.WebServices.CompProp>() 
                    : contentPropDefs.ToDictionary(cp => cp.Moniker);

                src2VltAct = Common4VLT.Properties.Resources.Getcontentsourceid;
                var propertyDefinitionInfos = Connection.WebServiceManager.PropertyService.GetPropertyDefinitionInfosByEntityClassId(Common4VLT.EVVETIAStatic.VaultClassName.item, itemProps.Keys.Select(id => id.Id).ToArray());
                var dicLocalPropDefId2XtrnPropMonikers = new Dictionary<long, List<string>>();

                if (propertyDefinitionInfos != null && propertyDefinitionInfos.Any())
                {
                    foreach (Autodesk.Connectivity.WebServices.PropDefInfo propDefInfo in propertyDefinitionInfos.Where(p => p.EntClassCtntSrcPropCfgArray != null))
                    {
                        foreach (var p in propDefInfo.EntClassCtntSrcPropCfgArray.Where(cfg => cfg.CtntSrcPropDefArray != null))
                        {
                            if (p.EntClassId.Equals(Common4VLT.EVVETIAStatic.VaultClassName.item))
                            {
                                // Monikers are kept only for the item class and for the given
                                // file's content source.
                                var ctntSrcPropDefs = p.CtntSrcPropDefArray.Where(c => c.CtntSrcId == contentSourceId).Distinct().ToArray();
                                dicLocalPropDefId2XtrnPropMonikers.Add(propDefInfo.PropDef.Id, ctntSrcPropDefs.Select(c => c.Moniker).Distinct().ToList());
                            }
                        }
                    }
                    src2VltAct = Common4VLT.Properties.Resources.GetContentSourcePropertyDefinition;
                    
                    foreach (PropertyDefinition pDef in itemProps.Keys)
                    {
                        if (dicLocalPropDefId2XtrnPropMonikers.ContainsKey(pDef.Id))
                        {
                            foreach (var externalMoniker in dicLocalPropDefId2XtrnPropMonikers[pDef.Id])
                            {
                                if (contentPropDefsDictionary.ContainsKey(externalMoniker))
                                {
                                    src2VltAct = Common4VLT.Properties.Resources.GetContentSourcePropertyDefinitions;
                                    var ctntPropDefs = Connection.WebServiceManager.PropertyService.GetPropertyDefinitionsByContentSourceIdAndMoniker(contentSourceId, externalMoniker);

                                    if (ctntPropDefs != null)
                                    {
                                        foreach (Autodesk.Connectivity.WebServices.PropDef ctntPropDef in ctntPropDefs)
                                        {
                                            // The first item property that maps to a file
                                            // definition keeps that slot; later ones are ignored.
                                            if (ctntPropDef.EntClassAssocArray.Count(e => e.EntClassId.Equals(Common4VLT.EVVETIAStatic.VaultClassName.file) & e.MapDirection != AllowedMappingDirection.Read) > 0 && !filePropVals.ContainsKey(ctntPropDef.Id))
                                            {
                                                filePropVals.Add(ctntPropDef.Id, itemProps[pDef]);
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception exc)
            { throw new Exception(AdminMaster.GetExceptionString(exc, src2VltAct, System.Reflection.MethodBase.GetCurrentMethod())); }
            return filePropVals;
        }
        #endregion public methods

#region public vlastnosti
        /// <summary>
        /// Lists the seven system properties that UpdateProperties handles; each is resolved by
        /// system name on first read and cached.
        /// </summary>
        public IEnumerable<PropertyDefinition> WritableSystemProperties
        {
            get
            {
                if (m_ListWritableSystemProps == null)
                {
                    m_ListWritableSystemProps = new List<PropertyDefinition>();
                    m_ListWritableSystemProps.Add(Connection.PropertyManager.GetPropertyDefinitionBySystemName(PropertyDefinitionDictionary.PropertySystemNames.ItemMasterNumber));  // Nummer
                    m_ListWritableSystemProps.Add(Connection.PropertyManager.GetPropertyDefinitionBySystemName(PropertyDefinitionDictionary.PropertySystemNames.ItemMasterTitle));   // Nazev
                    m_ListWritableSystemProps.Add(Connection.PropertyManager.GetPropertyDefinitionBySystemName(PropertyDefinitionDictionary.PropertySystemNames.ItemDescription));   // Popis
                    m_ListWritableSystemProps.Add(Connection.PropertyManager.GetPropertyDefinitionBySystemName(PropertyDefinitionDictionary.PropertySystemNames.ItemCreationMode));
                    m_ListWritableSystemProps.Add(Connection.PropertyManager.GetPropertyDefinitionBySystemName(PropertyDefinitionDictionary.PropertySystemNames.Category));
                    m_ListWritableSystemProps.Add(Connection.PropertyManager.GetPropertyDefinitionBySystemName(PropertyDefinitionDictionary.PropertySystemNames.ItemRevision));
                    m_ListWritableSystemProps.Add(Connection.PropertyManager.GetPropertyDefinitionBySystemName(PropertyDefinitionDictionary.PropertySystemNames.ItemUnitsOfMeasure)); // Basis-ME
                }
                return m_ListWritableSystemProps;
            }
        }
#endregion public vlastnosti

#region static methodss
        /// <summary>
        /// The error flag makes this overload unusable at compile time; it remains only as a
        /// declaration.
        /// </summary>
        [Obsolete("Použij variantu s VaultConnection", true)]
        public static bool ItemExists(ItemService itemService, string itemNumber, out Item item)
        {
            bool exists = false;
            item = null;
            try
            {
                // GetLatestItemByItemNumber throws if no item is found
                item = itemService.GetLatestItemByItemNumber(itemNumber);
                exists = true;
            }
            catch 
            { item = null; } // no item found
            return exists;
        }

        /// <summary>Vyhledá všechny Items ve Vaultu zadaným searchConditions</summary>
        /// <param name="oItmSvc">item service</param>
        /// <param name="searchConds">podmínka</param>
        /// <param name="searchSorts">řazení výsledků</param>
        public static IEnumerable<Item> ItemsFoundInVault(
            ItemService oItmSvc,  SrchCond[] searchConds, SrchSort[] searchSorts = null)
        {
            // Pages are collected with the same bookmark loop as ItemExists; null searchConds and
            // searchSorts are passed to the service unchanged.
            List<Item> itemsList = new List<Item>();
            string bookmark = string.Empty;
            SrchStatus srchStatus = null;

            // Same paging as ItemExists: pages are fetched until TotalHits is reached, and a null
            // page ends the search.
            while (srchStatus == null || itemsList.Count < srchStatus.TotalHits)
            {
                var items = oItmSvc.FindItemRevisionsBySearchConditions(searchConds, searchSorts, true, ref bookmark, out srchStatus);
                if (items != null)
                {
                    itemsList.AddRange(items);
                }
                else { break; }
            }

            return (itemsList);
        }
#endregion static metody
    }
}
