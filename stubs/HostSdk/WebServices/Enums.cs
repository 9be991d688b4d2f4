// Stand-in for the SDK's enums.
namespace Autodesk.Connectivity.WebServices
{
    public enum BOMStructureEnum { } public enum BOMStructureOverrideEnum { } public enum FileClassification { None } public enum DataType { }
}
