/*
 * A Strange command injected with the loaded scene value and the root UI view manager. Its Execute
 * body contains no statements.
 */
using strange.extensions.command.impl;
using WELDAZO.Runner.Controllers;
using WELDAZO.Runner.Model;
using WELDAZO.Runner.Signals;
using WELDAZO.Runner.Views;
using UnityEngine;

namespace WELDAZO.Runner.Commands
{
	public class NewLevelLoadedCommand : Command
	{
		[Inject]
		public Consts.Scene Scene
		{
			get;
			set;
		}

		[Inject]
		public IRootUIViewManager RootUIViewManager { get; set; }

		public override void Execute()
		{
			
		}
	}
}
