/*
 * Saves, restores and resets per-user DataGridView column widths and order, saves and restores
 * form bounds, and offers a small text input dialog. Grid settings go through the Registry helper
 * under keys that start with an optional save name plus the grid's Name, so Save, Restore and
 * Reset must get the same name to reach the same entries. Form bounds go straight to
 * HKEY_CURRENT_USER under a path of o2Reg constants, application name and form Name.
 */
using System;
using System.Windows.Forms;

namespace Ixsato.EVVETIA.Common4VLT.Utilities
{
	public class Forms
	{
		public static void DataGridViewReset(DataGridView dgv)
		{ DataGridViewReset(dgv, null); }

		public static void DataGridViewReset(DataGridView dgv, string optionalSaveName)
		{
			if (optionalSaveName == null)
			{ optionalSaveName = string.Empty; }

			string regSection = optionalSaveName + dgv.Name;

			// Widths are reset only for resizable grids: saved values are deleted and fixed widths
			// of 43 and 100 applied, so the default layout shows at once.
			if (dgv.AllowUserToResizeColumns)
			{
				if (dgv.RowHeadersVisible)
				{
					Registry.DeleteUserSetting(null, regSection + "RowHeader");
					dgv.RowHeadersWidth = 43;
				}

				for (int i = 0; i < dgv.Columns.Count; i++)
				{
					string regKey = string.Format("{0}Column{1}", regSection, i);
					Registry.DeleteUserSetting(null, regKey);

					dgv.Columns[i].Width = 100;
				}
			}

			if (dgv.AllowUserToOrderColumns)
			{
				Registry.DeleteUserSetting(null, regSection + "DIndex");
				for (int i = 0; i < dgv.Columns.Count; i++)
				{ dgv.Columns[i].DisplayIndex = i; }
			}
		}

		public static void DataGridViewRestore(DataGridView dgv)
		{ DataGridViewRestore(dgv, null); }

		public static void DataGridViewRestore(DataGridView dgv, string optionalSaveName)
		{
			if (optionalSaveName == null)
			{ optionalSaveName = string.Empty; }

			string regSection = optionalSaveName + dgv.Name;

			if (dgv.AllowUserToResizeColumns)
			{
				int nVal = -1;

				if (dgv.RowHeadersVisible)
				{
					// The current width is passed as the fallback, and values that do not parse or
					// are negative are skipped, so bad entries leave the width as it is.
					if (int.TryParse(
						Registry.GetUserSetting(null, regSection + "RowHeader", dgv.RowHeadersWidth.ToString()),
						out nVal) && nVal > -1)
					{
						dgv.RowHeadersWidth = nVal;
					}
				}

				for (int i = 0; i < dgv.Columns.Count; i++)
				{
					string regKey = string.Format("{0}Column{1}", regSection, i);
					if (int.TryParse(
						Registry.GetUserSetting(null, regKey, dgv.Columns[i].Width.ToString()),
						out nVal) && nVal > -1)
					{
						dgv.Columns[i].Width = nVal;
					}
				}
			}

			if (dgv.AllowUserToOrderColumns)
			{
				string[] sID =
					Registry.GetUserSetting(null, regSection + "DIndex", general.CStr_Empty)
							.Split(new string[] { o2Reg.CStr_StrSep }, StringSplitOptions.RemoveEmptyEntries);

				// Position i in the saved list is a display slot and the number stored there is a
				// column index; indexes outside the current column count are ignored.
				for (int i = 0; i < sID.Length; i++)
				{
					int id = i;

					if (int.TryParse(sID[i], out id) &&
						id > -1 && id < dgv.Columns.Count && i < dgv.Columns.Count)
					{
						dgv.Columns[id].DisplayIndex = i;
					}
				}
			}
		}

		public static void DataGridViewSave(DataGridView dgv)
		{ DataGridViewSave(dgv, null); }

		public static void DataGridViewSave(DataGridView dgv, string optionalSaveName)
		{
			if (optionalSaveName == null)
			{ optionalSaveName = string.Empty; }

			string displayIndex = string.Empty;

			string regSection = optionalSaveName + dgv.Name;

			// Widths and order are written whatever the Allow flags say; columns 0, 1, 2 shown at
			// display indexes 2, 0, 1 save the order list 1, 2, 0.
			for (int i = 0; i < dgv.Columns.Count; i++)
			{
				string regKey = string.Format("{0}Column{1}", regSection, i);
				Registry.SetUserSetting(null, regKey, dgv.Columns[i].Width.ToString());

				foreach (DataGridViewColumn c in dgv.Columns)
				{
					if (c.DisplayIndex == i)
					{
						displayIndex = displayIndex + c.Index.ToString() + o2Reg.CStr_StrSep;
						break;
					}
				}
			}

			Registry.SetUserSetting(null, regSection + "DIndex", displayIndex);

			if (dgv.RowHeadersVisible && dgv.AllowUserToResizeColumns)
			{ Registry.SetUserSetting(null, regSection + "RowHeader", dgv.RowHeadersWidth.ToString()); }
		}

		public static void FormSave(Form mForm, string sOptionalAppRegPath = null)
		{
			int iLeft, iTop, iWidth, iHeight;

			// When minimized or maximized, RestoreBounds gives the normal-state bounds, so a later
			// restore gets a usable size.
			if (mForm.WindowState == FormWindowState.Normal)
			{
				iLeft = mForm.Left;
				iTop = mForm.Top;
				iWidth = mForm.Width;
				iHeight = mForm.Height;
			}
			else
			{
                iLeft = mForm.RestoreBounds.Left;
				iTop = mForm.RestoreBounds.Top;
				iWidth = mForm.RestoreBounds.Width;
				iHeight = mForm.RestoreBounds.Height;
			}

			// GetCallingAssembly names the assembly whose code called this method, which becomes
			// the default application segment of the key.
			if (string.IsNullOrEmpty(sOptionalAppRegPath))
            { sOptionalAppRegPath = System.Reflection.Assembly.GetCallingAssembly().GetName().Name; }

			string keyPathName = o2Reg.CStr_AppReg + sOptionalAppRegPath + o2Reg.CStr_FSlash + mForm.Name;

			using (Microsoft.Win32.RegistryKey obj = Microsoft.Win32.Registry.CurrentUser.CreateSubKey(keyPathName))
			{
				obj.SetValue("FormLeft", iLeft);
				obj.SetValue("FormTop", iTop);
				obj.SetValue("FormWidth", iWidth);
				obj.SetValue("FormHeight", iHeight);
			}
		}

		public static void FormRestore(Form mForm, string sOptionalAppRegPath = null)
		{
			// Forms not in normal state are left alone; otherwise the designed size becomes the
			// minimum, so a restored size cannot shrink the form below it.
			if (mForm.WindowState != FormWindowState.Normal)
				return;

			// change the minimum size of the form:
			mForm.MinimumSize = mForm.Size;

			if (string.IsNullOrEmpty(sOptionalAppRegPath))
            { sOptionalAppRegPath = System.Reflection.Assembly.GetCallingAssembly().GetName().Name; }
            
			string keyPathName = o2Reg.CStr_AppReg + sOptionalAppRegPath + o2Reg.CStr_FSlash + mForm.Name;

			Microsoft.Win32.RegistryKey keyApp = Microsoft.Win32.Registry.CurrentUser.OpenSubKey(keyPathName);
			// With no key under the o2Reg.CStr_AppReg path, the same segments are tried under
			// o2Reg.CStr_Software; with neither present nothing is restored.
			if (keyApp == null)
			{
				keyPathName = o2Reg.CStr_Software + sOptionalAppRegPath + o2Reg.CStr_FSlash + mForm.Name;

				keyApp = Microsoft.Win32.Registry.CurrentUser.OpenSubKey(keyPathName);
				if (keyApp == null)
				{ return; }                
			}

			int FormLeft = (int) keyApp.GetValue("FormLeft", mForm.Left);
			int FormTop = (int) keyApp.GetValue("FormTop", mForm.Top);
			int FormWidth = (int) keyApp.GetValue("FormWidth", mForm.Width);
			int FormHeight = (int) keyApp.GetValue("FormHeight", mForm.Height);
			keyApp.Close();

			// A negative saved left or top skips both position and size; size is applied only to
			// sizable borders, so fixed dialogs keep their designed size.
			if (FormLeft >= 0 && FormTop >= 0)
			{
				mForm.Location = new System.Drawing.Point(FormLeft, FormTop);
				if (mForm.FormBorderStyle == FormBorderStyle.Sizable ||
					mForm.FormBorderStyle == FormBorderStyle.SizableToolWindow
				)
				{
					mForm.Size = new System.Drawing.Size(FormWidth, FormHeight);
				}
			}
		}

		public static DialogResult InputBox(Form parentForm, string title, string promptText, ref string value)
		{
			Form form = new Form();
			if (parentForm != null)
			{ form.Font = parentForm.Font; }

			Label label = new Label();
			TextBox textBox = new TextBox();
			Button buttonOk = new Button();
			Button buttonCancel = new Button();

			form.Text = title;
			label.Text = promptText;
			textBox.Text = value;
			buttonOk.Text = "OK";
			buttonCancel.Text = "Cancel";

			buttonOk.DialogResult = DialogResult.OK;
			buttonCancel.DialogResult = DialogResult.Cancel;

			form.CancelButton = buttonCancel;

			label.SetBounds(10, 15, 372, 13);
			textBox.SetBounds(10, 40, 372, 20);
			buttonOk.SetBounds(10, 72, 90, 30);
			buttonCancel.SetBounds(20 + buttonOk.Size.Width, 72, 90, 30);

			label.AutoSize = true;
			textBox.Anchor |= AnchorStyles.Right;

			form.ClientSize = new System.Drawing.Size(396, 120);
			form.Controls.AddRange(new Control[] { label, textBox, buttonOk, buttonCancel });

			// Once the controls are added, the auto-sized label decides the width, never less than
			// 300: a label ending at 450 gives a 460-wide client area.
			form.ClientSize = new System.Drawing.Size(Math.Max(300, label.Right + 10), form.ClientSize.Height);

			form.FormBorderStyle = FormBorderStyle.FixedDialog;
			form.StartPosition = FormStartPosition.CenterScreen;
			form.MinimizeBox = false;
			form.MaximizeBox = false;
			form.AcceptButton = buttonOk;
			form.CancelButton = buttonCancel;

			DialogResult dialogResult = form.ShowDialog();
			// The edited text is written back to value whether the user chose OK or Cancel, so
			// callers must check the returned DialogResult.
			value = textBox.Text;
			form.Dispose();
			return dialogResult;
		}
	}
}
