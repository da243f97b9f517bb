namespace SELVARIA {
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "4.0.0.0")]
    internal class CommonAccessCardResources {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal CommonAccessCardResources() {
        }
        
        /// <summary>
        ///   Returns the cached ResourceManager instance used by this class.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("AG.CommonAccessCardResources", typeof(CommonAccessCardResources).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }
        
        /// <summary>
        ///   Overrides the current thread's CurrentUICulture property for all
        ///   resource lookups using this strongly typed resource class.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }
        
        internal static string CacPDF417_TextData_Dependent_v1 {
            get {
                return ResourceManager.GetString("CacPDF417_TextData_Dependent_v1", resourceCulture);
            }
        }
        
        internal static string CacPDF417_TextData_Dependent_v2 {
            get {
                return ResourceManager.GetString("CacPDF417_TextData_Dependent_v2", resourceCulture);
            }
        }
        
        internal static string CacPDF417_TextData_Dependent_v3 {
            get {
                return ResourceManager.GetString("CacPDF417_TextData_Dependent_v3", resourceCulture);
            }
        }
        
        internal static string CacPDF417_TextData_Sponsor_V1 {
            get {
                return ResourceManager.GetString("CacPDF417_TextData_Sponsor_V1", resourceCulture);
            }
        }
        
        internal static string CacPDF417_TextData_Sponsor_V2 {
            get {
                return ResourceManager.GetString("CacPDF417_TextData_Sponsor_V2", resourceCulture);
            }
        }
        
        internal static string CacPDF417_TextData_Sponsor_V3 {
            get {
                return ResourceManager.GetString("CacPDF417_TextData_Sponsor_V3", resourceCulture);
            }
        }
        
        internal static string ISO3166codes {
            get {
                return ResourceManager.GetString("ISO3166codes", resourceCulture);
            }
        }
    }
}
