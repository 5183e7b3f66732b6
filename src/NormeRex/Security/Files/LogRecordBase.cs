/*
 * Row shapes for the log databases: the base class holds the key, a DateTime binary timestamp, the
 * user and a type, and each subclass adds its own columns to a table named Logs.
 */
using SQLite;
using System;
namespace NormeRex.Security.Files
{
  public class LogRecordBase
  {
    [PrimaryKey]
    public Guid Id {get; set; }
    public long Timestamp{get; set; }
    public string UserId{get; set; }
    public string UserName{get; set; }
    public string Type{get; set; }
  }

  [Table("Logs")]
  public class LoginLogRecord : LogRecordBase
  {
    public bool Success { get; set; }
    public string Description { get; set; }
  }

  [Table("Logs")]
  public class AuditTrailRecord : LogRecordBase
  {
    public string Entry { get; set; }
  }
}
