namespace UiResources
{
    using System.Reflection;
    
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "17.0.0.0")]
    [System.Diagnostics.DebuggerNonUserCodeAttribute()]
    internal class LocalizedResources
    {
        private static System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        internal LocalizedResources()
        {
        }
        
        /// <summary>
        ///   Vrací mezipaměti ResourceManager používané touto třídou.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Resources.ResourceManager ResourceSource
        {
            get
            {
                if (object.ReferenceEquals(resourceMan, null))
                {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("", typeof(LocalizedResources).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Globalization.CultureInfo Culture
        {
            get
            {
                return resourceCulture;
            }
            set
            {
                resourceCulture = value;
            }
        }
        internal static System.Drawing.Icon GetIcon()
        {
            return ((System.Drawing.Icon)(ResourceSource.GetObject("Icon1", resourceCulture)));
        }
        internal static System.Drawing.Bitmap GetPropertiesImage()
        {
            return ((System.Drawing.Bitmap)(ResourceSource.GetObject("images-properties", resourceCulture)));
        }
        internal static System.Drawing.Bitmap GetEmailIcon()
        {
            return ((System.Drawing.Bitmap)(ResourceSource.GetObject("p-td-icon_email", resourceCulture)));
        }
        internal static System.Drawing.Bitmap GetFileIcon()
        {
            return ((System.Drawing.Bitmap)(ResourceSource.GetObject("p-td-icon_file", resourceCulture)));
        }
        internal static System.Drawing.Bitmap GetLinkIcon()
        {
            return ((System.Drawing.Bitmap)(ResourceSource.GetObject("p-td-icon_link", resourceCulture)));
        }
        internal static System.Drawing.Bitmap GetNewEmailIcon()
        {
            return ((System.Drawing.Bitmap)(ResourceSource.GetObject("p-td-icon_new_email", resourceCulture)));
        }
        internal static System.Drawing.Bitmap GetPrintIcon()
        {
            return ((System.Drawing.Bitmap)(ResourceSource.GetObject("p-td-icon_print", resourceCulture)));
        }
        internal static System.Drawing.Bitmap GetUploadIcon()
        {
            return ((System.Drawing.Bitmap)(ResourceSource.GetObject("p-td-icon_upload", resourceCulture)));
        }
        internal static System.Drawing.Bitmap GetToolsImage()
        {
            return ((System.Drawing.Bitmap)(ResourceSource.GetObject("tools", resourceCulture)));
        }
        internal static string GetString()
        {
            return ResourceSource.GetString("any", resourceCulture);
        }
    }
}
