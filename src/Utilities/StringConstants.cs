namespace Ixsato.EVVETIA.Common4VLT.Utilities
{
	/// <summary>
	/// General string constants. The CStrL_System_* values are the lower-case type names that
	/// Conversions.ToSqlSyntax switches on.
	/// </summary>
	public static class general
	{
		public const string CStr_Empty = "";
		public const string CStr_0 = "0";
		public const string CStr_1 = "1";
		public const string CStr_N = "N";
		public const string CStr_NULL = "NULL";
		public const string CStr_Apostrophe = "'";
		public const string CStr_DoubleApostrophes = "''";
		public const string CStr_LF = "\n";
		/// <summary>Closes an SQL literal and adds the line feed (CHAR(10)) that it replaces before the next literal.</summary>
		public const string CStr_CR = "'+CHAR(10)+";
		public const string CStr_Comma = ",";
		public const string CStr_Dot = ".";
		public const string CStr_FSlash = "/";
		public const string CStr_Checked = "checked";
		public const string CStr_UnChecked = "unchecked";
		public const string CStr_Tick = "tick";
		public const string CStr_unTick = "untick"; // the un-tick word, read as false
		public const string CStr_Ticked = "ticked";
		public const string CStr_UnTicked = "unticked";
		public const string CStrL_True = "true";
		public const string CStrL_False = "false";
		public const string CStrL_System_DBNull = "dbnull";
		public const string CStrL_System_Void = "void";
		public const string CStrL_System_Char = "char";
		public const string CStrL_System_String = "string";
		public const string CStrL_System_Boolean = "boolean";
		public const string CStrL_System_DateTime = "datetime";
	}

	/// <summary>
	/// Registry path parts for the saved form and grid layouts.
	/// </summary>
	public static class o2Reg
	{
		public const string CStr_StrSep = ";";
		public const string CStr_AppReg = Registry.RegistryRootPath;
		public const string CStr_Software = @"Software\";
		public const string CStr_FSlash = general.CStr_FSlash;
	}

	public static class ApplyLayout
	{
		public const string CRLF = "\r\n";
		public const string CRLFSpace = CRLF + " ";
	}
}
