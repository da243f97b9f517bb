namespace SELVARIA.Shared.SerialPort
{
    using System.Diagnostics;
    using System.Globalization;
    using System.Resources;
    using System.Runtime.CompilerServices;


    [DebuggerNonUserCode]
    [CompilerGenerated]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "4.0.0.0")]
    internal class SerialPortResources {
        private static ResourceManager resourceMan;
        private static CultureInfo resourceCulture;

        internal SerialPortResources() {
        }

        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    ResourceManager temp = new ResourceManager("AG.Shared.SerialPort.SerialPortResources", typeof(SerialPortResources).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }

        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }

        internal static string PortNotOpen {
            get {
                return ResourceManager.GetString("PortNotOpen", resourceCulture);
            }
        }
    }
}
