/*
 * Works out the position, quantity and unit of measure for one occurrence in a Vault file BOM,
 * using only that BOM's component and instance arrays plus further BOM lookups through
 * DocumentService. GetFileBomChildData takes the position from the occurrence and the unit from
 * its component, and gets the quantity from GetFileQty. GetFileQty adds up every component that
 * refers to the same file and walks each instance up its parent chain, multiplying quantities as
 * it goes. HasParent decides whether a step upward is taken, at the cost of one GetBOMByFileId
 * call per check. All members are static and share no state.
 */
using System;
using System.Linq;
using Autodesk.Connectivity.WebServices;

namespace Ixsato.EVVETIA.Common4VLT
{
    // v tomto souboru by mely nove pribyvat pouze private type (nove nazvy funkci a promenny bychom mely pouzivat okamzite v aplikaci)

    [Obsolete("dále nepoužívat !! (zrušit po přechodu PD-Refractories na položky), v nouzi nahradit pomocí FileBOMRetriever, jinak pro soubory preferovat TDB")]
    public class Bomings
    {
        /// <summary>
        /// Fixed enum values used in comparisons: BomPhantomOverride is matched against each
        /// instance's BOMStructOverde, and the two structure constants against the first component
        /// of a referenced file's BOM.
        /// </summary>
        private const BOMStructureOverrideEnum BomPhantomOverride = (BOMStructureOverrideEnum)5;
        private const BOMStructureEnum BomStructureManaged = (BOMStructureEnum)3;
        private const BOMStructureEnum BomStructureManufacturing = (BOMStructureEnum)4;

        [Obsolete("přesunuto do VaultCommon.ItemBomRow", true)]
        public class ItemBomRow
        {
            #region properties

            private Autodesk.Connectivity.WebServices.Item item;
            /// <summary>
            /// Polozka to vazbe
            /// </summary>
            public Autodesk.Connectivity.WebServices.Item Item
            {
                get { return item; }
                set { item = value; }
            }

            private string pos;
            /// <summary>
            /// Cislo radku
            /// </summary>
            public string Pos
            {
                get { return pos; }
                set { pos = value; }
            }

            private double qty;
            /// <summary>
            /// Mnozstvi
            /// </summary>
            public double Qty
            {
                get { return qty; }
                set { qty = value; }
            }

            private string uom;
            /// <summary>
            /// Merna jednotka
            /// </summary>
            public string Uom
            {
                get { return uom; }
                set { uom = value; }
            }
            #endregion

            [Obsolete("použij VaultCommon.ItemBomRow", true)]
            public ItemBomRow(Autodesk.Connectivity.WebServices.Item item)
            {
                throw new Exception();
            }
        }


        /// <summary>
        /// Returns child data for selected bom structure item. Like Pos, Qty and Uom.
        /// </summary>
        /// <param name="docSvc"></param>
        /// <param name="bom"></param>
        /// <param name="schmOcc"></param>
        /// <param name="useBomRowLineIfDetailIdIsMissing">Pokud pozice neni zadana pouzije cislo radku. Pripadne muze doslo k falesnym shodam kdyz na radku neco je.</param>
        /// <param name="pozice"></param>
        /// <param name="qty"></param>
        /// <param name="uom"></param>
        public static void GetFileBomChildData(DocumentService docSvc, Autodesk.Connectivity.WebServices.BOM bom, Autodesk.Connectivity.WebServices.BOMSchmOccur schmOcc, bool useBomRowLineIfDetailIdIsMissing, out string pozice, out double qty, out string uom)
        {
            // The detail id is the position by default. The order number replaces it only when the
            // detail id is null or empty and the flag is set; with the flag off, pozice can come
            // back null or empty.
            pozice = schmOcc.DtlId;
            if (String.IsNullOrEmpty(pozice) && useBomRowLineIfDetailIdIsMissing)
            {
                pozice = schmOcc.Order.ToString();
            }
            qty = GetFileQty(docSvc, bom, schmOcc);
            // Single throws when no component, or more than one, has the occurrence's CompId.
            uom = bom.CompArray.Single(p => p.Id == schmOcc.CompId).BaseUOM;
        }


        internal static double GetFileQty(DocumentService docSvc, Autodesk.Connectivity.WebServices.BOM bom, Autodesk.Connectivity.WebServices.BOMSchmOccur schmOcc)
        {
            double retval = 0;
            // First throws if CompId matches no component. The UniqueId and XRefId pair then finds
            // every component for the same file, so repeated occurrences are totalled together.
            var bomComp = bom.CompArray.First(p => (p.Id == schmOcc.CompId));
            string fUid = bomComp.UniqueId;
            long fRid = bomComp.XRefId;

            foreach (var matchingComp in bom.CompArray.Where(p => p.UniqueId == fUid && p.XRefId == fRid))
            {
                double tmpQty = 0;
                // Within one component, a phantom-override instance and a root instance both end
                // the scan. Instances that have a parent do not end it, so their walked quantities
                // add up until one of those two is met.
                foreach (var inst in bom.InstArray.Where(p => p.CldId == matchingComp.Id))
                {
                    if (inst.BOMStructOverde == BomPhantomOverride)
                    {
                        // This also discards anything already added from earlier instances of this
                        // component.
                        tmpQty = 0;
                        break;
                    }
                    //neni prirazen rodic (bom)
                    else if (inst.ParId == 0)
                    {
                        // Example: with QuantOverde -1 and Quant 3, this adds 3.
                        tmpQty += GetInstanceQty(inst);
                        break;
                    }
                    else
                    {
                        // There is no catch here, so a missing or duplicate parent id throws out
                        // of GetFileQty.
                        var parentComp = bom.CompArray.Single(p => p.Id == inst.ParId);

                        var parId = inst.ParId; //unikatni ID rodic instance

                        if (parentComp.XRefId >= 0 && HasParent(docSvc, bom, parId))
                        {
                            // Example: the child quantity is 2 under P, P's instance quantity is 3
                            // under Q, and Q's instance quantity is 4 with ParId 0. The walk
                            // multiplies 2 by 3, then adds 2*3*4 = 24.
                            double qty = GetInstanceQty(inst);
                            while (true)
                            {
                                // Each round looks only at the first instance of parId, because
                                // every branch breaks. The loop stops when no step upward was
                                // taken: a phantom override, a parent that fails HasParent,
                                // reaching the root, or no instances of parId.
                                bool parentFollowed = false;
                                foreach (var parentInst in bom.InstArray.Where(p => p.CldId == parId))
                                {
                                    if (parentInst.BOMStructOverde == BomPhantomOverride)
                                    {
                                        break;
                                    }
                                    else if (parentInst.ParId == 0)
                                    {
                                        tmpQty += qty * GetInstanceQty(parentInst);
                                        break;
                                    }
                                    else if (HasParent(docSvc, bom, parentInst.ParId))
                                    {
                                        qty *= GetInstanceQty(parentInst);
                                        parId = parentInst.ParId;
                                        parentFollowed = true;
                                        break;
                                    }
                                    else
                                    {
                                        break;
                                    }
                                }
                                if (!parentFollowed)
                                {
                                    break;
                                }
                            }
                        }
                    }
                }
                if (tmpQty != 0)
                {
                    retval += tmpQty;
                }
            }
            return retval;
        }

        /// <summary>
        /// The override is used unless it equals -1. A null instance counts as 0.
        /// </summary>
        internal static double GetInstanceQty(BOMInst bominst)
        {
            double retval = 0;
            if (bominst != null)
            {
                retval = bominst.QuantOverde != -1 ? bominst.QuantOverde : bominst.Quant;
            }
            return retval;
        }


        /// <summary>
        /// Looks up the XRefId of component cmpId and fetches that file's BOM. Returns true only if
        /// the first component's BOMStruct equals BomStructureManaged. Any exception, such as a
        /// missing or duplicate component, an empty array or a service failure, yields false.
        /// </summary>
        internal static bool HasParent(DocumentService docSvc, Autodesk.Connectivity.WebServices.BOM bom, long cmpId)
        {
            bool retval = false;
            try
            {
                Int64 xRefId = bom.CompArray.Single(p => p.Id == cmpId).XRefId;
                retval = docSvc.GetBOMByFileId(xRefId).CompArray[0].BOMStruct == BomStructureManaged;
            }
            catch
            {

            }
            return retval;
        }
        /// <summary>
        /// Uses the same lookup as HasParent but compares against BomStructureManufacturing, and
        /// swallows failures to false in the same way.
        /// </summary>
        internal static bool HasChild(DocumentService docSvc, Autodesk.Connectivity.WebServices.BOM bom, long cmpId)
        {
            bool retval = false;
            try
            {
                Int64 xRefId = bom.CompArray.Single(p => p.Id == cmpId).XRefId;
                retval = docSvc.GetBOMByFileId(xRefId).CompArray[0].BOMStruct == BomStructureManufacturing;
            }
            catch
            {

            }
            return retval;
        }

        /// <summary>
        /// Returns the first component's BOMStruct, or 0 when the BOM is null or has no components.
        /// </summary>
        internal static BOMStructureEnum GetBomStructType(DocumentService docSvc, Int64 fileMasterId)
        {
            BOMStructureEnum retVal = 0;
            Autodesk.Connectivity.WebServices.BOM fBom = docSvc.GetBOMByFileId(fileMasterId);
            if (fBom != null && fBom.CompArray != null && fBom.CompArray.Count() > 0)
            {
                retVal = fBom.CompArray[0].BOMStruct;
            }
            return retVal;
        }
    }
}
