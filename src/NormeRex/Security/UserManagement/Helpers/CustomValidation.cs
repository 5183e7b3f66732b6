/*
 * Validation callback with the signature that the DataAnnotations CustomValidation attribute
 * expects. It rejects a user name that already appears in the UsedNames list of the
 * UserEditorViewModel being edited.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using App.Archiving;

namespace NormeRex.Security.UserManagement.Helpers
{
    public static class CustomValidation
    {
        public static ValidationResult CheckUserNameUniqueness(object value, ValidationContext context)
        {
            // A null or non-string value throws instead of returning a failed result, so the
            // validated property must hold a string.
            if (!(value is string userName))
            {
                throw new ArgumentException("Argument of other type (string) was expected", nameof(value));
            }

            string userNameToValidate = userName;

            if (!(context.ObjectInstance is UserEditorViewModel user))
                throw new ArgumentException("Context object instance is missing or incorrect");

            // The InvariantCulture comparer is case-sensitive, so "Admin" does not clash with an
            // existing "admin".
            if (user.UsedNames.Any(otherUserName =>
                                   StringComparer.InvariantCulture
                                                  .Equals(otherUserName,
                                                          userNameToValidate)))
                return new ValidationResult("This user name is already in use. Please provide a unique user name.");
            return ValidationResult.Success;
        }
    }
}
