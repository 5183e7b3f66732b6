/*
 * Turns local machine fingerprints into encrypted machine codes and back, using the large-key
 * encryptor from EncryptionHelper over the 30-byte layout of MachineData. Decryption feeds
 * MachineData.FromByteArray, and comparisons go through MachineData.Equals, so two codes match
 * even when one hardware part differs. GetLocalMachineCode reuses a stored code only when it
 * decrypts to data equal to this machine's. Because GetMachinePropertyCode returns null,
 * GetLocalMachineCode encrypts fresh local data on every call.
 */
using System;
using System.Net.NetworkInformation;
using System.Management;
// ReSharper disable RedundantUsingDirective
using System.Security.Cryptography;
using Microsoft.Win32;
// ReSharper restore RedundantUsingDirective

namespace NormeRex.Desktop.Licensing.Common
{
    // ReSharper disable once RedundantNameQualifier
    // ReSharper disable once InconsistentNaming
    public static class MachineDataHelper
    { 
        public static byte[] GetLocalMachineCode()
        {
            var encryptedMachineCode = GetMachinePropertyCode();
            if (encryptedMachineCode != null)
            {
                // A stored code is checked by decrypting it and comparing it with a fresh local
                // reading, not by comparing encrypted bytes.
                var machineDataFrommachineCode = DecryptMachineCode(encryptedMachineCode);
                var localMachineData = MachineData.GetLocalMachineData();
                if (localMachineData.Equals(machineDataFrommachineCode))
                {
                    //noinspection RedundantJumpStatement
                    return encryptedMachineCode;
                }
            }
            // ReSharper disable once RedundantJumpStatement
            return EncryptMachineDataToByteArray(MachineData.GetLocalMachineData());
        }

        public static byte[]  EncryptMachineDataToByteArray(MachineData machineData)
        {
            var machineDataArray = machineData.ToByteArray();
            return EncryptionHelper.GetEncryptor(EncryptionHelper.KeySize.Large).Encrypt(machineDataArray);
        }

        public static bool AreMachineCodesEqual(byte[] machineCode, byte[] otherMachineCode)
        {
            var machineDataFrommachineCode = DecryptMachineCode(machineCode);
            // If either code is null or empty, or fails to decrypt, the codes are treated as
            // unequal.
            if(machineDataFrommachineCode == null) return false;
            var machineDataFromOtherMachineCode = DecryptMachineCode(otherMachineCode);
            if (machineDataFromOtherMachineCode == null) return false;
            return machineDataFrommachineCode.Equals(machineDataFromOtherMachineCode);
        }

        public static String DecryptMachineCodeString(String encryptedCodeInBase64)
        {
            // The result is the Base64 of the decrypted 30-byte layout, not of the encrypted
            // input.
            return DecryptMachineCode(Convert.FromBase64String(encryptedCodeInBase64)).ToString();
        }

        public static MachineData DecryptMachineCode(byte[] encryptedCode)
        {
            if (encryptedCode == null || encryptedCode.Length == 0) return null;
            var machineDataArray = EncryptionHelper.GetEncryptor(EncryptionHelper.KeySize.Large).Decrypt(encryptedCode);
            // A null decryption result stops here and never reaches FromByteArray.
            if (machineDataArray == null) return null;
            return MachineData.FromByteArray(machineDataArray);
        }

        private static byte[] GetMachinePropertyCode()
        {
            return null;
        }
    }
}
