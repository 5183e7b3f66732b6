/*
 * Maps the "/add:" argument onto LaunchOptions.SnippetPath when parsing, and turns SnippetPath
 * back into argument text through the base class's builder when serializing.
 */
using NormeRex.CommandLine;

namespace FolderPoll
{
   internal class AddPathArgumentParser :
      StringValueParserBase<LaunchOptions>,
      IHaveInterfaceKey,
      IArgumentSerializer<LaunchOptions>
   {
      protected override string Key => "/add:";

      protected override void ParseValue(
         string value,
         LaunchOptions parameters)
      {
         parameters.SnippetPath = value;
      }

      public string Serialize(LaunchOptions model)
      {
         return BuildArgumentIfNonEmptyValue(model.SnippetPath);
      }
   }
}
