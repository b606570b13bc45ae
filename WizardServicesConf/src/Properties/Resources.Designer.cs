namespace WizardServicesConf.Properties {
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "2.0.0.0")]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    internal class Resources {
        
        private static global::System.Resources.ResourceManager resourceMan;

        private static global::System.Globalization.CultureInfo resourceCulture;

        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal Resources() {
        }

        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("WizardServicesConf.Properties.Resources", typeof(Resources).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }

        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }

        internal static string strErrorMsg1 {
            get {
                return ResourceManager.GetString("strErrorMsg1", resourceCulture);
            }
        }

        internal static string strErrorMsg2 {
            get {
                return ResourceManager.GetString("strErrorMsg2", resourceCulture);
            }
        }

        internal static string strErrorMsg5 {
            get {
                return ResourceManager.GetString("strErrorMsg5", resourceCulture);
            }
        }

        internal static string strErrorMsg6 {
            get {
                return ResourceManager.GetString("strErrorMsg6", resourceCulture);
            }
        }

        internal static string strFilterHtmlFiles {
            get {
                return ResourceManager.GetString("strFilterHtmlFiles", resourceCulture);
            }
        }

        internal static string strFilterTextFiles {
            get {
                return ResourceManager.GetString("strFilterTextFiles", resourceCulture);
            }
        }

        internal static string strMsgCaption10 {
            get {
                return ResourceManager.GetString("strMsgCaption10", resourceCulture);
            }
        }

        internal static string strMsgCaption2 {
            get {
                return ResourceManager.GetString("strMsgCaption2", resourceCulture);
            }
        }

        internal static string strMsgCaption3 {
            get {
                return ResourceManager.GetString("strMsgCaption3", resourceCulture);
            }
        }

        internal static string strMsgCaption4 {
            get {
                return ResourceManager.GetString("strMsgCaption4", resourceCulture);
            }
        }

        internal static string strMsgCaption5 {
            get {
                return ResourceManager.GetString("strMsgCaption5", resourceCulture);
            }
        }

        internal static string strMsgCaption6 {
            get {
                return ResourceManager.GetString("strMsgCaption6", resourceCulture);
            }
        }

        internal static string strMsgCaption7 {
            get {
                return ResourceManager.GetString("strMsgCaption7", resourceCulture);
            }
        }

        internal static string strMsgCaption8 {
            get {
                return ResourceManager.GetString("strMsgCaption8", resourceCulture);
            }
        }

        internal static string strMsgCaption9 {
            get {
                return ResourceManager.GetString("strMsgCaption9", resourceCulture);
            }
        }

        internal static string strMsgConnection1 {
            get {
                return ResourceManager.GetString("strMsgConnection1", resourceCulture);
            }
        }

        internal static string strMsgConnection2 {
            get {
                return ResourceManager.GetString("strMsgConnection2", resourceCulture);
            }
        }

        internal static string strMsgConnection3 {
            get {
                return ResourceManager.GetString("strMsgConnection3", resourceCulture);
            }
        }

        internal static string strMsgConnection4 {
            get {
                return ResourceManager.GetString("strMsgConnection4", resourceCulture);
            }
        }

        internal static string strMsgStatus1 {
            get {
                return ResourceManager.GetString("strMsgStatus1", resourceCulture);
            }
        }

        internal static string strMsgStatus2 {
            get {
                return ResourceManager.GetString("strMsgStatus2", resourceCulture);
            }
        }

        internal static string strMsgStatus3 {
            get {
                return ResourceManager.GetString("strMsgStatus3", resourceCulture);
            }
        }
    }
}
