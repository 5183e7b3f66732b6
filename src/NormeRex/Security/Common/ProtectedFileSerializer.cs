using System;
using System.IO;
using System.Security.Principal;
using System.Xml.Serialization;
using Microsoft.Win32.SafeHandles;
using NormeRex.PlugIns;
using NormeRex.Security.Common.AD;

namespace NormeRex.Security.Common
{
    /// <summary>
    /// Reads and writes the files of a protected folder as the account that holds the folder's
    /// permissions. Files are kept read-only; the flag is lifted only while a file is written.
    /// An empty account runs the file actions as the current user.
    /// </summary>
    public class ProtectedFileSerializer
    {
        private readonly string protectedFolder;
        private readonly ImpersonationAccount account;

        private ProtectedFileSerializer(string protectedFolder, ImpersonationAccount account)
        {
            this.protectedFolder = protectedFolder;
            this.account = account ?? ImpersonationAccount.Empty;
        }

        public static ProtectedFileSerializer Create(string protectedFolder, ImpersonationAccount account)
        {
            return new ProtectedFileSerializer(protectedFolder, account);
        }

        public void ImpersonateFileAction(Action<string> action, string filePath)
        {
            ImpersonateFileFunc(path => { action(path); return true; }, filePath);
        }

        public void ImpersonateFileAction(Action<string, Stream> action, string filePath, Stream stream)
        {
            ImpersonateFileFunc(path => { action(path, stream); return true; }, filePath);
        }

        public T ImpersonateFileFunc<T>(Func<string, T> func, string filePath)
        {
            var fullPath = GetFullPath(filePath);

            return Impersonate(() =>
            {
                using (global::Common.Helpers.ProtectedFileSerializer.CreateAccessHandle(fullPath))
                {
                    return func(fullPath);
                }
            });
        }

        public void Serialize<T>(string filePath, T value)
        {
            var fullPath = GetFullPath(filePath);
            Impersonate(() =>
            {
                global::Common.Helpers.ProtectedFileSerializer.Serialize(fullPath, value);
                return true;
            });
        }

        public T Deserialize<T>(string filePath)
        {
            var fullPath = GetFullPath(filePath);
            return Impersonate(() => global::Common.Helpers.ProtectedFileSerializer.Deserialize<T>(fullPath));
        }

        public string ReadText(string filePath)
        {
            var fullPath = GetFullPath(filePath);
            return Impersonate(() => File.ReadAllText(fullPath));
        }

        private string GetFullPath(string filePath)
        {
            // Relative names are taken inside the protected folder; rooted paths stay as given.
            return string.IsNullOrEmpty(this.protectedFolder) ? filePath : Path.Combine(this.protectedFolder, filePath);
        }

        private T Impersonate<T>(Func<T> func)
        {
            if (this.account.IsEmpty)
            {
                return func();
            }

            IntPtr token = IntPtr.Zero;
            if (!NativeMethods.LogonUser(this.account.UserName, this.account.Domain, this.account.Password, (int)this.account.LogonType, 0, ref token))
            {
                throw new UnauthorizedAccessException($"Cannot log on as {this.account.UserName} to access the protected files.");
            }

            using (var handle = new SafeAccessTokenHandle(token))
            {
                return WindowsIdentity.RunImpersonated(handle, func);
            }
        }
    }
}
