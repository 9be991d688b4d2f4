using System.Reflection;
using Microsoft.Win32;

namespace Ixsato.EVVETIA.Common4VLT.Utilities
{
  #region Registry

  /// <summary>
  /// Basic registry helper class providing access to 'HKEY_CURRENT_USER / Software' for settings.
  /// </summary>
  /// <remarks>
  /// Please note the x32/92-on-x64-dillema: [HKEY_LOCAL_MACHINE\SOFTWARE\Wow6432Node\IxsatoSystems\SRS]
  /// </remarks>
  public class Registry
  {
    /// <summary>
    /// Gets the base of our tool specific registry entries.
    /// </summary>
    public const string RegistryRootPath = @"Software\IxsatoSystems\";

    /// <summary>
    /// Sets the user setting.
    /// </summary>
    /// <param name="sOptionalSectionName">if handled as a regsitry folder (null: Settings)</param>
    /// <param name="sKeyName">if handled as a specific registry value</param>
    /// <param name="sValue">new value</param>
    public static void SetUserSetting(
        string sOptionalSectionName,
        string sKeyName,
        string sValue)
    {
      if (string.IsNullOrEmpty(sOptionalSectionName))
        sOptionalSectionName = "Settings";

      string sKeyPath = RegistryRootPath + Assembly.GetCallingAssembly().GetName().Name + @"\" + sOptionalSectionName;
      using (RegistryKey key = Microsoft.Win32.Registry.CurrentUser.CreateSubKey(sKeyPath))
        key.SetValue(sKeyName, sValue);
    }

    /// <summary>
    /// Deleting the specified user setting.
    /// </summary>
    /// <param name="sOptionalSectionName">if handled as a registry folder</param>
    /// <param name="sKeyName">if handled as a specific registry value</param>
    public static void DeleteUserSetting(string sOptionalSectionName, string sKeyName)
    {
      if (string.IsNullOrEmpty(sOptionalSectionName))
        sOptionalSectionName = "Settings";

      string sKeyPath = RegistryRootPath + Assembly.GetCallingAssembly().GetName().Name + @"\" + sOptionalSectionName;
      using (RegistryKey key = Microsoft.Win32.Registry.CurrentUser.CreateSubKey(sKeyPath))
      {
        try
        {
          key.DeleteValue(sKeyName);
        }
        catch
        {
          // don't care, it is deleted anyway;
        }
      }
    }

    /// <summary>
    /// Delete the whole registry tree
    /// </summary>
    /// <param name="sOptionalSectionName">Name of the s optional section.</param>
    public static void DeleteTree(string sOptionalSectionName)
    {
      if (string.IsNullOrEmpty(sOptionalSectionName))
        sOptionalSectionName = "Settings";

      string sKeyPath = RegistryRootPath + Assembly.GetCallingAssembly().GetName().Name + @"\" + sOptionalSectionName;
      try
      {
        Microsoft.Win32.Registry.CurrentUser.DeleteSubKeyTree(sKeyPath);
      }
      catch
      {
        // don't care, it is deleted anyway;
      }
    }

    /// <summary>
    /// Read and return registry setting.
    /// </summary>
    /// <param name="sOptionalSectionName">if handled as a registry folder</param>
    /// <param name="sKeyName">if handled as a specific registry value</param>
    /// <param name="sDefaultValue">returned if the specific registry value was not found</param>
    /// <returns>registry value or default value if value does not exists</returns>
    public static string GetUserSetting(
        string sOptionalSectionName,
        string sKeyName,
        string sDefaultValue)
    {
      if (string.IsNullOrEmpty(sOptionalSectionName))
        sOptionalSectionName = "Settings";

      string sKeyPath = RegistryRootPath + Assembly.GetCallingAssembly().GetName().Name + @"\" + sOptionalSectionName;

      RegistryKey key = Microsoft.Win32.Registry.CurrentUser.OpenSubKey(sKeyPath);

      if (null == key)
      {
        sKeyPath = @"Software\Ixsato\" + Assembly.GetCallingAssembly().GetName().Name + @"\" + sOptionalSectionName;
        key = Microsoft.Win32.Registry.CurrentUser.OpenSubKey(sKeyPath);
      }

      if (null == key)
      {
        sKeyPath = @"Software\Jane Example\" + Assembly.GetCallingAssembly().GetName().Name + @"\" + sOptionalSectionName;
        key = Microsoft.Win32.Registry.CurrentUser.OpenSubKey(sKeyPath);
      }

      using (key)
        return key == null ? sDefaultValue : key.GetValue(sKeyName, sDefaultValue)?.ToString();
    }
  }
  #endregion Registry
}
