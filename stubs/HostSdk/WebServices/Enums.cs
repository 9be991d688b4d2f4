// Stand-in for the SDK's enums.
namespace Autodesk.Connectivity.WebServices
{
    public enum BOMStructureEnum { } public enum BOMStructureOverrideEnum { } public enum FileClassification { None } public enum DataType { }
    public enum FileAssociationTypeEnum { None } public enum ItemAssignAll { } public enum PrpgType { } public enum NumSchmType { } public enum ItemFileLnkTypOpt { }
    public enum FileAssocAlg { } public enum CheckoutFileOptions { } public enum Compression { }
}
