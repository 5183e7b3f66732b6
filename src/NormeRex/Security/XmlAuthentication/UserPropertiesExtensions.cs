/*
 * Brings a stored user record in line with an identity and reports whether any field differed.
 * Each field goes through an UpdateProperty overload that picks an equality test: Str.Cmpi for
 * strings, == for bools, Equals otherwise. The ID and identity name are always compared; full name
 * and enabled state only when extended properties exist.
 */
using System;
using NormeRex.Security.Data.Helpers;
using NormeRex.Security.Data.Interfaces;
using NormeRex.Security.Data.Models;

namespace NormeRex.Security.XmlAuthentication
{
    /// <summary>
    /// Provides helper methods to update user properties
    /// </summary>
    public static class UserPropertiesExtensions
    {
        /// <summary>
        /// Updates user's properties from the new value to old
        /// </summary>
        /// <param name="user">User object</param>
        /// <param name="props">The new property values</param>
        /// <returns><see langword="true"/> if some properties changed</returns>
        public static bool UpdateProperties( this UsersUser user, ISecurityIdentity props, string defaultDomainName )
        {
            // The flag is passed by ref through every UpdateProperty call and is only ever set to
            // true, so one differing field makes the result true.
            var anyChanged = false;
            user.UserId = UpdateProperty( user.UserId, props.Id, ref anyChanged );
            var identityName = Identity.GetIdentityName( props, defaultDomainName );
            user.UserName = UpdateProperty( user.UserName, identityName, ref anyChanged );

            // Without extended properties, FullName and Enabled keep their stored values.
            if( props.HasExtendedProps )
            {
                user.FullName = UpdateProperty( user.FullName, props.DisplayName, ref anyChanged );
                // Enabled is the inverse of IsDisabled, so Enabled false with IsDisabled false
                // becomes true and counts as a change.
                user.Enabled = UpdateProperty( user.Enabled, !props.IsDisabled, ref anyChanged );
            }

            return anyChanged;
        }

        private static bool UpdateProperty( bool oldValue, bool newValue, ref bool anyChanged )
            => UpdateProperty( oldValue, newValue, ( a, b ) => a == b, ref anyChanged );

        private static string UpdateProperty( string oldValue, string newValue, ref bool anyChanged )
            => UpdateProperty( oldValue, newValue, Str.Cmpi, ref anyChanged );

        private static T UpdateProperty<T>( T oldValue, T newValue, ref bool anyChanged )
            => UpdateProperty( oldValue, newValue, ( a, b ) => a.Equals( b ), ref anyChanged );

        private static T UpdateProperty<T>( T oldValue, T newValue, Func<T, T, bool> equalityTester, ref bool anyChanged )
        {
            // On a match the stored value is returned, so a string Str.Cmpi treats as equal keeps
            // its existing form.
            if( equalityTester( oldValue, newValue ) )
                return oldValue;

            anyChanged = true;
            return newValue;
        }
    }
}
