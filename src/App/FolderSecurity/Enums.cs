/*
 * Small internal helpers that allocate arrays, join strings, cast values, reset variables passed
 * by reference, and get the SecurityIdentifier type handle. Static holder classes keep a shared
 * reader, security manager, identity, exception, assembly and action array; nothing here assigns
 * them, so each starts null. The two interfaces describe a session that grants, revokes or
 * authorizes identities, and a visitor that opens such a session for a file or a folder.
 */
using System;
using System.IO;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Security.Principal;
using LogicNP.FileViewControl;
using NormeRex.PlugIns.IO;
using NormeRex.Security.Data.Interfaces;
using NormeRex.Security.Data.Models;
using NormeRex.Security.Common;
using NormeRex.Security.SecurityManagement;

#nullable disable
namespace App.FolderSecurity
{
  internal sealed class ByteArrayFactory
  {
    internal static byte[] CreateByteArray(int length)
    {
      return new byte[length];
    }
  }

  internal sealed class StringHolder
  {
    internal static string Value;
  }

  internal sealed class StringConcatenator
  {
    /// <summary>
    /// The + operator treats a null operand as empty, so Concat(null, "a") returns "a".
    /// </summary>
    internal static string Concat(string first, string second)
    {
      return first + second;
    }
  }

  internal sealed class SecurityIdentifierTypeHandles
  {
    internal static RuntimeTypeHandle GetSecurityIdentifierTypeHandle()
    {
      return typeof (SecurityIdentifier).TypeHandle;
    }
  }

  internal sealed class ObjectArrayFactory
  {
    internal static object[] CreateObjectArray(int length)
    {
      return new object[length];
    }
  }

  internal sealed class StringArrayFactory
  {
    internal static string[] CreateStringArray(int length)
    {
      return new string[length];
    }
  }

  internal sealed class TaskAwaiterResetter
  {
    /// <summary>
    /// Replaces the caller's awaiter with the default one, which holds no task. The old awaiter is
    /// dropped without being awaited.
    /// </summary>
    internal static void ResetAwaiter(ref TaskAwaiter<bool> awaiter)
    {
      awaiter = new TaskAwaiter<bool>();
    }
  }

  internal sealed class FileViewCaster
  {
    /// <summary>
    /// A null value passes through as null; any other type that is not FileViewWPF throws
    /// InvalidCastException.
    /// </summary>
    internal static FileViewWPF CastToFileView(object value)
    {
      return (FileViewWPF) value;
    }
  }

  internal sealed class AssemblyCounter
  {
    /// <summary>
    /// Length is never negative, so the cast to nuint cannot wrap. For example, three assemblies
    /// give 3.
    /// </summary>
    internal static nuint CountAssemblies(Assembly[] assemblies)
    {
      return (nuint) assemblies.Length;
    }
  }

  internal sealed class UserCredentialsResetter
  {
    /// <summary>
    /// Afterwards the caller's variable has HasValue false.
    /// </summary>
    internal static void ResetUserCredentials(ref UserCredentials? credentials)
    {
      credentials = default (UserCredentials?);
    }
  }

  internal sealed class StringConcatenator3
  {
    internal static string Concat(
      string first,
      string second,
      string third)
    {
      return first + second + third;
    }
  }

  internal sealed class StringArrayConcatenator
  {
    /// <summary>
    /// Null elements count as empty strings, but a null array throws ArgumentNullException.
    /// </summary>
    internal static string Concat(string[] values)
    {
      return string.Concat(values);
    }
  }

  internal sealed class StreamReaderHolder
  {
    internal static StreamReader Reader;
  }

  internal sealed class SecurityManagerHolder
  {
    internal static SecurityManager Manager;
  }

  internal sealed class CurrentIdentityHolder
  {
    internal static ISecurityIdentity Identity;
  }

  internal sealed class ExceptionHolder
  {
    internal static Exception LastException;
  }

  internal sealed class AssemblyHolder
  {
    internal static Assembly CurrentAssembly;
  }

  internal sealed class ActionArrayHolder
  {
    internal static Action[] Actions;
  }

  internal class VersionConstants
  {
    internal const string CurrentVersion = "4.2.1.0";
    internal const string LegacyVersion = "4.0.0.0";
  }

  internal interface ISession : IDisposable
  {
    void Open();

    void Close();

    void Refresh();

    void Grant(ISecurityIdentity identity);

    void Revoke(ISecurityIdentity identity);

    void Authorize(ISecurityIdentity identity);
  }

  internal interface IFileSystemVisitor
  {
    /// <summary>
    /// The returned session is IDisposable, so the caller should dispose it after use.
    /// </summary>
    ISession VisitFile(IFile file);

    ISession VisitFolder(IFolder folder);
  }
}
