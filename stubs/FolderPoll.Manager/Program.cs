// Stand-in for Folder Poll's manager (FolderPoll.Manager.exe; another program, not in the repository): `/add:<snippet
// file>` adds the snippet's watch to the configuration beside it (FolderPoll.config), replacing the watch of the same
// folder; `/start` marks the service started; `/noappwin` and a launch without arguments open no window. Exit code 0,
// or 1 when the snippet cannot be read.
namespace FolderPoll.Manager
{
    using System;
    using System.IO;
    using System.Linq;
    using System.Xml.Linq;

    public static class Program
    {
        public static int Main(string[] args)
        {
            var configurationPath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "FolderPoll.config");
            var configuration = File.Exists(configurationPath) ? XDocument.Load(configurationPath) : new XDocument(new XElement("FolderPoll"));

            try
            {
                foreach (var snippetPath in args.Where(a => a.StartsWith("/add:")).Select(a => a.Substring(5).Trim('"')))
                {
                    var watch = XElement.Parse(File.ReadAllText(snippetPath));
                    configuration.Root.Elements("Watch").Where(w => (string)w.Attribute("Folder") == (string)watch.Attribute("Folder")).Remove();
                    configuration.Root.Add(watch);
                }
            }
            catch (Exception exception) when (exception is IOException || exception is System.Xml.XmlException)
            {
                Console.Error.WriteLine(exception.Message);
                return 1;
            }

            if (args.Contains("/start"))
                configuration.Root.SetAttributeValue("Started", true);

            configuration.Save(configurationPath);
            return 0;
        }
    }
}
