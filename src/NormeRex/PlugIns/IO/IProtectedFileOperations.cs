using System;

namespace NormeRex.PlugIns.IO
{
    /// <summary>
    /// Runs file work through a replaceable strategy. Implementations may catch, retry or redirect.
    /// The fallback overloads return fallbackValue instead of throwing.
    /// </summary>
    public interface IProtectedFileOperations
    {
        TResult Execute<TEntity, TResult>(Func<TEntity, TResult> f, TEntity entity) where TEntity : IFileSystemEntity;
        TResult Execute<TEntity, TResult>(Func<TEntity, TResult> f, TEntity entity, TResult fallbackValue) where TEntity : IFileSystemEntity;

        /// <exception cref="FileNotFoundException"> The specified path was not found.</exception>
        /// <exception cref="ArgumentNullException">
        ///     path
        ///     is null.
        /// </exception>
        /// <exception cref="ArgumentException">
        ///     path
        ///     is a zero-length string, contains only white space, or contains one
        ///     or more invalid characters as defined by
        ///     System.IO.Path.GetInvalidPathChars().
        /// </exception>
        /// <exception cref="NotSupportedException">
        ///     path
        ///     refers to a non-file device, such as "con:", "com1:", "lpt1:", etc.,
        ///     in an NTFS environment.
        /// </exception>
        TResult Execute<TResult>(Func<string, TResult> f, string filePath);

        /// <exception cref="FileNotFoundException"> The specified path was not found.</exception>
        /// <exception cref="ArgumentNullException">
        ///     path
        ///     is null.
        /// </exception>
        /// <exception cref="ArgumentException">
        ///     path
        ///     is a zero-length string, contains only white space, or contains one
        ///     or more invalid characters as defined by
        ///     System.IO.Path.GetInvalidPathChars().
        /// </exception>
        /// <exception cref="NotSupportedException">
        ///     path
        ///     refers to a non-file device, such as "con:", "com1:", "lpt1:", etc.,
        ///     in an NTFS environment.
        /// </exception>
        TResult Execute<TResult>(Func<string, TResult> f, string filePath, TResult fallbackValue);

        /// <exception cref="FileNotFoundException"> The specified path was not found.</exception>
        /// <exception cref="ArgumentNullException">
        ///     path
        ///     is null.
        /// </exception>
        /// <exception cref="ArgumentException">
        ///     path
        ///     is a zero-length string, contains only white space, or contains one
        ///     or more invalid characters as defined by
        ///     System.IO.Path.GetInvalidPathChars().
        /// </exception>
        /// <exception cref="NotSupportedException">
        ///     path
        ///     refers to a non-file device, such as "con:", "com1:", "lpt1:", etc.,
        ///     in an NTFS environment.
        /// </exception>
        TResult Execute<T, TResult>(Func<string, T, TResult> f, string filePath, T arg);

        /// <exception cref="FileNotFoundException"> The specified path was not found.</exception>
        /// <exception cref="ArgumentNullException">
        ///     path
        ///     is null.
        /// </exception>
        /// <exception cref="ArgumentException">
        ///     path
        ///     is a zero-length string, contains only white space, or contains one
        ///     or more invalid characters as defined by
        ///     System.IO.Path.GetInvalidPathChars().
        /// </exception>
        /// <exception cref="NotSupportedException">
        ///     path
        ///     refers to a non-file device, such as "con:", "com1:", "lpt1:", etc.,
        ///     in an NTFS environment.
        /// </exception>
        TResult Execute<TResult>(Func<string, object[], TResult> f, string filePath, params object[] args);
        /// <exception cref="FileNotFoundException"> The specified path was not found.</exception>
        /// <exception cref="ArgumentNullException">
        ///     path
        ///     is null.
        /// </exception>
        /// <exception cref="ArgumentException">
        ///     path
        ///     is a zero-length string, contains only white space, or contains one
        ///     or more invalid characters as defined by
        ///     System.IO.Path.GetInvalidPathChars().
        /// </exception>
        /// <exception cref="NotSupportedException">
        ///     path
        ///     refers to a non-file device, such as "con:", "com1:", "lpt1:", etc.,
        ///     in an NTFS environment.
        /// </exception>
        TResult Execute<TResult>(Func<TResult> f, string filePath);

        void Execute<TEntity>(Action<TEntity> a, TEntity entity) where TEntity : IFileSystemEntity;
        void Execute<TEntity, TArg>(Action<TEntity, TArg> a, TEntity entity, TArg arg) where TEntity : IFileSystemEntity;

        /// <exception cref="FileNotFoundException"> The specified path was not found.</exception>
        /// <exception cref="ArgumentNullException">
        ///     path
        ///     is null.
        /// </exception>
        /// <exception cref="ArgumentException">
        ///     path
        ///     is a zero-length string, contains only white space, or contains one
        ///     or more invalid characters as defined by
        ///     System.IO.Path.GetInvalidPathChars().
        /// </exception>
        /// <exception cref="NotSupportedException">
        ///     path
        ///     refers to a non-file device, such as "con:", "com1:", "lpt1:", etc.,
        ///     in an NTFS environment.
        /// </exception>
        void Execute(Action<string> a, string filePath);
        /// <exception cref="FileNotFoundException"> The specified path was not found.</exception>
        /// <exception cref="ArgumentNullException">
        ///     path
        ///     is null.
        /// </exception>
        /// <exception cref="ArgumentException">
        ///     path
        ///     is a zero-length string, contains only white space, or contains one
        ///     or more invalid characters as defined by
        ///     System.IO.Path.GetInvalidPathChars().
        /// </exception>
        /// <exception cref="NotSupportedException">
        ///     path
        ///     refers to a non-file device, such as "con:", "com1:", "lpt1:", etc.,
        ///     in an NTFS environment.
        /// </exception>
        void Execute<T>(Action<string, T> a, string filePath, T arg);
        /// <exception cref="FileNotFoundException"> The specified path was not found.</exception>
        /// <exception cref="ArgumentNullException">
        ///     path
        ///     is null.
        /// </exception>
        /// <exception cref="ArgumentException">
        ///     path
        ///     is a zero-length string, contains only white space, or contains one
        ///     or more invalid characters as defined by
        ///     System.IO.Path.GetInvalidPathChars().
        /// </exception>
        /// <exception cref="NotSupportedException">
        ///     path
        ///     refers to a non-file device, such as "con:", "com1:", "lpt1:", etc.,
        ///     in an NTFS environment.
        /// </exception>
        void Execute(Action<string, object[]> a, string filePath, params object[] args);
    }
}
