namespace NormeRex.Tests
{
    using System;
    using System.IO;
    using System.Reflection;
    using Xunit;

    /// <summary>
    /// The security context menu's start (its own Main, CastHelpers.FileOperationTool, internal to its exe): the name
    /// a duplicate is first offered under. Its other paths show WPF message boxes and dialogs, which do not run here.
    /// </summary>
    public class SecurityContextMenuTests : IDisposable
    {
        private readonly string folder = Path.Combine(Path.GetTempPath(), "SecurityContextMenu-" + Guid.NewGuid().ToString("N"));

        public SecurityContextMenuTests()
        {
            Directory.CreateDirectory(folder);
        }

        public void Dispose()
        {
            Directory.Delete(folder, true);
        }

        private static string GetUniqueFileName(string filePath)
        {
            var tool = Assembly.Load("NormeRex.Desktop.Security.ContextMenu").GetType("CastHelpers.FileOperationTool", true);
            return (string)tool.GetMethod("GetUniqueFileName", BindingFlags.Public | BindingFlags.Static).Invoke(null, new object[] { filePath });
        }

        [Fact]
        public void DuplicateIsOfferedTheFirstCopyNameNotTaken()
        {
            var source = Path.Combine(folder, "plate.xml");
            File.WriteAllText(source, "<Plate/>");
            Assert.Equal(Path.Combine(folder, "Copy of plate.xml"), GetUniqueFileName(source));

            File.WriteAllText(Path.Combine(folder, "Copy of plate.xml"), "<Plate/>");
            File.WriteAllText(Path.Combine(folder, "Copy (1) of plate.xml"), "<Plate/>");
            Assert.Equal(Path.Combine(folder, "Copy (2) of plate.xml"), GetUniqueFileName(source));
        }
    }
}
