using System;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using UserManagementLibrary.ViewModels;

namespace UserManagementLibrary.Helpers
{
	/// <summary>
	/// The checks the user details' CustomValidation attributes call on <see cref="UserViewModel"/>.
	/// </summary>
	public static class CustomValidation
	{
		/// <summary>
		/// The user name must not be one of the names already used (compared as given).
		/// </summary>
		public static ValidationResult CheckUserNameUniqueness(object value, ValidationContext context)
		{
			string userName = value as string;
			UserViewModel user = GetUser(context);
			if (userName != null && user.UsedNames.Any(usedName => StringComparer.InvariantCulture.Equals(usedName, userName)))
			{
				return new ValidationResult("This user name is already in use. Please provide a unique user name.");
			}
			return ValidationResult.Success;
		}

		/// <summary>
		/// The password must be at least as long as the security options' minimum length.
		/// </summary>
		public static ValidationResult CheckPaswordStrength(object value, ValidationContext context)
		{
			string password = (value as string) ?? string.Empty;
			UserViewModel user = GetUser(context);
			int minLength = user.SecurityOptions.PasswordMinLength;
			if (password.Length < minLength)
			{
				return new ValidationResult(string.Format("The password must be at least {0} characters long.", minLength));
			}
			return ValidationResult.Success;
		}

		/// <summary>
		/// The password must not be one of the user's earlier passwords kept in its history.
		/// </summary>
		public static ValidationResult CheckPaswordUniqueness(object value, ValidationContext context)
		{
			string password = value as string;
			UserViewModel user = GetUser(context);
			if (password != null && user.PasswordHistory.Contains(password))
			{
				return new ValidationResult("This password has been used before. Please provide a different password.");
			}
			return ValidationResult.Success;
		}

		static UserViewModel GetUser(ValidationContext context)
		{
			var user = context.ObjectInstance as UserViewModel;
			if (user == null)
			{
				throw new ArgumentException("Context object instance is missing or incorrect");
			}
			return user;
		}
	}
}
