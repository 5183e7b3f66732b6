/*
 * Holds the shape of one import as a plug-in reports it: the reading type, plate dimensions, plate
 * and matrix counts, and whether kinetic time is a cycle index. All values are fixed at
 * construction. The constructor refuses any reading type other than endpoint, kinetic or spectrum,
 * so every instance carries one of those three. MisNetManager unpacks it into separate out values
 * for COM callers.
 */
using System;

namespace MisNet
{
    public class ImportInfo
    {
        private readonly int _numMatrices;
        private readonly int _plateWidth;
        private readonly int _plateHeight;
        private readonly int _numPlates;
        private readonly int _readingType;
        private readonly bool _kineticTimeIsCycle;

        public ImportInfo(int numMatrices, int plateWidth, int plateHeight, int numPlates, int readingType, bool kineticTimeIsCycle)
        {
            _numMatrices = numMatrices;
            _plateWidth = plateWidth;
            _plateHeight = plateHeight;
            _numPlates = numPlates;
            _readingType = readingType;
            _kineticTimeIsCycle = kineticTimeIsCycle;

            // The fields are assigned before this check, but a rejected reading type throws
            // NotImplementedException, so the caller never receives a half-built object.
            switch (readingType)
            {
                case (int)MHLDLib.MCVENDLib_MCREADINGS_READINGTYPE.READINGTYPE_ENDPOINT:
                case (int)MHLDLib.MCVENDLib_MCREADINGS_READINGTYPE.READINGTYPE_KINETIC:
                case (int)MHLDLib.MCVENDLib_MCREADINGS_READINGTYPE.READINGTYPE_SPECTRUM:
                    //ok
                    break;
                default:
                    throw new NotImplementedException("Only Endpoint/Kinetic/Spectrum ReadingType currently supported.");
            }
        }

     

        public int NumMatrices
        {
            get { return _numMatrices; }
        }

        public int PlateWidth
        {
            get { return _plateWidth; }
        }

        public int PlateHeight
        {
            get { return _plateHeight; }
        }

        public int NumPlates
        {
            get { return _numPlates; }
        }

        public int ReadingType
        {
            get { return _readingType; }
        }

        public string ReadingTypeAsString
        {
            get
            {
                // The default branch cannot be reached for a constructed instance, because the
                // constructor already rejected other values. Note that spectrum reads back as
                // "Spectral", not "Spectrum".
                switch (_readingType)
                {
                    case (int)MHLDLib.MCVENDLib_MCREADINGS_READINGTYPE.READINGTYPE_ENDPOINT:
                        return "Endpoint";
                    case (int)MHLDLib.MCVENDLib_MCREADINGS_READINGTYPE.READINGTYPE_KINETIC:
                        return "Kinetic";
                    case (int)MHLDLib.MCVENDLib_MCREADINGS_READINGTYPE.READINGTYPE_SPECTRUM:
                        return "Spectral";
                    default:
                        throw new InvalidProgramException();
                }
            }
        }

        /// <summary>
        /// Each of these compares the stored integer against the library enum, so exactly one of
        /// the three is true for any instance.
        /// </summary>
        public bool IsReadingTypeEndpoint { get { return ReadingType == (int)MHLDLib.MCVENDLib_MCREADINGS_READINGTYPE.READINGTYPE_ENDPOINT; } }
        public bool IsReadingTypeKinetic { get { return ReadingType == (int)MHLDLib.MCVENDLib_MCREADINGS_READINGTYPE.READINGTYPE_KINETIC; } }
        public bool IsReadingTypeSpectral { get { return ReadingType == (int)MHLDLib.MCVENDLib_MCREADINGS_READINGTYPE.READINGTYPE_SPECTRUM; } }
        public bool KineticTimeIsCycle { get { return _kineticTimeIsCycle; } }

        /// <summary>
        /// Produces, for example, "Kinetic - NumMatrices: 2 PlateWidth: 12 PlateHeight: 8
        /// NumPlates: 1". KineticTimeIsCycle is not included.
        /// </summary>
        public override string ToString()
        {
            return ReadingTypeAsString + 
                " - NumMatrices: " + NumMatrices + 
                " PlateWidth: " + PlateWidth +
                " PlateHeight: " + PlateHeight +
                " NumPlates: " + NumPlates;
        }


    }
}
