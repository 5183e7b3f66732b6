/*
 * Runs file-system delegates under an impersonated account chosen per path. Each Execute overload
 * first asks the subclass's GetImpersonationAccount for the account matching the file path, or the
 * entity's Path, and then hands the delegate and its arguments to IImpersonation.Impersonate.
 * Overloads whose delegate takes the path plus one value, or only the path, pack those into an
 * object array and go through DoImpersonate. The others call the typed Impersonate overloads
 * directly. IsInFolder is the shared path test that subclasses use to map a path to an account.
 */
using System;
using System.Linq;
using NormeRex.PlugIns;
using NormeRex.PlugIns.IO;
using NormeRex.PlugIns.Logging;

namespace NormeRex.Desktop.Impersonation
{
    [Serializable]
    public abstract class ImpersonatedFileOperationsBase : IProtectedFileOperations
    {
        /// <summary>
        /// Called exactly once per Execute call, before the delegate runs, with the path the
        /// delegate will act on.
        /// </summary>
        protected abstract ImpersonationAccount GetImpersonationAccount(string filePath);

        protected ImpersonatedFileOperationsBase(IImpersonation impersonation, ILog log)
        {
            Impersonation = impersonation ?? throw new ArgumentNullException(nameof(impersonation));
            Log = log ?? throw new ArgumentNullException(nameof(log));
        }

        protected IImpersonation Impersonation { get; }
        protected ILog Log { get; }

        public TResult Execute<T, TResult>(Func<string, T, TResult> f, string filePath, T arg)
        {
            const int argCount = 2;

            // The account is chosen from the path alone; arg plays no part in the choice.
            var impersonationAccount = GetImpersonationAccount(filePath);
            // The array order has to match the delegate's parameters: path first, then arg.
            var args = new object[argCount];
            args[0] = filePath;
            args[1] = arg;
            // DoImpersonate returns object, so this cast unboxes value types and throws
            // InvalidCastException if the returned object is not a TResult.
            return (TResult) DoImpersonate(f, impersonationAccount, args);
        }

        public TResult Execute<TResult>(Func<string, object[], TResult> f, string filePath, params object[] args)
        {
            // The trailing arguments are passed as one array, matching the delegate's second
            // parameter, so every value reaches the delegate as passed.
            return Execute<object[], TResult>(f, filePath, args);
        }

        public TResult Execute<TResult>(Func<string, TResult> f, string filePath)
        {
            var impersonationAccount = GetImpersonationAccount(filePath);
            return Impersonation.Impersonate(impersonationAccount, f, filePath);
        }

        public TResult Execute<TResult>(Func<string, TResult> f, string filePath, TResult fallbackValue)
        {
            var impersonationAccount = GetImpersonationAccount(filePath);
            return Impersonation.Impersonate(impersonationAccount, f, filePath, fallbackValue);
        }

        /// <summary>
        /// Here the path only selects the account; the delegate itself is called with no arguments.
        /// </summary>
        public TResult Execute<TResult>(Func<TResult> f, string filePath)
        {
            var impersonationAccount = GetImpersonationAccount(filePath);
            return Impersonation.Impersonate(impersonationAccount, f);
        }

        public void Execute<TEntity>(Action<TEntity> a, TEntity entity)
            where TEntity : IFileSystemEntity
        {
            // The account comes from entity.Path, so a null reference-type entity fails here,
            // before any impersonation starts.
            var impersonationAccount = GetImpersonationAccount(entity.Path);
            Impersonation.Impersonate(impersonationAccount, a, entity);
        }

        public void Execute<TEntity, TArg>(Action<TEntity, TArg> a, TEntity entity, TArg arg)
            where TEntity : IFileSystemEntity
        {
            var impersonationAccount = GetImpersonationAccount(entity.Path);
            Impersonation.Impersonate(impersonationAccount, a, entity, arg);
        }

        public TResult Execute<TEntity, TResult>(Func<TEntity, TResult> f, TEntity entity)
            where TEntity : IFileSystemEntity
        {
            var impersonationAccount = GetImpersonationAccount(entity.Path);
            return Impersonation.Impersonate(impersonationAccount, f, entity);
        }

        public TResult Execute<TEntity, TResult>(Func<TEntity, TResult> f, TEntity entity, TResult fallbackValue)
            where TEntity : IFileSystemEntity
        {
            var impersonationAccount = GetImpersonationAccount(entity.Path);
            return Impersonation.Impersonate(impersonationAccount, f, entity, fallbackValue);
        }

        public void Execute<T>(Action<string, T> a, string filePath, T arg)
        {
            const int argCount = 2;

            var impersonationAccount = GetImpersonationAccount(filePath);
            var args = new object[argCount];
            args[0] = filePath;
            args[1] = arg;
            DoImpersonate(a, impersonationAccount, args);
        }

        public void Execute(Action<string, object[]> a, string filePath, params object[] args)
        {
            // The args array becomes the single T value, so the delegate receives the path and the
            // whole array.
            Execute<object[]>(a, filePath, args);
        }

        public void Execute(Action<string> a, string filePath)
        {
            const int argCount = 1;

            var impersonationAccount = GetImpersonationAccount(filePath);
            var args = new object[argCount];
            // The path is both the account selector and the delegate's only argument.
            args[0] = filePath;
            DoImpersonate(a, impersonationAccount, args);
        }

        /// <summary>
        /// The folder itself and the paths inside it, once relative segments are resolved; a
        /// sibling folder whose name starts with the folder's name is outside.
        /// </summary>
        protected static bool IsInFolder(string filePath, string folderPath)
        {
            // Trimming trailing separators lets "C:\Data\" and "C:\Data" match the same paths. One
            // separator is added back below for the prefix test. Casing is ignored in both tests.
            var folder = System.IO.Path.GetFullPath(folderPath)
                .TrimEnd(System.IO.Path.DirectorySeparatorChar, System.IO.Path.AltDirectorySeparatorChar);
            // Relative paths resolve against the current directory. GetFullPath throws for a null
            // or empty path, so callers have to screen those out first.
            var fullPath = System.IO.Path.GetFullPath(filePath);
            return fullPath.Equals(folder, StringComparison.OrdinalIgnoreCase)
                   || fullPath.StartsWith(folder + System.IO.Path.DirectorySeparatorChar, StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// Callers pass a ready object[], which a params parameter takes as-is rather than wrapping
        /// it in another array.
        /// </summary>
        private object DoImpersonate(Delegate d, ImpersonationAccount impersonationAccount, params object[] args)
        {
            return Impersonation.Impersonate(impersonationAccount, d, args);
        }
    }
}
