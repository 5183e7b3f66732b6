/*
 * Console access flags. SecurityWindowsAdministrator is 3, which is both single rights combined (1
 * | 2).
 */
using System;
using System.Security.Principal;
using Microsoft.Win32;
using NormeRex.Security.Data.Interfaces;

namespace NormeRex.Security.Data.Models
{
    [Flags]
    public enum SecurityLevels
    {
        None,
        SecurityAdministrator = 1,
        WindowsAdministrator = 2, SecurityWindowsAdministrator = 3
    }
}
