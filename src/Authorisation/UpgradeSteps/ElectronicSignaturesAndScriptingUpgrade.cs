/*
 * Migrates stored authorisation groups so each existing group gets signing-rights values plus an
 * ElectronicSignatures and a Scripting definition. Apply reads the current and template groups. If
 * the current set is missing or has no groups, the template set is written back whole. Otherwise
 * each group is paired with the template group of the same Id and patched by
 * UpdateElectronicSignatures and UpdateScripting. Each patch uses the template's definition when
 * there is one, else a built-in default, and passes it to ReplaceDefinition, which swaps it in by
 * Id or appends it. The patched groups are then written back through the same gateway.
 */
using NormeRex.Security.Data.Interfaces;
using NormeRex.Security.Data.Models;
using System;
using System.Collections.Generic;
using System.Linq;
using Shared;

namespace Authorisation.UpgradeSteps
{
	internal class ElectronicSignaturesAndScriptingUpgrade : ConfigurationMigrationStep
	{
		private const string ElectronicSignaturesId = "ElectronicSignatures";
		private const string ScriptingId = "Scripting";
		private const string DefaultSigningRightsProtocol = "Review";
		private const string DefaultSigningRightsResults = "Review";

		/// <summary>
		/// Built once in the constructor. This same object goes into every group whose template has
		/// no such definition, so those groups share one instance rather than holding copies.
		/// </summary>
		private readonly AuthorisationGroupsGroupDefinition defaultElectronicSignaturesDefinition;

		private readonly AuthorisationGroupsGroupDefinition defaultScriptingDefinition;

		private readonly Version highestVersion = new Version(7, 0);

		public ElectronicSignaturesAndScriptingUpgrade(IConfigurationGateway configurationGateway, IConfigurationReadonlyGateway templateConfigurationGateway)
			: base(configurationGateway, templateConfigurationGateway)
		{
			defaultElectronicSignaturesDefinition = CreateDefaultElectronicSignaturesDefinition();
			defaultScriptingDefinition = CreateDefaultScriptingDefinition();
		}

		private AuthorisationGroupsGroupDefinition DefaultElectronicSignaturesDefinition => defaultElectronicSignaturesDefinition;

		private AuthorisationGroupsGroupDefinition DefaultScriptingDefinition => defaultScriptingDefinition;

		/// <summary>
		/// No lower bound and an upper bound of 7.0 are the version range this step reports to its
		/// base class.
		/// </summary>
		protected override Version MinimumVersion => null;

		protected override Version HighestVersion => highestVersion;

		public override void Apply()
		{
			AuthorisationGroups groups = ConfigurationGateway.ReadAuthorisationGroups();
			AuthorisationGroups templateGroups = TemplateConfigurationGateway.ReadAuthorisationGroups();
			bool? hasGroups;
			bool expected;
			bool useTemplate;
			if (groups != null)
			{
				IEnumerable<AuthorisationGroupsGroup> existingGroups = groups.Group;
				bool? result;
				if (existingGroups == null)
				{
					result = null;
				}
				else
				{
					result = existingGroups.Any();
				}
				hasGroups = result;
				expected = true;
				// useTemplate is false only when hasGroups is exactly true. A null Group array
				// gives null and an empty one gives false, so both cases copy the template.
				useTemplate = !(hasGroups.GetValueOrDefault() == expected && hasGroups.HasValue);
			}
			else
			{
				useTemplate = true;
			}
			if (useTemplate)
			{
				// The template set replaces the configuration wholesale, and no per-group patching
				// happens.
				ConfigurationGateway.WriteAuthorisationGroups(templateGroups);
				return;
			}
			AuthorisationGroupsGroup[] array = groups.Group;
			for (int i = 0; i < array.Length; i++)
			{
				AuthorisationGroupsGroup group = array[i];
				GroupIdMatcher groupIdMatcher = new GroupIdMatcher();
				groupIdMatcher.Group = group;
				// FirstOrDefault yields null when the template has no group with this Id. The
				// update methods then fall back to "Review" and the built-in default definitions.
				AuthorisationGroupsGroup templateGroup = templateGroups.Group.FirstOrDefault(groupIdMatcher.MatchesGroup);
				UpdateElectronicSignatures(templateGroup, groupIdMatcher.Group);
				UpdateScripting(templateGroup, groupIdMatcher.Group);
			}
			// The groups were changed in place inside the loop, so writing the same object saves
			// every change.
			ConfigurationGateway.WriteAuthorisationGroups(groups);
		}

		private static AuthorisationGroupsGroupDefinition CreateDefaultElectronicSignaturesDefinition()
		{
			AuthorisationGroupsGroupDefinition definition = new AuthorisationGroupsGroupDefinition();
			definition.Id = "ElectronicSignatures";
			AuthorisationGroupsGroupDefinition target = definition;
			// In the default electronic-signatures definition, all four operations start enabled.
			AuthorisationGroupsGroupDefinitionOperation[] operations = new AuthorisationGroupsGroupDefinitionOperation[4];
			operations[0] = new AuthorisationGroupsGroupDefinitionOperation
			{
				Id = "ProtocolApprovalForLaunch",
				Value = true
			};
			operations[1] = new AuthorisationGroupsGroupDefinitionOperation
			{
				Id = "ResultsAuthorshipForExporting",
				Value = true
			};
			operations[2] = new AuthorisationGroupsGroupDefinitionOperation
			{
				Id = "ResultsAuthorshipForPrinting",
				Value = true
			};
			operations[3] = new AuthorisationGroupsGroupDefinitionOperation
			{
				Id = "ResultsAuthorshipForSaving",
				Value = true
			};
			target.Operation = operations;
			return definition;
		}

		private static AuthorisationGroupsGroupDefinition CreateDefaultScriptingDefinition()
		{
			AuthorisationGroupsGroupDefinition definition = new AuthorisationGroupsGroupDefinition();
			definition.Id = "Scripting";
			AuthorisationGroupsGroupDefinition target = definition;
			// The scripting default only lets scripts run: create/edit and view are false, and
			// execute is true.
			AuthorisationGroupsGroupDefinitionOperation[] operations = new AuthorisationGroupsGroupDefinitionOperation[3]
			{
				new AuthorisationGroupsGroupDefinitionOperation
				{
					Id = "CreateEditScripts",
					Value = false
				},
				new AuthorisationGroupsGroupDefinitionOperation
				{
					Id = "ViewScripts",
					Value = false
				},
				null
			};
			AuthorisationGroupsGroupDefinitionOperation executeScripts = new AuthorisationGroupsGroupDefinitionOperation();
			executeScripts.Id = "ExecuteScripts";
			executeScripts.Value = true;
			operations[2] = executeScripts;
			target.Operation = operations;
			return definition;
		}

		private void UpdateElectronicSignatures(AuthorisationGroupsGroup templateGroup, AuthorisationGroupsGroup group)
		{
			AuthorisationGroupsGroup target = group;
			// Each signing right is copied from the template group. "Review" is used when there is
			// no template group or its value is null.
			string signingRightsProtocol = (templateGroup != null) ? templateGroup.SigningRightsProtocol : null;
			target.SigningRightsProtocol = signingRightsProtocol ?? "Review";
			group.SigningRightsResults = templateGroup?.SigningRightsResults ?? "Review";
			AuthorisationGroupsGroup definitionTarget = group;
			AuthorisationGroupsGroupDefinition[] definitions = group.Definition;
			AuthorisationGroupsGroupDefinition templateDefinition;
			if (templateGroup == null)
			{
				templateDefinition = null;
			}
			else
			{
				IEnumerable<AuthorisationGroupsGroupDefinition> templateDefinitions = templateGroup.Definition;
				// The matcher delegate is created on first use and cached in a static field, so
				// later groups reuse it.
				Func<AuthorisationGroupsGroupDefinition, bool> predicate = DefinitionPredicates.ElectronicSignaturesMatcher;
				if (predicate == null)
				{
					predicate = (DefinitionPredicates.ElectronicSignaturesMatcher = new Func<AuthorisationGroupsGroupDefinition, bool>(DefinitionPredicates.Instance.IsElectronicSignaturesDefinition));
				}
				templateDefinition = templateDefinitions.FirstOrDefault(predicate);
			}
			// For example, a group holding [Analysis] with no matching template definition ends up
			// with [Analysis, ElectronicSignatures], where the default has all four operations
			// true.
			definitionTarget.Definition = ReplaceDefinition(definitions, templateDefinition ?? DefaultElectronicSignaturesDefinition);
		}

		private void UpdateScripting(AuthorisationGroupsGroup templateGroup, AuthorisationGroupsGroup group)
		{
			AuthorisationGroupsGroup target = group;
			AuthorisationGroupsGroupDefinition[] definitions = group.Definition;
			AuthorisationGroupsGroupDefinition templateDefinition;
			if (templateGroup == null)
			{
				templateDefinition = null;
			}
			else
			{
				IEnumerable<AuthorisationGroupsGroupDefinition> templateDefinitions = templateGroup.Definition;
				Func<AuthorisationGroupsGroupDefinition, bool> predicate = DefinitionPredicates.ScriptingMatcher;
				if (predicate == null)
				{
					predicate = (DefinitionPredicates.ScriptingMatcher = new Func<AuthorisationGroupsGroupDefinition, bool>(DefinitionPredicates.Instance.IsScriptingDefinition));
				}
				templateDefinition = templateDefinitions.FirstOrDefault(predicate);
			}
			// Same flow as the electronic-signatures definition, but the signing-rights properties
			// are not touched here.
			target.Definition = ReplaceDefinition(definitions, templateDefinition ?? DefaultScriptingDefinition);
		}

		/// <summary>
		/// Builds and returns a new array from a copy of the input. Only the first entry whose Id
		/// matches is replaced, so [A, Scripting, Scripting] with a new Scripting becomes [A, new,
		/// Scripting]. With no match, the definition is appended at the end.
		/// </summary>
		private AuthorisationGroupsGroupDefinition[] ReplaceDefinition(AuthorisationGroupsGroupDefinition[] definitions, AuthorisationGroupsGroupDefinition definition)
		{
			DefinitionIdMatcher definitionIdMatcher = new DefinitionIdMatcher();
			definitionIdMatcher.Definition = definition;
			// A group with no existing definitions starts from an empty list.
			List<AuthorisationGroupsGroupDefinition> list = (definitions ?? new AuthorisationGroupsGroupDefinition[0]).ToList();
			int index = list.FindIndex(definitionIdMatcher.MatchesDefinition);
			if (index > -1)
			{
				list[index] = definitionIdMatcher.Definition;
			}
			else
			{
				list.Add(definitionIdMatcher.Definition);
			}
			return list.ToArray();
		}

		[Serializable]
		private sealed class DefinitionPredicates
		{
			/// <summary>
			/// This single shared instance supplies the methods behind the cached matcher
			/// delegates.
			/// </summary>
			public static readonly DefinitionPredicates Instance = new DefinitionPredicates();

			public static Func<AuthorisationGroupsGroupDefinition, bool> ElectronicSignaturesMatcher;

			public static Func<AuthorisationGroupsGroupDefinition, bool> ScriptingMatcher;

			internal bool IsElectronicSignaturesDefinition(AuthorisationGroupsGroupDefinition definition)
			{
				return StringEquality.AreEqual(definition.Id, ElectronicSignaturesId);
			}

			internal bool IsScriptingDefinition(AuthorisationGroupsGroupDefinition definition)
			{
				return StringEquality.AreEqual(definition.Id, ScriptingId);
			}
		}

		/// <summary>
		/// Holds the current group so that MatchesGroup, used as a FirstOrDefault predicate, can
		/// compare each template candidate's Id with it.
		/// </summary>
		private sealed class GroupIdMatcher
		{
			public AuthorisationGroupsGroup Group;

			internal bool MatchesGroup(AuthorisationGroupsGroup candidate)
			{
				return StringEquality.AreEqual(candidate.Id, Group.Id);
			}
		}

		/// <summary>
		/// Holds the definition being inserted so that MatchesDefinition, used by FindIndex, can
		/// find an existing entry with the same Id.
		/// </summary>
		private sealed class DefinitionIdMatcher
		{
			public AuthorisationGroupsGroupDefinition Definition;

			internal bool MatchesDefinition(AuthorisationGroupsGroupDefinition candidate)
			{
				return StringEquality.AreEqual(candidate.Id, Definition.Id);
			}
		}
	}
}
