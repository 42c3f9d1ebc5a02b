/*
 * Opens the account view as a modal and fills it from AccountInfo. A non-empty name is copied; an
 * empty name leaves the view's name untouched. The avatar comes from AccountInfo or from the guest
 * avatar list.
 */
using strange.extensions.command.impl;
using WELDAZO.Generic.Extensions;
using WELDAZO.Runner.Model;
using WELDAZO.Runner.Model.Config;
using WELDAZO.Runner.Signals;
using WELDAZO.Runner.Views;

namespace WELDAZO.Runner.Commands
{
	public class ShowNewAccountCommand : Command
	{
		[Inject]
		public AccountInfo AccountInfo { get; set; }

		[Inject]
		public IRootUIViewManager ViewManager { get; set; }

		[Inject]
		public IRunnerConfig Config { private get; set; }
		
		public override void Execute()
		{
		    AccountView accountView = ViewManager.ShowModal<AccountView>();
            if (!string.IsNullOrEmpty(AccountInfo.Name))
            {
                accountView.Name = AccountInfo.Name;
            }
            if (!string.IsNullOrEmpty(AccountInfo.Avatar))
            {
                accountView.Avatar = AccountInfo.Avatar;
            }
            else
            {
                // With no avatar given, a random entry from the guest avatars config table is
                // shown.
                accountView.Avatar = Config.GetTable<GuestAvatarsConfigTable>().Avatars().RandomElement();
            }
		}
	}
}
