namespace PatientManagerGUI.Properties {
    
    
    /// <summary>
    ///   Строго типизиран ресурсен клас за търсене на локализирани низове и др.
    /// </summary>
    // Този клас е генериран автоматично от StronglyTypedResourceBuilder
    // клас чрез инструмент, като ResGen или Visual Studio.
    // За добавяне или премахване на член редактирайте файла .ResX и след това
    // стартирайте отново ResGen с опцията /str или изградете отново проекта.
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "4.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    internal class Resources {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal Resources() {
        }
        
        /// <summary>
        ///   Показва кеширания ResourceManager инстанция, използвано от този клас.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("PatientManagerGUI.Properties.Resources", typeof(Resources).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }
        
        /// <summary>
        ///   Презаписва свойството CurrentUICulture на текущата
        ///   нишка за всички търсения на ресурси, които използват този строго типизиран ресурсен клас.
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
        
        /// <summary>
        ///   Търси локализиран ресурс на тип System.Drawing.Icon.
        /// </summary>
        internal static System.Drawing.Icon Noah_blue_icon_all6 {
            get {
                object obj = ResourceManager.GetObject("Noah_blue_icon_all6", resourceCulture);
                return ((System.Drawing.Icon)(obj));
            }
        }
    }
}
