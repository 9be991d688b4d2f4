using System.Diagnostics;
using System.Drawing;
using System.Reflection;
using System.Windows.Forms;

namespace Ixsato.EVVETIA.Common4VLT.ConfigControls
{
	/// <summary>
	/// Base of the settings pages: SystemName is the option's key name, DisplayName its text.
	/// A page fills itself from its config in UpdateValuesBySaveConfig and returns a new config
	/// from GetValues.
	/// </summary>
	public abstract class BaseConfigControl : UserControl
	{
		protected const int MinHeightRow = 22;

		public string SystemName { get; set; }

		public string DisplayName { get; set; }

		public abstract void UpdateValuesBySaveConfig();

		public abstract object GetValues();

		protected int GetRowHeight() => MinHeightRow;

		/// <summary>Background of ticked rows.</summary>
		protected Color AlternateColor() => Color.Honeydew;

		protected Color DataGridRowCheckedColor() => AlternateColor();

		/// <summary>Index of the first selected row, or -1 when no row is selected.</summary>
		protected static int GetSelectedIndex(DataGridView dgv) => dgv.SelectedRows.Count > 0 ? dgv.SelectedRows[0].Index : -1;

		/// <summary>Shows the hand cursor over rows and the normal cursor elsewhere.</summary>
		protected static void ShowRowHandCursorOrNormal(DataGridView dgv, MouseEventArgs e)
		{
			dgv.Cursor = dgv.HitTest(e.X, e.Y).RowIndex >= 0 ? Cursors.Hand : Cursors.Default;
		}

		/// <summary>A click beside the rows clears the selection.</summary>
		protected static void ClearSelectionOnMouseDownBesideRows(DataGridView dgv, MouseEventArgs e)
		{
			if (dgv.HitTest(e.X, e.Y).RowIndex < 0)
			{ dgv.ClearSelection(); }
		}

		/// <summary>
		/// True when the selected row can move by direction (-1 up, 1 down); the row is then moved
		/// in the grid and stays selected, so the caller only reorders its list.
		/// </summary>
		protected static bool IsDirectionValid(DataGridView dgv, int direction)
		{
			int index = GetSelectedIndex(dgv);
			int target = index + direction;
			if (index < 0 || target < 0 || target >= dgv.Rows.Count)
			{ return false; }

			DataGridViewRow row = dgv.Rows[index];
			dgv.Rows.RemoveAt(index);
			dgv.Rows.Insert(target, row);
			dgv.ClearSelection();
			row.Selected = true;
			return true;
		}

		protected static void LogError(string message, MethodBase method)
		{
			Trace.TraceError($"{method?.DeclaringType?.Name}.{method?.Name}: {message}");
		}

		protected void ShowErrorMsgInApp(string message, MethodBase method)
		{
			LogError(message, method);
			MessageBox.Show(this, message, $"{DisplayName}: {method?.Name}", MessageBoxButtons.OK, MessageBoxIcon.Error);
		}
	}
}
