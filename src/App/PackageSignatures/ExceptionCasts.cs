namespace App.PackageSignatures
{
    using System;
    using System.IO;
    using System.Reflection;
    using System.Runtime.InteropServices;
    using NormeRex;
    using NormeRex.Desktop.Security;
    using NormeRex.Security.Common.Exceptions;

    /// <summary>
    /// The type tests of the error handler: each gives the exception as its type, or null when it is of another.
    /// </summary>
    internal static class ComExceptionFilter
    {
        public static COMException As(Exception ex) => ex as COMException;
    }

    internal static class IOExceptionCast
    {
        public static IOException As(Exception ex) => ex as IOException;
    }

    internal static class AuthenticationStateCorruptedExceptionCast
    {
        public static AuthenticationStateCorruptedException As(Exception ex) => ex as AuthenticationStateCorruptedException;
    }

    internal static class AuthenticationServiceCallExceptionCast
    {
        public static AuthenticationServiceCallException As(Exception ex) => ex as AuthenticationServiceCallException;
    }

    internal static class SecurityManagerLoadExceptionCast
    {
        public static SecurityManagerLoadException As(Exception ex) => ex as SecurityManagerLoadException;
    }

    /// <summary>A message for the user, after which the application carries on.</summary>
    internal static class RecoverableExceptionFilter
    {
        public static ApplicationUserMessageException As(Exception ex) => ex as ApplicationUserMessageException;
    }

    internal static class TargetInvocationExceptionCast
    {
        public static TargetInvocationException As(Exception ex) => ex as TargetInvocationException;
    }

    internal static class AggregateExceptionFilter
    {
        public static AggregateException As(Exception ex) => ex as AggregateException;
    }
}
