using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using NormeRex.Data;
using NormeRex.Security.Data.Interfaces;
using NormeRex.Security.Data.Models;

namespace NormeRex.Security.AuditTrail
{
	[XmlType("Entry")]
	public class ExportableAuditTrailEntry : AuditTrailEntry, IExportableLogRecord
	{
		public string ToXML()
		{
			return ModelSerializer.SerializeToNodeString<ExportableAuditTrailEntry>(this);
		}

		public string ToCSV()
		{
			return CsvFormatter.ConvertToCsv(GetFields(), null);
		}

		private IEnumerable<string> GetFields()
		{
			// Builds the five CSV columns in a fixed order: timestamp, user name, user id, type,
			// details.
			string[] array = new string[5];
			string[] array2 = array;
			int num = 0;
			DateTime dateTime = Date;
			// Date carries the day and Time the time of day, so they are joined here; format "u"
			// appends Z without converting, so the local time is converted to UTC first.
			dateTime = dateTime.Add(Time.TimeOfDay);
			array2[num] = dateTime.ToUniversalTime().ToString("u");
			array[1] = UserName;
			array[2] = UserId;
			string[] array3 = array;
			int num2 = 3;
			string type = Type;
			// A null Type becomes an empty field.
			if (type == null)
			{
				type = string.Empty;
			}

			array3[num2] = type;
			array[4] = Value;
			return array;
		}
	}
}
