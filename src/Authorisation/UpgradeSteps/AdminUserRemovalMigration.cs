/*
 * Removes the user named admin from the stored users configuration for versions that pass the
 * range check with no minimum and HighestVersion 7.0. It reads and writes through the shared
 * configuration gateway, and acts only when the Windows SID lookup for admin passes Str.E.
 */
using System;
using NormeRex.Security.Data.Helpers;
using NormeRex.Security.Data.Interfaces;
using NormeRex.Security.Data.Models;

namespace Authorisation.UpgradeSteps
{
	internal class AdminUserRemovalMigration : ConfigurationMigrationStep
	{
		private const string AdminUserName = "admin";

		private readonly IWinUsers _winUsers;

		private readonly Version _highestVersion = new Version(7, 0);

		private IWinUsers WinUsers => _winUsers;

		protected override Version MinimumVersion => null;

		protected override Version HighestVersion => _highestVersion;

		public AdminUserRemovalMigration(IConfigurationGateway configurationGateway, IConfigurationReadonlyGateway templateConfigurationGateway, IWinUsers winUsers)
			: base(configurationGateway, templateConfigurationGateway)
		{
			_winUsers = ((winUsers != null) ? winUsers : throw new ArgumentNullException("winUsers"));
		}

		public override void Apply()
		{
			// A SID that Str.E rejects ends the step before the users configuration is read, so
			// nothing is written.
			if (!Str.E(WinUsers.GetUserSid(AdminUserName)))
			{
				return;
			}
			Users users = ConfigurationGateway.ReadUsersConfiguration();
			// A missing users object or user list leaves the configuration unwritten.
			if (users?.User != null)
			{
				users.RemoveUser(AdminUserName);
				ConfigurationGateway.WriteUsersConfiguration(users);
			}
		}
	}
}
