/*
 * Supplies two fixed background colours, light yellow for warnings and light pink for errors, as
 * read-only static properties so every form uses the same values.
 */
using System.Drawing;

namespace Ixsato.EVVETIA.Common4VLT.Forms
{
    public class ColorStandard
    {
        private static readonly Color _Background_Warning = Color.LightYellow;
        private static readonly Color _Background_Error = Color.LightPink;

        public static Color Background_Warning
        {
            get
            {
                return _Background_Warning;
            }
        }

        public static Color Background_Error
        {
            get
            {
                return _Background_Error;
            }
        }
    }
}
