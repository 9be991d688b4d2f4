// TEMPORARY: declarations so the build reaches member binding; replaced by the internal-gaps work.
namespace Ixsato.EVVETIA.Common4VLT.ConfigControls
{
    public class CategoryRule { }
    public class ComboValue { }
    public class BaseConfigControl : System.Windows.Forms.UserControl { public virtual void UpdateValuesBySaveConfig() { } public virtual object GetValues() => null; }
}
