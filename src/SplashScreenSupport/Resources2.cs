/*
 * Gives lazily created access to the resource set
 * NormeRex.Desktop.Controls.SplashScreen.Properties.Resources in this assembly, with a settable
 * culture.
 */
namespace SplashScreenSupport {
using global::System.ComponentModel;
using global::System;
using global::System.Diagnostics;
using global::System.Resources;
using global::System.Globalization;
[global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
[global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "4.0.0.0")]
internal class Resources2 {
private static global::System.Resources.ResourceManager resourceMan;

internal Resources2() {}

[global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
internal static global::System.Resources.ResourceManager ResourceManager { get {
   if (resourceMan == null)
   {
      // The manager is built on first read and reused by every later read.
      resourceMan = new global::System.Resources.ResourceManager("NormeRex.Desktop.Controls.SplashScreen.Properties.Resources", typeof(Resources2).Assembly);
   }
   return resourceMan;
} }

private static global::System.Globalization.CultureInfo resourceCulture;

[global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
internal static global::System.Globalization.CultureInfo Culture { get {
return resourceCulture;
} set {
   resourceCulture = value;
}

}

} // Resources2
} // global::SplashScreenSupport
