using System.Collections.Generic;
using System.Linq;

namespace NormeRex.CommandLine
{
	public abstract class ArgumentsOperations<TModel>
		where TModel : class
	{
		protected abstract IEnumerable<IArgumentParser<TModel>> Parsers { get; }

		protected ArgumentsOperations()
		{
		}

		/// <summary>
		/// Parses command line args, setting appropriate properties in the model.
		/// </summary>
		/// <param name="cmdArgs">The command line arguments.</param>
		/// <param name="targetModel">The target data set.</param>
		public void PopulateModel(string[] cmdArgs, TModel targetModel)
		{
			// Parsers are tried in ascending Position order and only the first match handles an
			// argument; unmatched arguments are ignored.
			var parsers = Parsers.OrderBy(a => a.Position).ToArray();
			for(var i = 0; i < cmdArgs.Length; ++i)
			{
				var argument = cmdArgs[i];
				parsers.FirstOrDefault(a => a.IsMatch(argument, i))?.Parse(argument, targetModel);
			}
		}

		/// <summary>
		/// Serializes the specified model.
		/// </summary>
		/// <param name="model">The model.</param>
		/// <returns></returns>
		public string Serialize(TModel model)
		{
			var parsers = Parsers.OrderBy(a => a.Position);
			var sl = parsers.OfType<IArgumentSerializer<TModel>>().ToArray();
			// Serializers whose result is null or empty are left out, so unset options add no
			// extra spaces.
			var serializedArgs = sl.Select(a => a.Serialize(model)).Where(a => !string.IsNullOrEmpty(a));
			return string.Join(" ", serializedArgs);
		}
	}
}
