/*
 * Names and message templates for publishing jobs. Globals holds the job parameter keys, each
 * equal to its own identifier through nameof, along with the names of the publisher configuration
 * DLL and its provider type. Tools holds the block markers and the format strings, whose numbered
 * placeholders must match the order of the caller's arguments.
 */
namespace Ixsato.EVVETIA.Common4VLT.VaultPublisher
{
	/// <summary>
	/// Publishing keyword names, the publisher configuration DLL (in the common application data
	/// folder) and its provider type.
	/// </summary>
	internal static class Globals
	{
		internal const string UnSet = "<UnSet>";
		internal const string PublisherConfigDll = "Ixsato.EVVETIA.PublisherConfig.dll";
		/// <summary>
		/// The provider's full name is the DLL's base name followed by ".PublisherConfigProvider".
		/// </summary>
		internal const string PublisherConfigProviderFullName = "Ixsato.EVVETIA.PublisherConfig.PublisherConfigProvider";
		internal const string General_Error_NoPublisherConfigDll = "The publisher configuration DLL was not found";
		/// <summary>
		/// nameof yields the identifier itself, so this key is "EntityClassId", and renaming any of
		/// these constants changes the key it writes and reads.
		/// </summary>
		internal const string EntityClassId = nameof(EntityClassId);
		internal const string EntityId = nameof(EntityId);
		internal const string SourceEntityClassId = nameof(SourceEntityClassId);
		internal const string SourceEntityId = nameof(SourceEntityId);
		internal const string PublishingEntityClassId = nameof(PublishingEntityClassId);
		internal const string PublishingEntityId = nameof(PublishingEntityId);
		internal const string PublishedFullFileNames = nameof(PublishedFullFileNames);
		internal const string PublishedFileName = nameof(PublishedFileName);
		internal const string PublishedFilePath = nameof(PublishedFilePath);
		internal const string PublishedFileNameWithoutExtension = nameof(PublishedFileNameWithoutExtension);
		internal const string PublishedEntityIds = nameof(PublishedEntityIds);
		internal const string PublishedEntityClassId = nameof(PublishedEntityClassId);
		internal const string PromisedFullFileNames = nameof(PromisedFullFileNames);
		internal const string PendingPublication = nameof(PendingPublication);
		internal const string ConfigNames = nameof(ConfigNames);
		internal const string FileLink = nameof(FileLink);
		internal const string PublishingDirectionType = nameof(PublishingDirectionType);
		internal const string PublishingModuleType = nameof(PublishingModuleType);
		internal const string UseIconWhenThumbVoid = nameof(UseIconWhenThumbVoid);
	}

	/// <summary>
	/// Step markers and messages of PendingReporter.
	/// </summary>
	internal static class Tools
	{
		/// <summary>
		/// The markers are the text of their own names: "Block", "BlockID" and "BlockID1" to
		/// "BlockID9".
		/// </summary>
		internal const string Block = nameof(Block);
		internal const string BlockID = nameof(BlockID);
		internal const string BlockID1 = nameof(BlockID1);
		internal const string BlockID2 = nameof(BlockID2);
		internal const string BlockID3 = nameof(BlockID3);
		internal const string BlockID4 = nameof(BlockID4);
		internal const string BlockID5 = nameof(BlockID5);
		internal const string BlockID6 = nameof(BlockID6);
		internal const string BlockID7 = nameof(BlockID7);
		internal const string BlockID8 = nameof(BlockID8);
		internal const string BlockID9 = nameof(BlockID9);
		/// <summary>{0} parameter name.</summary>
		internal const string BlockMissingJobParmsEC = "The job parameter {0} is missing.";
		/// <summary>{0} parameter name.</summary>
		internal const string BlockEmptyJobParmsEC = "The job parameter {0} is empty.";
		/// <summary>Stand-in values of missing published file names and entity ids.</summary>
		internal const string BlockMissingJobParms = "";
		/// <summary>
		/// Missing entity ids become "-1", while missing file names become the empty text above.
		/// </summary>
		internal const string BlockMissingJobParmsEntityIds = "-1";
		/// <summary>{0} parameter name, {1} value, {2} reason.</summary>
		internal const string BlockInvalidParameter = "The job parameter {0} has the invalid value '{1}': {2}";
		internal const string BlockWrongEcLinkType = "a link type must be an integer.";
		/// <summary>{0} class, {1} step, {2} line, {3} SQL error, {4} query.</summary>
		internal const string ExceptionMessageTechnicalDetails = "{0} [{1}] SQL error in line {2}: {3}\r\n{4}";
		/// <summary>{0} job type, {1} server, {2} catalog, {3} tracking id.</summary>
		internal const string JobDescriptionECexport = "{0}: {1}/{2}, id {3}";
		/// <summary>
		/// Spelled out rather than taken from nameof, since the key "EcJob_id" is not a valid match
		/// for an identifier of that form.
		/// </summary>
		internal const string JobParamNameEcJobId = "EcJob_id";
	}
}
