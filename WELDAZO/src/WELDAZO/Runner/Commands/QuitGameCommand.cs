/*
 * A Strange command whose Execute asks Unity to close the application through Application.Quit.
 */
using UnityEngine;
using strange.extensions.command.impl;
using WELDAZO.Runner.Model;
using WELDAZO.Runner.Views;

namespace WELDAZO.Runner.Commands
{
	public class QuitGameCommand : Command
	{
		public override void Execute()
		{
			Application.Quit();
		}
	}
}
