/*
 * Presents a login log operation as an exportable record, rendering it either as an XML node
 * string or as a single CSV row of six fields.
 */
namespace NormeRex.Security.LoginLog
{
    using System;
    using System.Collections.Generic;
    using System.Globalization;
    using System.Xml.Serialization;

    using NormeRex.Data;
    using NormeRex.Security.Data.Interfaces;

    [XmlType("Operation")]
    public class ExportableLoginOperation : Data.Models.LoginLogOperation,
                                          IExportableLogRecord
    {
        public string ToXML()
        {
            return ModelSerializer.SerializeToNodeString(this);
        }

        public string ToCSV()
        {
            return CsvFormatter.ConvertToCsv(modelData(), CultureInfo.CurrentCulture);
        }

        private IEnumerable<string> modelData()
        {
            // The order of these assignments fixes the CSV column order: timestamp, user name,
            // user id, type, success, description.
            var result = new string[6];

            // Date supplies midnight of the day and Time supplies only its time of day, so 00:00
            // plus 14:30 gives 14:30 on that day.
            var time = Date;
            time = time.Add(Time.TimeOfDay);

            // The "u" format appends Z without converting, so the time is converted to UTC
            // first.
            result[0] = time.ToUniversalTime().ToString("u");
            result[1] = UserName;
            result[2] = UserId;
            result[3] = $"{Type}";
            result[4] = $"{Success}";
            result[5] = Description;

            return result;
        }
    }
}
