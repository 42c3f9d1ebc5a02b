/*
 * A Strange command class that declares no members of its own.
 */
using strange.extensions.command.impl;

namespace WELDAZO.Runner.Commands
{
	public class GenerateLevelSegmentsCommand : Command
	{

	}
}
