/*
 * Hands the parsers for /add:, /noappwin and /start to the ArgumentsOperations base through
 * Parsers.
 */
using NormeRex.CommandLine;

using System.Collections.Generic;

namespace FolderPoll
{
   internal class LaunchArgumentsParser :
      ArgumentsOperations<LaunchOptions>
   {
      private readonly IEnumerable<IArgumentParser<LaunchOptions>> _parsers;

      public LaunchArgumentsParser()
      {
         // Built once per instance, so every Parsers read returns this same array.
         _parsers = new IArgumentParser<LaunchOptions>[]
            {
               new AddPathArgumentParser(),
               new NoAppWinArgumentParser(),
               new StartArgumentParser()
            };
      }

      protected override IEnumerable<IArgumentParser<LaunchOptions>>
         Parsers => _parsers;
   }
}
