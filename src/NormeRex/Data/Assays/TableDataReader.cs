/*
 * Reads the stored text of one table parameter from assay run details and splits it into strings.
 * The constructor rejects null details, throws AssayDataInvalidException when TableData is
 * missing, and parses the trans-number list once. A parameter with a TransNum reads the TableData
 * item at that number's position in the list. A parameter without one reads the Properties item
 * with its Id.
 */
using System;
using System.Globalization;
using System.Linq;
using App.SampleTables;
using NormeRex.Data.Helpers;
using Xml = NormeRex.Data.Xml;

namespace NormeRex.Data.Assays
{
	public class TableDataReader
    {
        private readonly Xml.AssayRunDetails runDetails;
        private readonly byte[] transNums;

        public TableDataReader(Xml.AssayRunDetails runDetails)
        {
            this.runDetails = runDetails ?? throw new ArgumentNullException(nameof(runDetails));
            VerifyTableDataIntegrity();
            transNums = ReadTransNums();
        }

        private Xml.AssayRunDetails RunDetails { get => runDetails; }

        private Xml.AssayRunDetailsAssayUserData UserData
        {
            get => RunDetails.Assay.UserData;
        }

        private byte[] TransNums { get => transNums; }

        private void VerifyTableDataIntegrity()
        {
            if (UserData.TableData is null)
            {
                throw new AssayDataInvalidException("AssayRunDetails data is incomplete.");
            }
        }

        private byte[] ReadTransNums()
        {
            string tr = RunDetails.Assay.ArrayTransNums;
            if (!string.IsNullOrEmpty(tr))
            {
                // For example, "3,7" becomes [3, 7], and a parameter with TransNum 7 then reads
                // TableData[1]. A missing or empty list yields no numbers, so any TransNum lookup
                // then throws.
                return CsvFormatter.ReadCsvToStrings(tr).Select(ParseTransNum).ToArray();
            }
            return Array.Empty<byte>();
        }

        public string[] Read(Data.ITransformParameterHeader p)
        {
            return CsvFormatter.UnescapeAndReadCsvToStrings(ReadRaw(p));
        }

        private byte ParseTransNum(string value)
        {
            // Only whole numbers from 0 to 255 pass; any other value stops construction.
            if (byte.TryParse(value, NumberStyles.Integer, CultureInfo.InvariantCulture, out var transNum))
            {
                return transNum;
            }
            throw new AssayDataInvalidException("AssayRunDetails data is invalid. AssayTransNums data format could not be resolved.");
        }

        private string ReadRaw(Data.ITransformParameterHeader p)
        {
            if (!p.TransNum.HasValue)
            {
                return ReadByItemId(p.Id);
            }
            return ReadByTransNum(p.TransNum.Value);
        }

        private string ReadByTransNum(byte num)
        {
            return UserData.TableData[GetIndex(num)];
        }

        private string ReadByItemId(string id)
        {
            // Returns an empty string when Properties is null or no item has the Id.
            return UserData.Properties?.FirstOrDefault(item => global::Shared.StringEquality.AreEqual(item.Id, id))?.Value ?? "";
        }

        private int GetIndex(byte num)
        {
            if (!TransNums.Contains(num))
            {
                throw new AssayDataInvalidException("AssayRunDetails data is not consistent. AssayTransNums count and TableData items count do not match.");
            }
            // If a number repeats in the list, its first position is used.
            return Array.IndexOf(TransNums, num);
        }
    }
}
