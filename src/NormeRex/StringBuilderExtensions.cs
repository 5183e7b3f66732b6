using System.Collections.Generic;
using System.Text;

namespace NormeRex;

/// <summary>
/// Appends a sequence of texts one after another.
/// </summary>
public static class StringBuilderExtensions
{
    public static StringBuilder AppendMany(this StringBuilder builder, IEnumerable<string> values)
    {
        foreach (var value in values)
        {
            builder.Append(value);
        }

        return builder;
    }
}
