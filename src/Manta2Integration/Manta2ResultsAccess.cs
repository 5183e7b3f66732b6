/*
 * Reads endpoint well data from the latest calculated version of an assay's results. Plate and
 * matrix numbers are 1-based and must be at least 1. Manta2Helpers.GetPlatesDataForMatrix maps the
 * matrix number to a plates data object and a plate-relative matrix number, and then the plate's
 * matrix collection and that matrix's wells are looked up by zero-based index. The methods that
 * return sequences are iterators, so their checks and lookups run only when enumeration starts.
 */
using System;
using System.Net.Mail;
using System.Collections;
using System.Collections.Generic;
using MASSDATALib;
using MIMPORTSLib;
using System.Web;
using System.Linq;
using MATRIXDATALib;
using TEMPLATESLib;
using MHLDLib;

namespace Manta2Integration
{
    // Nice little helper class for accessing PlatesData which is a somewhat complex hierarchy of uses.
    public class Manta2ResultsAccess
    {
        readonly AssayResultVersion arv;

        public Manta2ResultsAccess(AssayResults assayResults)
        {
            // The as cast leaves arv null when the latest version is not an AssayResultVersion.
            this.arv = assayResults.LatestCalculatedVersion as AssayResultVersion;
        }

        public IEnumerable<IEndpointWellData> GetEndpointWellData(int plate, int matrix)
        {
            IEnumerator wells = GetWellsEnumerator(plate, matrix);

            while (wells.MoveNext())
            {
                IEndpointWellData current = wells.Current as IEndpointWellData;
                yield return current;
            }
        }

        public IEnumerable<double> GetEndpointReadings(int plate, int matrix)
        {
            foreach (IEndpointWellData well in GetEndpointWellData(plate, matrix))
            {
                double d = well.Reading;
                yield return d;
            }
        }

        struct Manta2ResultEndpoint
        {
            double Result { get; set; }
        }

        IEnumerator GetWellsEnumerator(int plate, int matrix)
        {
            CheckParams(plate, matrix);
            ICommonMatrixData cmd = GetCommonMatrixData(plate, matrix);
            IEnumerable col = (cmd.Wells as IEnumerable);
            IEnumerator ie = col.GetEnumerator();

            return ie;
        }

        ICommonMatrixData GetCommonMatrixData(int plate, int matrix)
        {
            int plateMatrix;
            PlatesData platesData = Manta2Helpers.GetPlatesDataForMatrix(arv, matrix, out plateMatrix);
            MatrixDataCollection mdc = GetMatrixDataCollection(platesData, plate);

            // The plate-relative matrix number is 1-based, but the collection is indexed from
            // zero; for example, matrix 2 on the plate is read from index 1.
            return mdc.GetCommonMatrixData(plateMatrix - 1);
        }

        public static MatrixDataCollection GetMatrixDataCollection(PlatesData platesData, int plate)
        {
            CheckPlate(plate);

            IEnumerable cmd = (platesData.Plates as IEnumerable);

            // Plate 1 selects the first element; ElementAt throws ArgumentOutOfRangeException when
            // the plate number exceeds the number of plates.
            return cmd.Cast<MatrixDataCollection>().ElementAt(plate - 1);
        }

        void CheckParams(int plate, int matrix)
        {
            CheckPlate(plate);
            if (matrix <= 0)
            {
                throw new ArgumentException("matrix should be >= 1");
            }
        }
        static void CheckPlate(int plate)
        {
            if (plate <= 0)
            {
                throw new ArgumentException("plate should be >= 1");
            }
        }
        /// <summary>
        /// This static variant works on plates data the caller supplies. matrixNum is used directly
        /// as the plate-relative matrix number and is not range-checked here; only the plate number
        /// is checked, through GetMatrixDataCollection.
        /// </summary>
        public static IEnumerable<IEndpointWellData> GetEndpointWellDataFromPlatesData(PlatesData platesData, int plateNum, int matrixNum)
        {
            MatrixDataCollection mdc = GetMatrixDataCollection(platesData, plateNum);
            ICommonMatrixData cmd = mdc.GetCommonMatrixData(matrixNum - 1);
            IEnumerable col = (cmd.Wells as IEnumerable);
            IEnumerator ie = col.GetEnumerator();
            while (ie.MoveNext())
            {
                IEndpointWellData current = ie.Current as IEndpointWellData;
                yield return current;
            }
        }
    }
}
