using System;
using System.Collections.Generic;

namespace Ixsato.EVVETIA.Common4VLT.Utilities
{
  /// <summary>
  /// Protocol Writer
  /// </summary>
  /// <remarks>
  /// * on:      C:\Users\Public\Documents\IxsatoSystems\AXXX
  /// * default: ProtocolWriter_&lt;date&gt;.protocol
  /// </remarks>
  public class ProtocolWriter
  {
    #region Constructors

    /// <summary>
    /// protocol writer constructor
    /// </summary>
    /// <param name="callingAssembly">The calling assembly (where this ProtocolWriter is called from)</param>
    public ProtocolWriter(System.Reflection.Assembly callingAssembly = null)
    {
      this.ProtocolOn = true;
      this.FileName = this.GetType().Name;

      if (null == callingAssembly)
      {
        callingAssembly = System.Reflection.Assembly.GetCallingAssembly();
      }

      this.m_assy = callingAssembly;
    }

    #endregion Constructors

    #region Properties

    // must by saved since the getter may used
    private bool m_protocolOn;

    /// <summary>
    /// Gets or sets the protocol on.
    /// </summary>
    public bool ProtocolOn
    {
      get => this.m_protocolOn;
      set => this.m_protocolOn = value;
    }

    // must by saved since the getter may used
    private System.Reflection.Assembly m_assy;

    /// <summary>
    /// Gets the calling executing assembly.
    /// </summary>
    internal System.Reflection.Assembly GetSourceAssembly()
    {
      return this.m_assy;
    }

    // must by saved since the getter may used
    private string m_subfolder;

    /// <summary>
    /// Gets or sets the sub folder for the protocol outputs
    /// </summary>
    public string SubFolder
    {
      get => this.m_subfolder;
      set => this.m_subfolder = value;
    }

    // must by saved since the getter may used
    private string m_fileName;

    /// <summary>
    /// Gets or sets the filename
    /// </summary>
    public string FileName
    {
      get => this.m_fileName;
      set => this.m_fileName = value;
    }

    // must by saved since the getter may used
    private string m_fileExtension = "protocol";

    /// <summary>
    /// Gets or sets the file extension
    /// </summary>
    public string FileExtension
    {
      get => this.m_fileExtension;
      set => this.m_fileExtension = value;
    }

    // must by saved since the getter may used
    private bool m_useDate = true;

    /// <summary>
    /// Get or set the use date in the full file name flag (makes folder cleaning task harder)
    /// </summary>
    public bool UseDateForFullFileName
    {
      get => this.m_useDate;
      set => this.m_useDate = value;
    }

    /// <summary>
    /// Gets the full name of the file.
    /// </summary>
    /// <exception cref="System.Exception"></exception>
    public string FullFileName
    {
      get
      {
        // avoid logging assembly names like: Autodesk.Connectivity.JobProcessor.Service.exe
        string sPluginAssmembly = System.IO.Path.GetFileNameWithoutExtension(this.GetSourceAssembly().Location);

        List<string> directories = new List<string>()
        {
          Environment.GetFolderPath(Environment.SpecialFolder.CommonDocuments),
          "IxsatoSystems",
          sPluginAssmembly.Replace(Constants.DOT, Constants.DASH)
        };

        if (!string.IsNullOrEmpty(this.SubFolder))
          directories.Add(SubFolder);

        // append the file name at the end of the folder(s)
        directories.Add($"{(this.UseDateForFullFileName ? $"{this.FileName}_{DateTime.Now:yyyy-MM-dd}.{this.FileExtension}" : $"{this.FileName}.{this.FileExtension}")}");

        string fullFileName = System.IO.Path.Combine(directories.ToArray());

        string msg;
        if (!Filer.FileFolderAvailable(fullFileName, out msg))
        {
          throw new System.Exception(msg);
        }

        return fullFileName;
      }
    }

    #endregion Properties

    #region Functions

    /// <summary>
    /// Write protocol msg.
    /// </summary>
    /// <param name="message">The msg.</param>
    public void Msg(string message)
    {
      if (!this.ProtocolOn)
      {
        return;
      }

      string mesg = $"{message}{Constants.CRLF}";

      System.IO.File.AppendAllText(this.FullFileName, mesg);
    }

    /// <summary>
    /// Write protocol msg.
    /// </summary>
    /// <param name="messages">The messages to a single file lines.</param>
    public void Msg(IEnumerable<string> messages)
    {
      if (!this.ProtocolOn)
      {
        return;
      }

      string msg = String.Join(Constants.CRLF, messages);
      this.Msg(msg);
    }

    #endregion Functions
  }
}
