namespace Ixsato.EVVETIA.Common4VLT.ConfigControls
{
	/// <summary>Names and texts of the settings pages.</summary>
	internal static class RibbonOptions
	{
		public const string ConditionRules = "Condition rules";
	}

	internal static class Loc
	{
		internal static class CategoryRulesControl
		{
			internal const string ConfigNodeSystemName = "CategoryRules";
			internal const string ConfigNodeDisplayName = "Category rules";
			/// <summary>Matches no ClassIds name, so the filter maps it to N_A.</summary>
			internal const string AllCategories = "(All categories)";
		}
	}
}

namespace Ixsato.EVVETIA.Common4VLT.Localization.Resources
{
	internal static class R
	{
		/// <summary>{0} data type, {1} property display name.</summary>
		internal const string PropertyTypeUnknown = "The data type {0} of the property {1} is not supported.";
	}
}
