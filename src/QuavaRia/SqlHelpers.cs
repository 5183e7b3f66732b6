/*
 * Builds pieces of a SQL value list as text, meant to be concatenated in order. Each Add method
 * renders one value and appends a separator chosen by the instance flag. Strings go through
 * CleanSQLString and are wrapped in single quotes; numbers use ToString.
 */
using System;

namespace QuavaRia
{
    public class SqlHelpers 
    {
        private bool _bAddSeparators = true;

        public SqlHelpers()
        {
            _bAddSeparators = true;
        }
        public SqlHelpers( bool bAddSeparators )
        {
            _bAddSeparators = bAddSeparators;
        }
        public static String CleanSQLString(String str)
        {

            // Backslashes are doubled first; if the quotes were escaped first, this step would
            // double the backslashes they add. For example, O'Brien becomes O\'Brien.
            str = str.Replace("\\", "\\\\");
            str = str.Replace("\'", "\\\'");
            str = str.Replace("\"", "\\\"");
            return str;
        }
        public String AddSQLDateNow()
        {
            return AddSQLDateNow(false);
        }
        public String AddSQLDateNow(bool bLast)
        {
            return AddSQLString(GetSQLDate( DateTime.Now ), bLast);
        }
        public static String GetSQLDate( DateTime date )
        {
            // Fields are not zero-padded: month 3, day 2, hour 9, minute 5 and second 7 give
            // Y:3:2-9.5.7, where Y is the year.
            String str = date.Year.ToString() + ":" + date.Month.ToString() + ":" + date.Day.ToString() + "-" +
                date.Hour.ToString() + "." + date.Minute.ToString() + "." + date.Second.ToString();

            return str;
        }
        public String AddSqlSeparator( bool bLast )
        {
            // With separators on, AddSQLInt(5) gives "5," and AddSQLInt(5, true) gives "5)"; with
            // them off, both give "5".
            if( _bAddSeparators )
                if( !bLast )
                    return ",";
                else return ")";
            else return "";
        }
        public String AddSQLString( String strMessage)
        {
            return AddSQLString(strMessage, false);
        }
        public String AddSQLString( String strMessage, bool bLast )
        {
            // With separators on, AddSQLString("it's", true) gives 'it\'s' followed by ).
            return "\'" + CleanSQLString(strMessage) + "\'" + AddSqlSeparator(bLast);
        }
        public String AddSQLInt( int i)
        {
            return AddSQLInt(i, false);
        }
        public String AddSQLInt( int i, bool bLast )
        {
            return i.ToString() + AddSqlSeparator(bLast);
        }
        public String AddSQLLong(long l)
        {
            return AddSQLLong(l, false);
        }
        public String AddSQLLong(long l, bool bLast)
        {
            return l.ToString() + AddSqlSeparator(bLast);
        }
    }
}
