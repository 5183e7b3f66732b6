/*
 * Lists the exception categories a log entry can carry, serializable as data-contract enum
 * members.
 */
using NormeRex.Security.Data.Models;
using System.Runtime.Serialization;
using System.Security.Principal;

namespace NormeRex.Security.Common.Logs
{
  public enum LogExceptionType
   {
      /// <summary>
      /// Value 0, so an unassigned LogExceptionType defaults here, not to Undefined.
      /// </summary>
      [EnumMember] InconsistentConfiguration,
      [EnumMember] Undefined
   }

}
