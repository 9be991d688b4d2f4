// Stand-in for the SDK's enums.
using System;

namespace Autodesk.Connectivity.WebServices
{
    public enum DataType { String, Numeric, Bool, DateTime }
    public enum PropertyTypeEnum { STRING }
    /// <summary>
    /// Only None exists in this stub, while the SDK's FileClassification also has members for
    /// design documents and visualization files.
    /// </summary>
    public enum FileClassification { None }
    public enum DesignVisualizationAttachmentStatus { NotSyncronized, Attachment, Syncronized }
    [Flags] public enum FileAssociationTypeEnum { None = 0, Dependency = 1, All = -1 }
    public enum FileAssocAlg { Actual, LatestConsumable }
    public enum CheckoutFileOptions { None, Master }
    public enum Compression { None }
    public enum BOMStructureEnum { kDefaultBOMStructure = 1, kNormalBOMStructure, kPhantomBOMStructure, kReferenceBOMStructure, kPurchasedBOMStructure, kInseperableBOMStructure }
    public enum BOMStructureOverrideEnum { kNormalBOMStructureOverride = 1, kPhantomBOMStructureOverride, kReferenceBOMStructureOverride, kPurchasedBOMStructureOverride, kInseperableBOMStructureOverride }
    public enum ComponentTypeEnum { kFileBOMCompType }
    public enum XRefTypeEnum { kXRefTypeNormal }
    public enum SchemeTypeEnum { kPrimaryBOMSchemeType }
    public enum AllowedMappingDirection { Read, Write, ReadAndWrite }
    public enum PropertySearchType { SingleProperty }
    /// <summary>
    /// Only value 3 exists here, while the SDK's SearchOperator also has others, such as contains
    /// and is empty.
    /// </summary>
    public enum SearchOperator { Equals = 3 }
    public enum SearchRuleType { Must }
    [Flags] public enum ItemFileLnkTypOpt { Primary = 1, PrimarySub = 2, Secondary = 4, SecondarySub = 8, StandardComponent = 16, Tertiary = 32 }
    public enum ItemAssignAll { No, Yes }
    public enum NumSchmType { Activated, ApplicationDefault, Default }
    public enum FieldType { FreeText }
    public enum PrpgType { ROOT }
    public enum AccessControlAdminRole { WorkflowAssignment }
}
