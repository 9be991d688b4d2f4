/*
 * Exposes keyword strings from Globals as read-only static properties for publisher code. Each
 * value is read from Globals once, when this class is first initialized, and no property has a
 * setter.
 */
namespace Ixsato.EVVETIA.Common4VLT.VaultPublisher
{
	public class PublishersKeyWords
	{
		/// <summary>
		/// Each property carries the name of the Globals member it reads, so a new keyword means
		/// one more line here reading the same-named Globals member.
		/// </summary>
		public static string EntityClassId { get; } = Globals.EntityClassId;
		public static string EntityId { get; } = Globals.EntityId;
		public static string SourceEntityClassId { get; } = Globals.SourceEntityClassId;
		public static string SourceEntityId { get; } = Globals.SourceEntityId;
		public static string PublishingEntityClassId { get; } = Globals.PublishingEntityClassId;
		public static string PublishingEntityId { get; } = Globals.PublishingEntityId;
		public static string PublishedFullFileNames { get; } = Globals.PublishedFullFileNames;
		public static string PublishedFileName { get; } = Globals.PublishedFileName;
		public static string PublishedFilePath { get; } = Globals.PublishedFilePath;
		public static string PublishedFileNameWithoutExtension { get; } = Globals.PublishedFileNameWithoutExtension;
		public static string PublishedEntityIds { get; } = Globals.PublishedEntityIds;
		public static string PublishedEntityClassId { get; } = Globals.PublishedEntityClassId;
		public static string PromisedFullFileNames { get; } = Globals.PromisedFullFileNames;
		public static string PendingPublication { get; } = Globals.PendingPublication;
		public static string ConfigNames { get; } = Globals.ConfigNames;
		public static string FileLink { get; } = Globals.FileLink;
		public static string PublishingDirectionType { get; } = Globals.PublishingDirectionType;
		public static string PublishingModuleType { get; } = Globals.PublishingModuleType;
		public static string UseIconWhenThumbVoid { get; } = Globals.UseIconWhenThumbVoid;
	}
}
