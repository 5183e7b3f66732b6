using System.IO;
using System.Text;

namespace NormeRex.Data.Persistence
{
    /// <summary>
    /// UTF-8 String writer.
    /// </summary>
    /// <seealso cref="System.IO.StringWriter" />
    public class Utf8StringWriter : StringWriter
    {
        /// <summary>
        /// Gets the Encoding in which the output is written.
        /// </summary>
        public override Encoding Encoding => Encoding.UTF8;
    }
}
