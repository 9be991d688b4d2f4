// Stand-in for the SDK's data classes that the services take and return.
using System;
using Autodesk.DataManagement.Client.Framework.Vault.Currency.Properties;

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

    public class FileFolder { public File File { get; set; } public Folder Folder { get; set; } }

    /// <summary>
    /// Has no Comm or CkOutSpec here, so a check-in comment or a check-out path has nowhere to go;
    /// the real File carries both.
    /// </summary>
    public class File
    {
        public long Id { get; set; }
        public long MasterId { get; set; }
        public string Name { get; set; }
        public int VerNum { get; set; }
        public string VerName { get; set; }
        public long FolderId { get; set; }
        public bool CheckedOut { get; set; }
        public string CkOutMach { get; set; }
        public long CkOutUserId { get; set; }
        public DateTime CreateDate { get; set; }
        public string CreateUserName { get; set; }
        public DateTime ModDate { get; set; }
        public FileClassification FileClass { get; set; }
        public bool Hidden { get; set; }
        public DesignVisualizationAttachmentStatus DesignVisAttmtStatus { get; set; }
        public CatInfo Cat { get; set; }
    }

    public class FileArray { public File[] Files { get; set; } }
    public class ByteArray { public byte[] Bytes { get; set; } }
    public class CompressionHeader { public Compression Supported { get; set; } }

    public class FileTransferHeader
    {
        public Guid Identity { get; set; }
        public string Vault { get; set; }
        public string Extension { get; set; }
        public Compression Compression { get; set; }
        public int UncompressedSize { get; set; }
        public bool IsComplete { get; set; }
    }

    /// <summary>
    /// Has no ParFileId here, so a row names only the child end of a link; the real FileAssocLite
    /// also carries the parent's id.
    /// </summary>
    public class FileAssocLite
    {
        public long CldFileId { get; set; }
        public FileAssociationTypeEnum Typ { get; set; }
        public string Source { get; set; }
        public string RefId { get; set; }
        public string ExpectedVaultPath { get; set; }
    }

    public class FileAssocParam
    {
        public long CldFileId { get; set; }
        public FileAssociationTypeEnum Typ { get; set; }
        public string Source { get; set; }
        public string RefId { get; set; }
        public string ExpectedVaultPath { get; set; }
    }

    public class FileAssoc { public File CldFile { get; set; } }
    public class FileAssocArray { public FileAssoc[] FileAssocs { get; set; } }

    public class BOM
    {
        public BOMComp[] CompArray { get; set; }
        public BOMCompAttr[] CompAttrArray { get; set; }
        public BOMInst[] InstArray { get; set; }
        public BOMProp[] PropArray { get; set; }
        public BOMSchm[] SchmArray { get; set; }
        public BOMSchmOccur[] SchmOccArray { get; set; }
    }

    public class BOMComp
    {
        public long Id { get; set; }
        public string UniqueId { get; set; }
        public ComponentTypeEnum CompTyp { get; set; }
        public BOMStructureEnum BOMStruct { get; set; }
        public double BaseQty { get; set; }
        public string BaseUOM { get; set; }
        public long XRefId { get; set; }
        public XRefTypeEnum XRefTyp { get; set; }
    }

    public class BOMCompAttr { public long Id { get; set; } public long CompId { get; set; } public long PropId { get; set; } public string Val { get; set; } }

    public class BOMInst
    {
        public long ParId { get; set; }
        public long CldId { get; set; }
        public int Quant { get; set; }
        public int QuantOverde { get; set; }
        public BOMStructureOverrideEnum BOMStructOverde { get; set; }
    }

    public class BOMProp { public long Id { get; set; } public string Name { get; set; } public string DispName { get; set; } public string Moniker { get; set; } public PropertyTypeEnum Typ { get; set; } }
    public class BOMSchm { public long Id { get; set; } public SchemeTypeEnum SchmTyp { get; set; } }

    public class BOMSchmOccur
    {
        public long Id { get; set; }
        public long SchmId { get; set; }
        public long ParOccurId { get; set; }
        public long CompId { get; set; }
        public int Depth { get; set; }
        public int Order { get; set; }
        public string DtlId { get; set; }
    }

    public class CompProp
    {
        public long PropDefId { get; set; }
        public string EntClassId { get; set; }
        public string Moniker { get; set; }
        public string DispName { get; set; }
        public bool CreateNew { get; set; }
        public object Val { get; set; }
    }

    public class PropWriteReq { public string Moniker { get; set; } public bool CanCreate { get; set; } public object Val { get; set; } }
    public class PropWriteRequests { public PropWriteReq[] Requests { get; set; } public BOM Bom { get; set; } }
    public class PropWriteResults { }
    public class PropCompFail { public long[] PropEquivFailArray { get; set; } }

    public class PropDef
    {
        public long Id { get; set; }
        public bool IsSys { get; set; }
        public DataType Typ { get; set; }
        public EntClassAssoc[] EntClassAssocArray { get; set; }
    }

    public class EntClassAssoc { public string EntClassId { get; set; } public AllowedMappingDirection MapDirection { get; set; } }
    public class PropDefInfo { public PropDef PropDef { get; set; } public EntClassCtntSrcPropCfg[] EntClassCtntSrcPropCfgArray { get; set; } }

    public class EntClassCtntSrcPropCfg
    {
        public string EntClassId { get; set; }
        public CtntSrcPropDef[] CtntSrcPropDefArray { get; set; }
        public MappingDirection[] MapDirectionArray { get; set; }
    }

    public class CtntSrcPropDef
    {
        public long CtntSrcId { get; set; }
        public string Moniker { get; set; }
        public bool CanCreateNew { get; set; }
        public AllowedMappingDirection MapDirection { get; set; }
    }

    public class ContentSourceProvider { public long Id { get; set; } public string SystemName { get; set; } public string[] WriteSources { get; set; } }
    public class PropInst { public long EntityId { get; set; } public long PropDefId { get; set; } public object Val { get; set; } }
    public class PropInstParam { public long PropDefId { get; set; } public object Val { get; set; } }
    public class PropInstParamArray { public PropInstParam[] Items { get; set; } }

    public class SrchCond
    {
        public long PropDefId { get; set; }
        public PropertySearchType PropTyp { get; set; }
        public long SrchOper { get; set; }
        public SearchRuleType SrchRule { get; set; }
        public string SrchTxt { get; set; }
    }

    /// <summary>
    /// Has no fields here; the real SrchSort names a property definition and a sort direction.
    /// </summary>
    public class SrchSort { }
    public class SrchStatus { public int TotalHits { get; set; } }

    public class Item
    {
        public long Id { get; set; }
        public long MasterId { get; set; }
        public long RevId { get; set; }
        public string ItemNum { get; set; }
        public string Title { get; set; }
        public string Detail { get; set; }
        public string Comm { get; set; }
        public long UnitId { get; set; }
        public int VerNum { get; set; }
        public long LfCycStateId { get; set; }
        public CatInfo Cat { get; set; }
    }

    public class ItemNum { public long ItemMasterId { get; set; } public string ItemNum1 { get; set; } }
    public class StringArray { public string[] Items { get; set; } }
    public class ProductRestric { public string Code { get; set; } }
    public class ItemFileAssoc { public long ParItemId { get; set; } public ItemFileLnkTypOpt Typ { get; set; } public long CldFileId { get; set; } public string FileName { get; set; } }
    public class ItemAssoc { public long ParItemID { get; set; } public long CldItemID { get; set; } public bool CldHasCldren { get; set; } public bool IsIncluded { get; set; } }
    public class ItemsAndFiles { public Item[] ItemRevArray { get; set; } public int[] StatusArray { get; set; } }
    public class GetPromoteOrderResults { public long[] PrimaryArray { get; set; } public long[] NonPrimaryArray { get; set; } }

    public class UnitOfMeasure
    {
        public long Id { get; set; }
        public string UnitName { get; set; }
        public string Abbr { get; set; }
        public long BaseUofMID { get; set; }
        public double Conversion { get; set; }
    }

    public class CatInfo { public long CatId { get; set; } public string CatName { get; set; } }
    public class Cat { public long Id { get; set; } public string Name { get; set; } }
    public class CatCfg { public Cat Cat { get; set; } public BhvCfg[] BhvCfgArray { get; set; } }
    public class BhvCfg { public Bhv[] BhvArray { get; set; } }
    public class Bhv { public long Id { get; set; } }
    public class LfCycDef { public long Id { get; set; } public string Descr { get; set; } public LfCycState[] StateArray { get; set; } }
    public class LfCycState { public long Id { get; set; } public string Descr { get; set; } }
    public class NumSchm { public long SchmID { get; set; } public string Name { get; set; } public string EntClassId { get; set; } public bool IsAct { get; set; } public bool IsDflt { get; set; } public NumSchmField[] FieldArray { get; set; } }
    public class NumSchmField { public FieldType FieldTyp { get; set; } }

    /// <summary>
    /// Keeps only id, number, state and lock here; the real ChangeOrder also carries the title and
    /// description.
    /// </summary>
    public class ChangeOrder { public long Id { get; set; } public string Num { get; set; } public long StateId { get; set; } public bool Locked { get; set; } }
    public class Workflow { public long Id { get; set; } public bool IsDflt { get; set; } }
    public class WorkflowInfo { public Workflow Workflow { get; set; } public Routing[] Routings { get; set; } }
    public class Routing { public long Id { get; set; } public long WorkflowId { get; set; } public bool IsDflt { get; set; } }
    public class CustEnt { public long Id { get; set; } public string Name { get; set; } public CatInfo Cat { get; set; } }

    public class User { public long Id { get; set; } public string Name { get; set; } }
    public class Group { public long Id { get; set; } public string Name { get; set; } }
    public class GroupInfo { public Group Group { get; set; } public User[] Users { get; set; } public Group[] Groups { get; set; } }
    public class SessionInfo { public User User { get; set; } }
    public class Permis { public long Id { get; set; } }
    public class Product { public bool IsProfessionalEdition { get; set; } public bool IsWorkgroupEdition { get; set; } }
    public class Wkgrp { public long Id { get; set; } public string Label { get; set; } public string Descr { get; set; } public string DbServer { get; set; } }
    public class ACE { public long UserGrpId { get; set; } public AccessPermis[] PermisArray { get; set; } }
    public class AccessPermis { public long Id { get; set; } public bool Val { get; set; } }
    public class ACL { public ACE[] ACEArray { get; set; } }
    public class EntsAndACLs { public ACL[] ACLArray { get; set; } }

    public class SchedJob
    {
        public long Id { get; set; }
        public string Typ { get; set; }
        public string Descr { get; set; }
        public JobParam[] ParamArray { get; set; }
        public int Priority { get; set; }
        public DateTime ExecDate { get; set; }
        public int ExecFreq { get; set; }
        public bool IsOnSite { get; set; }
        public long VaultId { get; set; }
    }

    public class JobParam { public string Name { get; set; } public string Val { get; set; } }
    public class KnowledgeVault { public long Id { get; set; } public string Name { get; set; } }

    public class WebServiceCommandEventArgs : EventArgs { }

    public static class FILE { public const string CLASS_ID = "FILE"; }
    public static class FOLDER { public const string CLASS_ID = "FLDR"; }
    public static class SystemVariables { public const string DefaultUnitOfMeasure_ID = "DefaultUnitOfMeasure_ID"; }
}
