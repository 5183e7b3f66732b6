/*
 * Sets LaunchOptions.StartService to true when the "/start" flag is parsed, and passes
 * StartService to the base class's flag builder when serializing.
 */
using NormeRex.CommandLine;

namespace FolderPoll
{
   internal class StartArgumentParser :
      FlagParserBase<LaunchOptions>,
      IHaveInterfaceKey,
      IArgumentSerializer<LaunchOptions>
   {
      protected override string Key => "/start";

      protected override void FlagParameter(LaunchOptions parameters)
      {
         parameters.StartService = true;
      }

      public string Serialize(LaunchOptions model)
      {
         return BuildFlagArgument(model.StartService);
      }
   }
}
