namespace NormeRex.Desktop.LayoutEditor.Control.Properties
{
    
    
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.VisualStudio.Editors.SettingsDesigner.SettingsSingleFileGenerator", "15.9.0.0")]
    internal sealed class Settings : global::System.Configuration.ApplicationSettingsBase {
        
        private static Settings defaultInstance =
            global::Core.SettingsAccessor.AsSettings(global::System.Configuration.ApplicationSettingsBase.Synchronized(new Settings()));

        public Settings() {}
        
        public static Settings Default => defaultInstance;

        // The colour of a layout well whose sample type is not among the layout's (PlateCanvas reads it)
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("#FFFFFFFF")]
        public string LayoutDefaultColour => (string)this["LayoutDefaultColour"];
    }
}
