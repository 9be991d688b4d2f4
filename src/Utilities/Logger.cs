using System;
using System.Collections.Generic;
using System.Diagnostics;

namespace Ixsato.EVVETIA.Common4VLT.Utilities
{
  /// <summary>
  /// Basic file based Logger class with all the necessary functions.
  /// log dir: C:\Users\Public\Documents\IxsatoSystems\AXXX\Logs
  /// </summary>
  public class Logger
  {
    #region Constants

    private const string DATEFORMAT = "yyyy-MM-dd HH:mm:ss,fff";

    #endregion Constants

    #region Fields

    private TraceLevel m_loggingLevel;

    private System.Reflection.Assembly m_assy;
    private string m_subfolderName;

    private String m_fullFileName;

    #endregion Fields

    #region Constructors

    /// <summary>
    /// Constructor of the Logger class
    /// </summary>
    /// <param name="assy">the calling assembly (where this Logger is constructed); set to null to use the IxsatoEVVETIA</param>
    /// <param name="logingLevel">level of tracing, default: TraceLevel.Warning</param>
    /// <param name="writeStartInfo">Log startup info: production name and version with exe file path</param>
    /// <param name="subfolderName">if the calling assebly is not the expected because of tests, we may change the log folder name</param>
    public Logger(System.Reflection.Assembly assy, TraceLevel logingLevel = TraceLevel.Warning, bool writeStartInfo = true, string subfolderName = null)
    {
      this.m_assy = null == assy ? System.Reflection.Assembly.GetExecutingAssembly() : assy;
      this.LoggingLevel = logingLevel;
      this.m_subfolderName = subfolderName;

      this.SetFullFileName();

      string msg;
      if (!Filer.FileFolderAvailable(this.FullFileName, out msg))
      {
        throw new System.Exception(msg);
      }

      if (writeStartInfo)
      {
        this.SetStartInfo(this.m_assy);
      }
    }

    /// <summary>
    /// Write log start information: Assembly name and version, OS and machine information
    /// </summary>
    /// <param name="assy">the entry assembly or context of the application</param>
    private void SetStartInfo(System.Reflection.Assembly assy)
    {
      this.Log($"{assy.GetName().Name} {assy.GetName().Version} on '{System.Environment.MachineName}' - {System.Environment.OSVersion.VersionString}", TraceLevel.Info);
    }

    #endregion Constructors

    #region Properties

    /// <summary>
    /// Get the actual logging level
    /// </summary>
    public TraceLevel LoggingLevel
    {
      get => this.m_loggingLevel;
      set => this.m_loggingLevel = value;
    }

    /// <summary>
    /// Get the actual log file name
    /// </summary>
    public string FullFileName
    {
      get => this.m_fullFileName;
    }

    /// <summary>
    /// Set the actual log file name
    /// </summary>
    /// <param name="value">the full log file name</param>
    private void SetLogFilePath(string value)
    {
      this.m_fullFileName = value;
    }

    #endregion Properties

    #region Functions

    /// <summary>
    /// Set the default file name for the log outputs in the public documents folder, like:
    /// * 2024-11-15_17-12-01-MoveWithDependencies.log
    /// </summary>
    private void SetFullFileName()
    {
      // avoid logging assembly names like: Autodesk.Connectivity.JobProcessor.Service.exe
      string sPluginAssmembly = System.IO.Path.GetFileNameWithoutExtension(this.m_assy.Location).Replace(Constants.DOT, Constants.DASH);

      if (!string.IsNullOrWhiteSpace(this.m_subfolderName))
        sPluginAssmembly = this.m_subfolderName;

      string sCallerAssy = System.IO.Path.GetFileNameWithoutExtension((System.Reflection.Assembly.GetEntryAssembly() ?? this.m_assy).Location).Replace(Constants.DOT, Constants.DASH);

      string sCallerAppAdditionalName = string.Empty;

      if (sCallerAssy.ToLower().Contains("vaultbrowser"))
      {
        sCallerAppAdditionalName = "-VltBrws";
      }
      else if (sCallerAssy.ToLower().Contains("connectivity-explorer"))
      {
        sCallerAppAdditionalName = "-AutoExpl";
      }
      else if (!sPluginAssmembly.Equals(sCallerAssy))
      {
        // did not match the plugin, so it is something else:
        sCallerAppAdditionalName = Constants.DASH + System.IO.Path.GetFileNameWithoutExtension(sCallerAssy);
      }

      List<string> directories = new List<string>()
      {
        System.Environment.GetFolderPath(Environment.SpecialFolder.CommonDocuments),
        "IxsatoSystems",
        sPluginAssmembly,
        "Logs",
        $"{System.DateTime.Now.ToString("yyyy-MM-dd_HH-mm-ss")}{Constants.DASH}{sPluginAssmembly}{sCallerAppAdditionalName}.log"
      };

      this.SetLogFilePath(System.IO.Path.Combine(directories.ToArray()));
    }

    /// <summary>
    /// This is the most basic function for writing the content variable to the log or file or wherever.
    /// </summary>
    /// <param name="msg">the message to write</param>
    /// <param name="logingLevel">the trace level for the message</param>
    /// <return>the message</return>
    public string Log(string msg, TraceLevel logingLevel = TraceLevel.Error)
    {
      // first check that the message is appropriate to the actual logging level
      if (TraceLevel.Off == this.LoggingLevel || logingLevel > this.LoggingLevel)
        return msg;

      try
      {
        System.Text.StringBuilder sb = new System.Text.StringBuilder(Constants.CRLF);

        sb.Append(System.DateTime.Now.ToString(DATEFORMAT));
        sb.Append($" [{logingLevel}] - {msg}");

        System.IO.File.AppendAllText(this.FullFileName, sb.ToString());
      }
      catch (System.Exception ex)
      {
        System.Diagnostics.Trace.WriteLine($"{System.DateTime.Now.ToString(DATEFORMAT)} [{TraceLevel.Error}] - Error when trying to log following message because of ({ex.Message}): {msg}");
      }

      return msg;
    }

    /// <summary>
    /// Write an exception message with certain format and TraceLevel Error
    /// </summary>
    /// <param name="currentMethod">instance of System.Reflection.MethodBase that describes the method the exception occured</param>
    /// <param name="ex">the exeption</param>
    public string Log(System.Reflection.MethodBase currentMethod, System.Exception ex, string stage = null)
    {
      System.Text.StringBuilder sb = new System.Text.StringBuilder(currentMethod.DeclaringType.FullName);

      sb.Append(Constants.DOT + currentMethod.Name);

      if (!string.IsNullOrWhiteSpace(stage))
      {
        sb.Append(Constants.DASH + stage);
      }

      sb.Append(" - ");

      sb.Append(ex.Message);

      return this.Log(sb.ToString(), TraceLevel.Error);
    }

    #endregion Functions
  }
}
