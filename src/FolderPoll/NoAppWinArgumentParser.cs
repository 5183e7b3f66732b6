/*
 * Sets LaunchOptions.NoAppWin to true when the "/noappwin" flag is parsed, and serializes NoAppWin
 * back through the base class's flag builder.
 */
using NormeRex.CommandLine;

namespace FolderPoll
{
   internal class NoAppWinArgumentParser :
      FlagParserBase<LaunchOptions>,
      IHaveInterfaceKey,
      IArgumentSerializer<LaunchOptions>
   {
      protected override string Key => "/noappwin";

      protected override void FlagParameter(LaunchOptions parameters)
      {
         parameters.NoAppWin = true;
      }

      public string Serialize(LaunchOptions model)
      {
         return BuildFlagArgument(model.NoAppWin);
      }
   }
}
