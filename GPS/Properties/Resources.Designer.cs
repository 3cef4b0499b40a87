namespace GPS.Properties {
    
    
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "4.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    internal class Resources {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    resourceMan = new global::System.Resources.ResourceManager("GPS.Properties.Resources", typeof(Resources).Assembly);
                }
                return resourceMan;
            }
        }
        
        internal static byte[] AP_V1_001_126_单GPS_完整语音版_U盘只读 {
            get {
                return ((byte[])(ResourceManager.GetObject("AP_V1_001_126_单GPS_完整语音版_U盘只读")));
            }
        }
        
        internal static byte[] _16K_维语805 {
            get {
                return ((byte[])(ResourceManager.GetObject("_16K_维语805")));
            }
        }
        
        internal static byte[] 俄罗斯更改数据类型 {
            get {
                return ((byte[])(ResourceManager.GetObject("俄罗斯更改数据类型")));
            }
        }
    }
}
