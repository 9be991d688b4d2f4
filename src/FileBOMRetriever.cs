/*
 * Builds a flat list of file BOM rows for one file from Vault BOM data, with quantities rolled up.
 * GetFileBOMRows fetches the file's BOM and takes the top occurrences of its primary scheme. For
 * each one it skips the component, recurses into a reference component's file with a multiplied
 * quantity, or builds a FileBOMRow whose quantities come from GetQuant and whose attributes come
 * from the same BOM. MergeFileToBomCompRows folds rows for the same component into one by adding
 * their quantities. Every call on one instance shares the xRefBOMDict cache, so each file's BOM is
 * requested from the server once per instance.
 */
using Autodesk.Connectivity.WebServices;
using Autodesk.DataManagement.Client.Framework.Vault.Currency.Connections;
using System.Collections.Generic;
using System.Linq;

namespace Ixsato.EVVETIA.Common4VLT
{
    [System.Obsolete("souborové kusovníky zpracovávat přes BOM zapsaný v iVlastnosti .iam (tdb)")]
    public class FileBOMRetriever
    {
        /// <summary>
        /// The connection whose DocumentService supplies every BOM read by this instance.
        /// </summary>
        private Connection vaultConnection;
        /// <summary>
        /// BOMs keyed by file id, filled lazily by GetXRefBOM and never cleared, so one instance
        /// keeps returning the data from its first fetch.
        /// </summary>
        private Dictionary<long, BOM> xRefBOMDict;

        public FileBOMRetriever(Connection vaultConnection)
        {
            this.vaultConnection = vaultConnection;
            this.xRefBOMDict = new Dictionary<long, BOM>();

        }

        /// <summary>
        /// Fetches on the first request and then serves from the cache. A null BOM is stored too,
        /// so a file without one is not queried again.
        /// </summary>
        private BOM GetXRefBOM(long xRefId)
        {
            if (!this.xRefBOMDict.ContainsKey(xRefId))
            {
                this.xRefBOMDict.Add(xRefId, this.vaultConnection.WebServiceManager.DocumentService.GetBOMByFileId(xRefId));
            }
            return this.xRefBOMDict[xRefId];
        }

        /// <summary>
        /// For a normal xref with an id, returns the matching component from the referenced file's
        /// BOM in place of the local one. Any other component comes back unchanged. If the
        /// referenced BOM has no match the result is null, and callers then fall back to bomComp.
        /// </summary>
        private BOMComp GetXRefComp(BOMComp bomComp)
        {
            BOMComp result = bomComp;
            if (bomComp.XRefTyp == XRefTypeEnum.kXRefTypeNormal && bomComp.XRefId > -1)
            {
                var xrefBOM = this.GetXRefBOM(bomComp.XRefId);
                if (xrefBOM != null)
                {
                    // The match is by substring: the first referenced component whose UniqueId
                    // occurs inside the local component's UniqueId.
                    result = xrefBOM.CompArray.FirstOrDefault(n => bomComp.UniqueId.Contains(n.UniqueId));
                }
            }
            return result;
        }

        /// <summary>
        /// File model BOM rows retrieval, do not retrieve xref lvl
        /// </summary>
        /// <param name="fileId">id of the selected file</param>
        /// <returns>BOM row collection</returns>
        public IEnumerable<FileBOMRow> GetFileBOMRows(long fileId)
        {
            // Starts the recursion with a multiplier of 1, so the top file's own instance
            // quantities are used unscaled.
            return this.GetFileBOMRows(fileId, 1);
        }

        /// <summary>
        /// quantity is how many times this file is placed in the BOM that expands it; every
        /// row's quantities are multiplied by it.
        /// </summary>
        private IEnumerable<FileBOMRow> GetFileBOMRows(long fileId, int quantity)
        {
            List<FileBOMRow> fileToBomCompRows = new List<FileBOMRow>();

            // logMsg is updated before each step and names the last step reached when an exception
            // is wrapped below.
            string logMsg = Strings.fileBOMRetrData_pocatekPorovnaniBOM;
            try
            {
                BOM xRefBOM = GetXRefBOM(fileId);
                // The loop body runs at most once and ends with a break, so each break inside it
                // acts as an early exit that returns the rows gathered so far.
                while (xRefBOM != null)
                {
                    logMsg = Strings.fileBOMRetrData_pocatekZnacitBOMCompRoot;
                    BOMComp bomCompRoot = xRefBOM.CompArray.FirstOrDefault();
                    // An empty BOM, or a file whose root is phantom or inseparable, contributes no
                    // rows.
                    if (bomCompRoot == null || bomCompRoot.BOMStruct == BOMStructureEnum.kPhantomBOMStructure || bomCompRoot.BOMStruct == BOMStructureEnum.kInseperableBOMStructure)
                        break;
                    logMsg = Strings.fileBOMRetrData_pocatekZnacitBOMScheme;
                    if (xRefBOM.SchmArray == null) break;
                    BOMSchm primarySchm = xRefBOM.SchmArray.FirstOrDefault(n => n.SchmTyp == SchemeTypeEnum.kPrimaryBOMSchemeType);
                    // A missing scheme array ends quietly, but an array without a primary scheme
                    // is treated as an error.
                    if (primarySchm == null) throw new System.Exception(Strings.fileBOMRetrData_BOMMorePrimarySchemes); // je statutory defaultni
                    logMsg = Strings.fileBOMRetrData_pocatekZnacitTopOccurences;
                    if (xRefBOM.SchmOccArray == null) break;
                    // Only occurrences directly under the root of the primary scheme (no parent
                    // occurrence, depth 1) become rows or recursion points.
                    BOMSchmOccur[] topSchmOccurs = xRefBOM.SchmOccArray.Where(n => n.ParOccurId == -1 && n.SchmId == primarySchm.Id && n.Depth == 1).ToArray();
                    if (topSchmOccurs == null || topSchmOccurs.Length == 0) break;
                    foreach (BOMSchmOccur topSchmOccur in topSchmOccurs)
                    {
                        logMsg = Strings.fileBOMRetrData_pocatekZnacitComp;
                        BOMComp bomComp = xRefBOM.CompArray.FirstOrDefault(n => n.Id == topSchmOccur.CompId);
                        BOMComp xRefComp = GetXRefComp(bomComp);
                        if (bomComp == null) throw new System.Exception(Strings.fileBOMRetrData_BOMCompDataMissing);
                        logMsg = Strings.fileBOMRetrData_pocatekZnacitBOMCompStructure;
                        BOMStructureEnum bomStruct = bomComp.BOMStruct;
                        // A component left at the default structure takes the structure of its
                        // counterpart in the referenced file, when one was found.
                        if (bomStruct == BOMStructureEnum.kDefaultBOMStructure && xRefComp != null) bomStruct = xRefComp.BOMStruct;
                        switch (bomStruct)
                        {
                            case BOMStructureEnum.kInseperableBOMStructure:
                                break;
                            case BOMStructureEnum.kReferenceBOMStructure:
                                logMsg = Strings.fileBOMRetrData_pocatekZnacitQuantity;
                                // The quantity of the component's instance placed directly in the
                                // root (ParId 0) scales the whole referenced sub-BOM. For example,
                                // a multiplier of 2 and a placement of 3 make every row of the
                                // referenced file count 6 times.
                                int refQuantity = xRefBOM.InstArray.FirstOrDefault(n => n.CldId == bomComp.Id && n.ParId == 0).Quant;
                                FileBOMRow[] refRows = this.GetFileBOMRows(bomComp.XRefId, quantity * refQuantity).ToArray();
                                this.MergeFileToBomCompRows(fileToBomCompRows, refRows);
                                break;
                            default:
                                logMsg = Strings.fileBOMRetrData_pocatekCreateFiletoBomCompRow;
                                // The row is keyed by the component's XRefId and carries the
                                // referenced file's component when one was found.
                                FileBOMRow fileToBomCompRow = new FileBOMRow(bomComp.XRefId, xRefComp ?? bomComp);
                                logMsg = Strings.fileBOMRetrData_pocatekMapovaniValuesToRow;
                                fileToBomCompRow.DtlId = topSchmOccur.DtlId;
                                fileToBomCompRow.Order = topSchmOccur.Order;
                                logMsg = Strings.fileBOMRetrData_pocatekGetQuant;
                                double overdeQuant = 0;
                                // GetQuant returns the summed instance quantity and, through
                                // overdeQuant, the override-aware total. Both are scaled by the
                                // multiplier passed down from reference parents.
                                fileToBomCompRow.Quant = quantity * GetQuant(xRefBOM, fileToBomCompRow.BOMComp, topSchmOccur, ref overdeQuant);
                                fileToBomCompRow.TotalQty = quantity * overdeQuant;
                                logMsg = Strings.fileBOMRetrData_pocatekPopulateCompAttr;
                                fileToBomCompRow.PopulateBOMCompAttrs(topSchmOccur.CompId, xRefBOM);

                                this.MergeFileToBomCompRows(fileToBomCompRows, new FileBOMRow[] { fileToBomCompRow });
                                break;
                        }
                    }
                    break;
                }


                // Rows are sorted by Order only. Rows merged in from a referenced file keep the
                // Order values of that file's own scheme.
                return fileToBomCompRows.OrderBy(n => n.Order);
            }
            catch (System.Exception ex)
            {
                // Wraps the failure with the last step in logMsg and keeps the original as the
                // inner exception. Each recursive level wraps again, so nested reference files
                // give nested messages.
                throw new System.Exception(string.Format("Soubor: {0}; Error: {1}", logMsg, ex.Message), ex);
            }

        }


        /// <summary>
        /// Sums the quantities of every instance of the component, then multiplies each one up
        /// through any reference-structure parents. Example: an instance of 2 under a reference
        /// parent instanced 3 gives 6. overrideQuant adds, for each instance, the first override
        /// met, otherwise the instance quantity×BaseQty, scaled the same way.
        /// </summary>
        private int GetQuant(BOM xRefBOM, BOMComp compToFind, Autodesk.Connectivity.WebServices.BOMSchmOccur topOcc, ref double overrideQuant)
        {
            /// TopOcc i s child quantity
            /// Dohledat top occurence xref child compu
            /// for each parent comp to occur najit quant
            int result = 0;

            // Every component sharing the top occurrence's UniqueId and XRefId is summed, so each
            // placement of the same part in the flattened BOM counts.
            string uniqueId = xRefBOM.CompArray.First(n => n.Id == topOcc.CompId).UniqueId;
            long xrefId = xRefBOM.CompArray.First(n => n.Id == topOcc.CompId).XRefId;
            foreach (BOMComp comp in xRefBOM.CompArray.Where(n => n.UniqueId == uniqueId && n.XRefId == xrefId))
            {
                foreach (BOMInst inst in xRefBOM.InstArray.Where(n => n.CldId == comp.Id))
                {
                    int quant = inst.Quant;
                    // A QuantOverde of -1 or below means no override on this instance.
                    bool overriden = inst.QuantOverde > -1;
                    // BaseQty comes from the component passed in, or 1 when it is null. For
                    // example, quantity 2 with BaseQty 1.5 and no override gives overde 3.
                    double baseQty = compToFind == null ? 1 : compToFind.BaseQty;
                    double overde = overriden ? inst.QuantOverde : quant * baseQty;
                    // An inseparable instance zeroes both totals gathered so far and stops
                    // scanning this component's remaining instances. Later components with the
                    // same ids still add to the totals.
                    if (GetBomStructure(xRefBOM, inst) == BOMStructureEnum.kInseperableBOMStructure)
                    {
                        result = 0;
                        overrideQuant = 0;
                        break;
                    }
                    var instUp = inst;
                    var compUp = xRefBOM.CompArray.FirstOrDefault(n => n.Id == instUp.ParId);
                    // Climbs parent instances for as long as the parent component has reference
                    // structure, multiplying quant at each step. Continuing the example, a parent
                    // placed 3 times turns quant 2 into 6 and overde 3 into 9.
                    while (instUp.ParId != 0 && GetBomStructure(compUp) == BOMStructureEnum.kReferenceBOMStructure)
                    {
                        var instUpId = instUp.ParId;
                        instUp = xRefBOM.InstArray.FirstOrDefault(n => n.CldId == instUpId);
                        var compUpId = instUp.ParId;
                        compUp = xRefBOM.CompArray.FirstOrDefault(n => n.Id == compUpId);
                        quant *= instUp.Quant;
                        // The first override met on the way up replaces the value; after that,
                        // ancestors only multiply it.
                        if (!overriden && instUp.QuantOverde > -1)
                        {
                            overde = instUp.QuantOverde;
                            overriden = true;
                        }
                        else overde = overde * instUp.Quant;
                    }
                    result += quant;
                    // overrideQuant is added to and not reset, so the caller must start it at 0,
                    // as GetFileBOMRows does.
                    overrideQuant += overde;
                }
            }
            // dostanu matku, ktera je predkem instance
            // kukam jestli je pred ni inseperable -> pokud ano konec na 0

            return result;
        }

        /// <summary>
        /// Resolves the default structure of a normal xref component, other than the one with Id 0,
        /// to the structure of the root component in the referenced file's BOM. All other
        /// components keep their own structure.
        /// </summary>
        private BOMStructureEnum GetBomStructure(BOMComp comp)
        {
            var result = comp.BOMStruct;
            if (result == BOMStructureEnum.kDefaultBOMStructure && comp.Id != 0 && comp.XRefTyp == XRefTypeEnum.kXRefTypeNormal)
            {
                var child = GetXRefBOM(comp.XRefId);
                if (child != null && child.CompArray != null)
                {
                    result = child.CompArray.FirstOrDefault().BOMStruct;
                }
            }

            return result;
        }

        /// <summary>
        /// An explicit structure override on the instance wins. Without one, the instance takes the
        /// structure of its child component through the overload above.
        /// </summary>
        private BOMStructureEnum GetBomStructure(BOM xRefBOM, BOMInst inst)
        {
            switch (inst.BOMStructOverde)
            {
                case BOMStructureOverrideEnum.kNormalBOMStructureOverride:
                    return BOMStructureEnum.kNormalBOMStructure;

                case BOMStructureOverrideEnum.kInseperableBOMStructureOverride:
                    return BOMStructureEnum.kInseperableBOMStructure;

                case BOMStructureOverrideEnum.kPhantomBOMStructureOverride:
                    return BOMStructureEnum.kPhantomBOMStructure;

                case BOMStructureOverrideEnum.kReferenceBOMStructureOverride:
                    return BOMStructureEnum.kReferenceBOMStructure;

                case BOMStructureOverrideEnum.kPurchasedBOMStructureOverride:
                    return BOMStructureEnum.kPurchasedBOMStructure;

                default:
                    BOMComp comp = xRefBOM.CompArray.FirstOrDefault(n => n.Id == inst.CldId);
                    return GetBomStructure(comp);
            }
        }

        /// <summary>
        /// Adds each new row to the list or, when a row for the same component already exists, adds
        /// its Quant and TotalQty to that row. The existing row keeps its DtlId, Order and
        /// attributes.
        /// </summary>
        private void MergeFileToBomCompRows(List<FileBOMRow> fileBomRows, IEnumerable<FileBOMRow> newRows)
        {
            if (newRows == null || newRows.Count() == 0)
                return;
            if (fileBomRows == null)
                fileBomRows = new List<FileBOMRow>();
            foreach (FileBOMRow newRow in newRows)
            {
                FileBOMRow fileBomRow = null;
                // Components of file type match on both FileId and UniqueId. All other component
                // types match on UniqueId alone, whatever their file.
                if (newRow.BOMComp.CompTyp == ComponentTypeEnum.kFileBOMCompType)
                    fileBomRow = fileBomRows.FirstOrDefault(n => n.FileId == newRow.FileId && n.BOMComp.UniqueId.Equals(newRow.BOMComp.UniqueId));
                else
                    fileBomRow = fileBomRows.FirstOrDefault(n => n.BOMComp.UniqueId.Equals(newRow.BOMComp.UniqueId));
                if (fileBomRow == null)
                    fileBomRows.Add(newRow);
                else
                {
                    fileBomRow.TotalQty += newRow.TotalQty;
                    fileBomRow.Quant += newRow.Quant;
                }
            }
        }
    }

    /// <summary>
    /// Tridni reprezentace souborovacich radek BOM - DataRow do DataTable
    /// </summary>
    public class FileBOMRow
    {
        /// <summary>
        /// GetFileBOMRows passes the component's XRefId as fileId, and may pass the component from
        /// the referenced file's BOM.
        /// </summary>
        public FileBOMRow(long fileId, Autodesk.Connectivity.WebServices.BOMComp bomComp)
        {
            this.FileId = fileId;
            this.BOMComp = bomComp;
        }

        /// <summary>
        /// FileMaster Id
        /// </summary>
        public long FileId
        {
            get { return this.fileId; }
            private set { this.fileId = value; }
        }
        private long fileId;

        /// <summary>
        /// BomComp entity
        /// </summary>
        public Autodesk.Connectivity.WebServices.BOMComp BOMComp
        {
            get { return this.bomComp; }
            private set { this.bomComp = value; }
        }
        private Autodesk.Connectivity.WebServices.BOMComp bomComp;

        /// <summary>
        /// Unique Id
        /// </summary>
        public string DtlId
        {
            get { return this.dtlId; }
            set { this.dtlId = value; }
        }
        private string dtlId;

        /// <summary>
        /// Row order in the table
        /// </summary>
        public int Order
        {
            get { return this.order; }
            set { this.order = value; }
        }
        private int order;

        /// <summary>
        /// Quantity multiplier
        /// </summary>
        public double Quant
        {
            get;
            set;
        }

        /// <summary>
        /// The override-aware total from GetQuant. It uses BaseQty and quantity overrides, while
        /// Quant sums plain instance quantities.
        /// </summary>
        public double TotalQty
        {
            get; set;
        }

        /// <summary>
        /// File BOMComp attributes, corresponding columns of BOM table
        /// </summary>
        public List<FileBOMCompAttr> BOMCompAttrs
        {
            get;
            private set;
        }


        /// <summary>
        /// Appends one attribute per BOMCompAttr of the given component, pairing it with the
        /// property of the same id. The list is created even when the BOM has no attribute data,
        /// and each call adds to what earlier calls added.
        /// </summary>
        public void PopulateBOMCompAttrs(long bomCompId, BOM bom)
        {
            if (this.BOMCompAttrs == null) this.BOMCompAttrs = new List<FileBOMCompAttr>();
            if (bom == null || bom.CompAttrArray == null)
                return;
            var datas = bom.CompAttrArray.Where(n => n.CompId == bomCompId);
            if (datas == null) return;
            foreach (BOMCompAttr compAttr in datas)
            {
                // The property is null when PropArray holds no entry with the attribute's PropId.
                FileBOMCompAttr fileBomAttr = new FileBOMCompAttr(bom.PropArray.FirstOrDefault(n => n.Id == compAttr.PropId), compAttr.Val);
                this.BOMCompAttrs.Add(fileBomAttr);
            }
        }
    }

    /// <summary>
    /// Tridni oznaceni atributu ke Kusovniku soubru - sloupec v tabulce
    /// </summary>
    public class FileBOMCompAttr
    {
        /// <summary>
        /// Pairs a BOM property definition with the component's value for it, as given in
        /// BOMCompAttr.Val.
        /// </summary>
        public FileBOMCompAttr(Autodesk.Connectivity.WebServices.BOMProp bomProp, string val)
        {
            this.BomProp = bomProp;
            this.Val = val;
        }

        public Autodesk.Connectivity.WebServices.BOMProp BomProp
        {
            get;
            private set;
        }

        public string Val
        {
            get;
            private set;
        }
    }

}
