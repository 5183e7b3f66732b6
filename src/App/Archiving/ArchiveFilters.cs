/*
 * Extension methods turn LogCleanupOptions into what an export needs: the cutoff text used in the
 * report file name, and the filter that decides which log entries are exported.
 */
using System;
using NormeRex.PlugIns.IO;
using NormeRex.Security.Data.Interfaces;

namespace App.Archiving
{
    internal static class ArchiveFilters
    {
        private const string FileDateFormatAllEntries = @"yy-MM-dd HH-mm-ss";
        private const string FileDateFormatDate = @"yy-MM-dd";


        /// <summary>
        /// All-entries mode formats the current date and time. End-date mode formats only the day
        /// of the end date.
        /// </summary>
        public static string FormatCutoffDate(this LogCleanupOptions settings)
        {
            return settings.AllEntries 
                ? DateTime.Now.ToString(ArchiveFilters.FileDateFormatAllEntries) 
                : settings.EndDate.ToString(ArchiveFilters.FileDateFormatDate);
        }

        public static LogRecordFilter CreateRecordFilter(this LogCleanupOptions settings)
        {
            if(!settings.AllEntries)
                return new LogRecordFilter(ent => ent.Date <= settings.EndDate);

            // The pass-all filter is created on first use and reused by later calls.
            return NoFilter ?? (NoFilter = new LogRecordFilter(ent => true));
        }

        private static LogRecordFilter NoFilter;
    }
}
