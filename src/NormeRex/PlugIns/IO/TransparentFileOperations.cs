/*
 * Implements IProtectedFileOperations as a plain pass-through: each Execute overload calls the
 * given delegate with the given path, entity or arguments. Exceptions therefore reach the caller
 * unchanged. The two overloads that take a fallback value are the exception: they catch any
 * Exception and return that value instead. The class keeps no state and is marked Serializable, so
 * one instance can be shared freely.
 */
using System;

namespace NormeRex.PlugIns.IO
{
    [Serializable]
    internal class TransparentFileOperations : IProtectedFileOperations
    {
        #region Implementation of IProtectedFileOperations

        public TResult Execute<TEntity, TResult>(Func<TEntity, TResult> f, TEntity entity) where TEntity : IFileSystemEntity
        {
            return f(entity);
        }

        public TResult Execute<TEntity, TResult>(Func<TEntity, TResult> f, TEntity entity, TResult fallbackValue) where TEntity : IFileSystemEntity
        {
            try
            {
                return f(entity);
            }
            catch (Exception)
            {
                // Any exception is swallowed, including one raised by the delegate's own logic.
                // For example, ReadText with fallback null returns null when the file cannot be
                // opened.
                return fallbackValue;
            }
        }

        public TResult Execute<TResult>(Func<string, TResult> f, string filePath)
        {
            return f(filePath);
        }

        public TResult Execute<TResult>(Func<string, TResult> f, string filePath, TResult fallbackValue)
        {
            try
            {
                return f(filePath);
            }
            catch (Exception)
            {
                // Same catch-all rule as the entity overload; the path-based ReadText and
                // Deserialize with suppressErrors rely on it.
                return fallbackValue;
            }
        }

        public TResult Execute<T, TResult>(Func<string, T, TResult> f, string filePath, T arg)
        {
            return f(filePath, arg);
        }

        public TResult Execute<TResult>(Func<string, object[], TResult> f, string filePath, params object[] args)
        {
            return f(filePath, args);
        }

        public TResult Execute<TResult>(Func<TResult> f, string filePath)
        {
            // filePath is ignored; the delegate must already hold any path it needs.
            return f();
        }

        public void Execute<TEntity>(Action<TEntity> a, TEntity entity) where TEntity : IFileSystemEntity
        {
            a(entity);
        }

        public void Execute<TEntity, TArg>(Action<TEntity, TArg> a, TEntity entity, TArg arg) where TEntity : IFileSystemEntity
        {
            a(entity, arg);
        }

        public void Execute(Action<string> a, string filePath)
        {
            a(filePath);
        }

        public void Execute<T>(Action<string, T> a, string filePath, T arg)
        {
            a(filePath, arg);
        }

        public void Execute(Action<string, object[]> a, string filePath, params object[] args)
        {
            a(filePath, args);
        }
        #endregion
    }

}
