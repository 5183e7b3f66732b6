using System;

namespace NormeRex.Common.Desktop.Configuration
{
    public partial class AdminData
    {
        /// <summary>
        /// A data root folder is named by a path that is not empty; anything else is refused before any folder is made.
        /// </summary>
        private static void ValidateDataRootPath(string rootPath)
        {
            if (string.IsNullOrWhiteSpace(rootPath))
                throw new ArgumentException("The data root folder path is empty.", nameof(rootPath));
        }
    }
}
