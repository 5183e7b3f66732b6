/*
 * Builds a pair of output paths in one directory with one base name, a PNG bitmap and an EMF
 * vector file. Instances come only from Generate and cannot change after creation.
 */
using System.IO;

namespace NormeRex.LayoutRendering
{
    public class LayoutImagePaths
    {
        private readonly string _bitmapPath;
        private readonly string _vectorPath;

        private LayoutImagePaths(string bitmapPath, string vectorPath)
        {
            _bitmapPath = bitmapPath;
            _vectorPath = vectorPath;
        }

        public string BitmapPath
        {
            get { return _bitmapPath; }
        }

        public string VectorPath
        {
            get { return _vectorPath; }
        }

        public static LayoutImagePaths Generate(string targetDir, string fileName)
        {
            // For example, directory "out" and name "plate1" give "plate1.png" and "plate1.emf"
            // under "out".
            string bitmapFilePath = Path.Combine(targetDir, fileName + ".png");
            string vectorFilePath = Path.Combine(targetDir, fileName + ".emf");

            return new LayoutImagePaths(bitmapFilePath, vectorFilePath);
        }
    }
}
