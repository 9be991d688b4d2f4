/*
 * Fixed English messages, step names and setting tuples for several parts of the library, held as
 * constants in internal static classes. Messages that end in a colon or a space are prefixes that
 * the caller completes with an id. Each setting tuple pairs a shown text with a key name and a
 * default kept as text.
 */
using System;
using System.Drawing;
using Ixsato.EVVETIA.Common4VLT.Properties;

namespace Ixsato.EVVETIA.Common4VLT
{
	/// <summary>Texts of Flags and ItemBomRow. Flags are written in descriptions as [Flag].</summary>
	internal static class MyResources
	{
		/// <summary>
		/// The id is appended after the colon and space, for example "Not a valid category id: 42".
		/// </summary>
		internal const string NotValidCatIdEquals = "Not a valid category id: ";
		internal const string CatIdNotFoundInVault = "Category not found in the vault, id: ";
		internal const string NotValidLifecycleStateIdEquals = "Not a valid lifecycle state id: ";
		internal const string LifecycleStateIdNotFoundInVault = "Lifecycle state not found in the vault, id: ";
		internal const string NotValidLifecycleDefinitionId = "Not a valid lifecycle definition id: ";
		/// <summary>
		/// The id goes between this text and NotFoundInVault, giving "Lifecycle definition with id
		/// 7 not found in the vault".
		/// </summary>
		internal const string LifecycleDefinitionWithId = "Lifecycle definition with id ";
		internal const string NotFoundInVault = " not found in the vault";
		/// <summary>
		/// A flag named Locked appears in a description as [Locked].
		/// </summary>
		internal const string ClmApiArkVlFlagLeftQuote = "[";
		internal const string ClmApiArkVlFlagRightQuote = "]";
		internal const string ItemBomRowConstructorDoesNotHaveParameter = "ItemBomRow needs an item.";
	}

	/// <summary>Steps and errors of FileBOMRetriever.</summary>
	internal static class Strings
	{
		internal const string fileBOMRetrData_pocatekPorovnaniBOM = "Reading the file BOM";
		internal const string fileBOMRetrData_pocatekZnacitBOMCompRoot = "Reading the BOM root component";
		internal const string fileBOMRetrData_pocatekZnacitBOMScheme = "Reading the BOM schemes";
		internal const string fileBOMRetrData_BOMMorePrimarySchemes = "The BOM has no single primary scheme.";
		internal const string fileBOMRetrData_pocatekZnacitTopOccurences = "Reading the top-level occurrences";
		internal const string fileBOMRetrData_pocatekZnacitComp = "Reading the BOM component";
		internal const string fileBOMRetrData_BOMCompDataMissing = "The BOM component data is missing.";
		internal const string fileBOMRetrData_pocatekZnacitBOMCompStructure = "Reading the BOM structure of the component";
		internal const string fileBOMRetrData_pocatekZnacitQuantity = "Reading the quantity of the reference component";
		internal const string fileBOMRetrData_pocatekCreateFiletoBomCompRow = "Creating the file BOM row";
		internal const string fileBOMRetrData_pocatekMapovaniValuesToRow = "Mapping the values to the row";
		internal const string fileBOMRetrData_pocatekGetQuant = "Summing the quantity";
		internal const string fileBOMRetrData_pocatekPopulateCompAttr = "Reading the component attributes";
	}

	/// <summary>
	/// Settings of FolderCloneForm: (text, registry name, default).
	/// </summary>
	internal static class resARVltStrings
	{
		/// <summary>
		/// Defaults are text even for a flag ("False") or a number ("0"), matching the other
		/// tuples.
		/// </summary>
		internal static readonly (string Text, string Name, string Default) CloneOptions = ("Clone including ACL", "CloneIncludingACL", "False");
		internal static readonly (string Text, string Name, string Default) CloneDeepOptions = ("Clone to depth", "CloneToDepth", "0");
		internal const string DashLinked = "-";
		internal const string DashSpaceLinked = " - ";
		internal const string EmptyString = "";
	}

	internal static class resParameter
	{
		/// <summary>
		/// Both project folders default to "$/", the root of the vault paths such as
		/// "$/Projects/P-1001/Drawings".
		/// </summary>
		internal static readonly (string Text, string Name, string Default) NewProjectSourcePath = ("Source folder", "NewProjectSourcePath", "$/");
		internal static readonly (string Text, string Name, string Default) NewProjectTargetPath = ("Target folder", "NewProjectTargetPath", "$/");
		internal static string MessageBoxTitle => Resources.About_Product;
	}

	internal static class EVVETIAStatic
	{
		/// <summary>Lower-case part of the item numbering scheme's name.</summary>
		internal const string ItemNumSchema = "evvetia";

		/// <summary>Entity class ids; they equal the upper-cased type names File and Item.</summary>
		internal static class VaultClassName
		{
			/// <summary>
			/// These equal the class ids that the FileIteration and ItemRevision wrappers use, and
			/// the "ITEM" category that the example adds.
			/// </summary>
			internal const string file = "FILE";
			internal const string item = "ITEM";
		}
	}

	internal static class IconMaster
	{
		internal static Icon Icon => Resources.ixsato;
	}
}
