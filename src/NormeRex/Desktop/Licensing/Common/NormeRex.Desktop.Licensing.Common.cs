/*
 * Plain data types for licensing: user activity entries, product and profile descriptions, license
 * refresh requests, registry records, and serial number status. They are property bags with public
 * getters and setters. ProfileDetails is the only type with logic: it turns a support end date
 * plus its flag into a nullable result, and it builds a profile file name from its name and
 * application id.
 */
using JetBrains.Annotations;
using NormeRex.Desktop.Licensing.Common.ExchangeModels;
using Newtonsoft.Json;
using System;
using System.ComponentModel;
using System.Management;

namespace NormeRex.Desktop.Licensing.Common
{
    public class LicensingUserActivity
    {
        public string Serial
        {
            get; set;}
        public string Email
        {
            get; set;}
        public string IpAddress
        {
            get; set;}
        public DateTime DateTime
        {
            get; set;}
        public bool IsSuccessful
        {
            get; set;}
        public string Description
        {
            get; set;}
    }

    /// <summary>
    /// These attributes hide the type from IntelliSense and property grids. It stays public and
    /// fully usable from code.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    [Browsable(false)]
    public class Product
    {
        public Guid Id
        {
            get; set;}
        public string Name
        {
            get; set;}
        public string Settings
        {
            get; set;}
        public bool IsActive
        {
            get; set;}
        public string[] Features
        {
            get; set;}
    }

    [EditorBrowsable(EditorBrowsableState.Never)]
    [Browsable(false)]
    public class ProfileDetails
    {
        public Guid ApplicationId
        {
            get; set;}
        public string Name
        {
            get; set;}
        public bool IsActive
        {
            get; set;}
        public LicenseSettings Settings
        {
            get; set;}
        public bool IsVEFAllowed
        {
            get; set;}
        public BlobFileHandle VEFHandle
        {
            get; set;}
        public string StaticSerial
        {
            get; set;}
        public bool IsEFUAllowed
        {
            get; set;}
        public BlobFileHandle EFUHandle
        {
            get; set;}
        public int SupportDuration
        {
            get; set;}
        /// <summary>
        /// This is a non-nullable DateTime, so it reads as DateTime.MinValue when never set;
        /// callers should go through GetSupportEndDate, which checks HasSupportEndDate.
        /// </summary>
        public DateTime SupportEndDate
        {
            get; set;}
        public bool HasSupportEndDate
        {
            get; set;}
        public bool HasProgrammableExpiration
        {
            get;
            set;
        }
        /// <summary>
        /// Returns null whenever HasSupportEndDate is false, whatever SupportEndDate holds. For
        /// example, with the flag false and SupportEndDate set, the result is still null. Only with
        /// the flag true is SupportEndDate returned.
        /// </summary>
        public DateTime? GetSupportEndDate()
        {
            DateTime? supportEndDate = default;
            if (!HasSupportEndDate)
                return supportEndDate;

            return SupportEndDate;
        }

        /// <summary>
        /// Passes Name and ApplicationId to ProfileHelper.GetProfileFileName. The Guid is converted
        /// by the default ToString, which gives the lowercase, hyphenated 36-character form.
        /// </summary>
        public string GetXmlName()
        {
            return ProfileHelper.GetProfileFileName(Name, ApplicationId.ToString());
        }
    }

    [EditorBrowsable(EditorBrowsableState.Never)]
    [Browsable(false)]
    public class RefreshLicenseRequest
    {
        public string MachineCode
        {
            get; set;}
        public string LicenseKey
        {
            get; set;}
    }

    [Browsable(false)]
    [EditorBrowsable(EditorBrowsableState.Never)]
    public class RegistryRecord
    {
        public string path
        {
            get; set;}
        public string key
        {
            get; set;}
        /// <summary>
        /// The value's kind is stored here, separately from valueJson, which holds the value only
        /// as text.
        /// </summary>
        public RegistryValueType valueType
        {
            get; set;}
        public string valueJson
        {
            get; set;}
    }

    public class RegistryValueShort
    {
        public short Value
        {
            get; set;}
    }

    /// <summary>
    /// Newtonsoft.Json writes a byte array as a base64 string when it serializes this type.
    /// </summary>
    public class RegistryValueBinary
    {
        public byte[] Value
        {
            get; set;}
    }

    public class SerialExpirationDate
    {
        public string SerialNumber
        {
            get; set;}
        public int UsageDays
        {
            get; set;}
    }

    public class SerialExtendedStatus
    {
        public string Serial
        {
            get; set;}
        public string Email
        {
            get; set;}
        public bool IsActivated
        {
            get; set;}
        public DateTime ActivatedDate
        {
            get; set;}
        public bool HasExpirationDate
        {
            get; set;}
        /// <summary>
        /// As a value type, this reads DateTime.MinValue when unset, so HasExpirationDate is the
        /// field that says whether it applies.
        /// </summary>
        public DateTime ExpirationDate
        {
            get; set;}
    }

    public class SerialStatus
    {
        public int MaxActivations
        {
            get; set;}
        public int ActivationsUsed
        {
            get; set;}
        public bool IsStatic
        {
            get; set;}
    }
}
