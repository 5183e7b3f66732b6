/*
 * Gives three message kinds fixed identifiers, exposed as read-only properties, and defines the
 * severities a message can carry.
 */
using System;

namespace NormeRex.Common.Desktop.Saam
{
  public static class SaamTypes
  {
    /// <summary>
    /// Static readonly, so each read returns the same value for the process lifetime.
    /// </summary>
    private static readonly Guid _fileAlreadyExists = new Guid("B4C3FB88-B64B-474A-8950-06D865C109AD");
    private static readonly Guid _deleteWarning = new Guid("67947D77-65A0-41E6-BCD8-1519ED3FC67F");
    private static readonly Guid _noAccess = new Guid("4F8F6C61-4D89-43EB-A683-36B53F1AFDA5");

    public static Guid FileAlreadyExists
    {
      get { return _fileAlreadyExists; }
    }
    public static Guid DeleteWarning
    {
      get { return _deleteWarning; }
    }

    public static Guid NoAccess
    {
      get { return _noAccess; }
    }
  }

  public enum SaamMessageType
  {
    Information,
    Exclamation,
    Warning
  }
}
