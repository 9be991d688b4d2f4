// Stand-in for the PDM server's client SDK: type skeleton (to be split by service).
namespace Autodesk.Connectivity.WebServices
{
    public class Item { } public class Folder { } public class File { } public class ChangeOrder { }
    public class DocumentService { } public class ItemService { } public class JobService { } public class KnowledgeVaultService { }
    public class UnitOfMeasure { } public class Cat { } public class BOM { } public class BOMComp { } public class BOMSchmOccur { }
    public class BOMProp { } public class BOMInst { } public class User { } public class Group { } public class GroupInfo { }
    public class SchedJob { } public class PropDef { } public class PropDefInfo { } public class PropInst { } public class PropInstParamArray { }
    public class PropWriteResults { } public class LfCycDef { } public class LfCycState { } public class Workflow { } public class WorkflowInfo { }
    public class Routing { } public class SrchSort { } public class SrchCond { } public class AccessPermis { } public class ACE { }
    public class Wkgrp { } public class ItemAssoc { } public class CustEnt { } public class ContentSourceProvider { } public class CompProp { }
    public class ByteArray { } public class JobParam { } public class WebServiceCommandEventArgs : System.EventArgs { }
    public enum BOMStructureEnum { } public enum BOMStructureOverrideEnum { } public enum FileClassification { None } public enum DataType { }
}
namespace Autodesk.Connectivity.WebServicesTools { public class WebServiceManager { } }
namespace Autodesk.Connectivity.JobProcessor.Extensibility
{
    public interface IJob { } public interface IJobProcessorServices { } public enum JobOutcome { Success } public enum MessageType { eWarning, eError }
}
namespace Autodesk.Connectivity.Explorer.Extensibility { public interface IApplication { } public class CommandItemEventArgs : System.EventArgs { } }
