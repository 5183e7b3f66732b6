using System.Runtime.CompilerServices;
namespace A { static class BuildInfo { public static readonly System.DateTime BuildDate=new System. DateTime(2024, 6 , 27); } } namespace A { class AssemblyInfoAttribute: System. Attribute { public AssemblyInfoAttribute (string str){} } }
