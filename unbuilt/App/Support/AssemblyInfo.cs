using System;    
namespace App.Support {
    static class BuildInfo {
        public static readonly DateTime BuildDate = new DateTime(2024, 6, 27);
    }    
    class AssemblyInfoAttribute:Attribute {
        public AssemblyInfoAttribute(String str) {}
    }
}
