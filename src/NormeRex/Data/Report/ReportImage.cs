/*
 * Holds one image in two encodings, as bitmap and vector byte arrays, along with lookup keys built
 * from the id by appending a fixed suffix.
 */
namespace NormeRex.Data.Report {
    public class ReportImage {
        readonly string _id;
        readonly string _bitmapKey;
        readonly byte[] _bitmap;
        readonly string _vectorKey;
        readonly byte[] _vector;

        public ReportImage(string id, byte[] bitmap, byte[] vector) {
            _id = id;
            _bitmap = bitmap;
            _vector = vector;
            // The keys are computed once here: for id "Logo" they are "Logo_Bitmap" and
            // "Logo_Vector". A null id gives just the suffix, because C# concatenation treats null
            // as empty.
            _bitmapKey = GetBitmapKey(id);
            _vectorKey = GetVectorKey(id);
        }

        public string Id {
            get { return _id; }
        }
        public string BitmapKey {
            get { return _bitmapKey; }
        }

        public byte[] Bitmap {
            get { return _bitmap; }
        }

        public string VectorKey {
            get { return _vectorKey; }
        }

        public byte[] Vector {
            get { return _vector; }
        }

        string GetBitmapKey(string id) {
            return id + "_Bitmap";
        }

        string GetVectorKey(string id) {
            return id + "_Vector";
        }
    }


}
