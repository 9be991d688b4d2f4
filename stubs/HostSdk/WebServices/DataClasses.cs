// Stand-in for the SDK's data classes that the services take and return.
using System;

namespace Autodesk.Connectivity.WebServices
{
    public class Folder
    {
        public long Id { get; set; }
        public string Name { get; set; }
        public string FullName { get; set; }
        public long ParId { get; set; }
        public bool IsLib { get; set; }
        public int NumClds { get; set; }
        public DateTime CreateDate { get; set; }
        public long CreateUserId { get; set; }
        public string CreateUserName { get; set; }
        public CatInfo Cat { get; set; }
    }

    public class CatInfo { public long CatId { get; set; } public string CatName { get; set; } }

    public class User
    {
        public long Id { get; set; }
        public string Name { get; set; }
        public bool IsActive { get; set; }
    }

    public class Item { } public class File { } public class ChangeOrder { }
    public class UnitOfMeasure { } public class Cat { } public class BOM { } public class BOMComp { } public class BOMSchmOccur { }
    public class BOMProp { } public class BOMInst { } public class Group { } public class GroupInfo { }
    public class SchedJob { } public class PropDef { } public class PropDefInfo { } public class PropInst { } public class PropInstParamArray { }
    public class PropWriteResults { } public class LfCycDef { } public class LfCycState { } public class Workflow { } public class WorkflowInfo { }
    public class Routing { } public class SrchSort { } public class SrchCond { } public class AccessPermis { } public class ACE { }
    public class Wkgrp { } public class ItemAssoc { } public class CustEnt { } public class ContentSourceProvider { } public class CompProp { }
    public class ByteArray { } public class JobParam { } public class WebServiceCommandEventArgs : EventArgs { }
}
