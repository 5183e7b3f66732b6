/*
 * Flag values for where authentication applies; All combines Local and Domain bitwise.
 */
using System;

namespace NormeRex.Desktop.Security
{
    [Flags]
    public enum AuthenticationContext
    {
        None = 0,
        Local = 1,
        Domain = 2,
        All = Local | Domain
    }
}
