#if AutoGen_UnhandledExceptionHandler
using System;
using System.Resources;
using System.Windows;

namespace BuildMetadata {
  static class BuildInfo {
    public static readonly DateTime BuildDate = new DateTime(2024,6,27);
  }

  class AssemblyInfoAttribute : Attribute {
    public AssemblyInfoAttribute(string str){}
  }
}

#endif
