/*
 * File-system helpers that look up a known shell folder through shell32, delete a file even when
 * it is read-only, replace characters not allowed in file names, and make sure a file's directory
 * exists.
 */
using System;
using System.IO;
using System.Runtime.InteropServices;

namespace Ixsato.EVVETIA.Common4VLT.Utilities
{
	public static class Filer
	{
		static Guid _downloadsFolderGuid = new Guid("374DE290-123F-4565-9164-39C4925E467B");

		[DllImport("shell32.dll", SetLastError = false, CharSet = CharSet.Auto)]
		private static extern int SHGetKnownFolderPath([MarshalAs(UnmanagedType.LPStruct)] Guid rfid, int dwFlags, IntPtr hToken, out IntPtr ppszPath);

		public static string GetDownloadsPath()
		{
			// Known-folder lookup needs Windows major version 6 or later; older systems get
			// NotSupportedException.
			if (Environment.OSVersion.Version.Major < 6) throw new NotSupportedException();
			IntPtr pathPtr = IntPtr.Zero;
			try
			{
				SHGetKnownFolderPath(
					rfid: _downloadsFolderGuid,
					dwFlags: 0,
					hToken: IntPtr.Zero,
					ppszPath: out pathPtr
				);
				return Marshal.PtrToStringUni(pathPtr);
			}
			finally
			{
				// The shell allocates the returned path in COM task memory, so it is freed here
				// after being copied into a managed string.
				Marshal.FreeCoTaskMem(pathPtr);
			}
		}

		public static bool DeleteFile(string sFullFileName, ref string sErr)
		{
			bool r;

			// A file that does not exist counts as deleted and returns true without touching sErr.
			if (File.Exists(sFullFileName))
			{
				try
				{
					// File.Delete refuses read-only files, so the attribute is cleared first.
					if ((File.GetAttributes(sFullFileName) & FileAttributes.ReadOnly) == FileAttributes.ReadOnly)
					{
						File.SetAttributes(sFullFileName, FileAttributes.Normal);
					}

					File.Delete(sFullFileName);

					sErr = general.CStr_Empty;
					r = true;
				}
				catch (Exception e)
				{
					sErr = e.Message;
					r = false;
				}
			}
			else
			{ r = true; }

			return r;
		}

		public static string GetFileNameWithoutInvalidPathChars(string fileName, char charToReplaceInvalidChar)
		{
			string fName = fileName;

			foreach (char c in Path.GetInvalidFileNameChars())
			{
				fName = fName.Replace(c, charToReplaceInvalidChar);
			}

			return fName;
		}

		public static bool FileFolderAvailable(string fullFileName, out string errMsg)
		{
			bool ok = true;
			errMsg = general.CStr_Empty;

			try
			{
				string pathOnly = Path.GetDirectoryName(fullFileName) + general.CStr_FSlash;
				if (!Directory.Exists(pathOnly))
				{ Directory.CreateDirectory(pathOnly); }
			}
			catch (Exception e)
			{
				ok = false;
				errMsg = e.Message;
			}

			return ok;
		}
	}
}
