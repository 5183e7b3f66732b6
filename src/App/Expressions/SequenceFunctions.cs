/*
 * Implements the Join, Item, Head and Tail sequence functions over numeric arguments. Join formats
 * every parsed value. The other three go through Run, which treats the last number as an index and
 * passes the remaining values to a selector lambda.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using NormeRex.PlugIns.Expressions;

namespace App.Expressions
{
    internal class SequenceFunctions
    {
        private readonly IFunctionContext _context;

        public SequenceFunctions(IFunctionContext context)
        {
            _context = context;
        }

        private IFunctionContext Context => _context;

        internal string FormatJoin(string args)
        {
            var values = Context.Parser.ParseNumeric(args, "Join", 1, null);
            return Context.Formatter.Format(values);
        }

        internal string FormatItem(string args)
        {
            return Run(
                args,
                (arg, index) =>
                {
                    // The index is 1-based: for data [4, 5, 6] and index 2 the result is [5].
                    // Index 0 or past the end throws, and Run rewraps the error.
                    var result = new double[1];
                    result[0] = arg[index - 1];
                    return result;
                },
                "Item"
            );
        }

        internal string FormatHead(string args)
        {
            return Run(
                args,
                (arg, index) =>
                {
                    return arg.Take(index);
                },
                "Head"
            );
        }

        internal string FormatTail(string args)
        {
            return Run(
                args,
                (arg, index) =>
                {
                    // For data [4, 5, 6] and index 2 this skips 1 and yields [5, 6]. An index
                    // above the length makes the skip count negative, which skips nothing.
                    return arg.Skip(arg.Length - index);
                },
                "Tail"
            );
        }

        private string Run(string args, Func<double[], int, IEnumerable<double>> handler, [CallerMemberName] string function = "")
        {
            var parsedArgs = Context.Parser.ParseNumeric(args, function, 2, null);
            // At least two numbers are required. The last one is truncated to an int index (2.9
            // becomes 2) and is left out of the data.
            var data = parsedArgs.Take(parsedArgs.Count() - 1).ToArray();
            var index = (int)parsedArgs.Last();

            try
            {
                // Formatting runs inside the try, so errors raised while enumerating lazy Take or
                // Skip results are also wrapped.
                return Context.Formatter.Format(handler(data, index));
            }
            catch (Exception e)
            {
                throw new NormeRex.PlugIns.Expressions.CalculationException(function, e.Message);
            }
        }
    }
}
