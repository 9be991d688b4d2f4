/*
 * Defines an enumeration of publish module kinds, numbered implicitly from zero in declaration
 * order, so inserting or reordering members changes their numbers.
 */
namespace Ixsato.EVVETIA.Common4VLT.VaultPublisher
{
    public enum PublishModuleTypes
    {
        /// <summary>
        /// NA is zero, so any unset field or default(PublishModuleTypes) holds it.
        /// </summary>
        NA,
        AutoCadDwg,
        AutoCadPdf,
        AutoCadRaster,
        InventorDrawingToAutoCad,
        InventorDxf,
        InventorPdf,
        InventorRaster,
        InventorSat,
        InventorStep,
        InventorGeo,
        Inventor3dPdf,
        OfficePdf,
        Eplan,
        CopyNativeFiles,
        UpdateVisualization,
        PublishingThumbnail,
        PublishingVisualization,
    }
}
