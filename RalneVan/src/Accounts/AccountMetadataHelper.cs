/*
 * Edits an account's user metadata: copies it into a dictionary, lets the caller's modifier change
 * that copy, then returns the manager's UpdateAccountMetadata task.
 */
using System.Collections.Generic;
using JetBrains.Annotations;
using RalneVan.Impl;

namespace RalneVan.Accounts
{
	public static class AccountMetadataHelper
	{
		[NotNull]
		public static ITask<IAccount> ModifyAccountMetadata([NotNull] this IAccountManager mgr, [NotNull] IAccount account, System.Action<IDictionary<string, object>> modifier)
		{
			var parameters = account.User.Metadata.CopyToDictionary();

			modifier(parameters);

			var task = mgr.UpdateAccountMetadata(account.Id, parameters);

			return task;
		}
	}
}
