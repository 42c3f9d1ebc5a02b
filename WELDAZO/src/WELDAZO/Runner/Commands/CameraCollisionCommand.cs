/*
 * A Strange IoC command that forwards the injected CameraCollisionParams unchanged to
 * CameraTunnelSignal. Both are supplied by injection before Execute runs.
 */
using WELDAZO.Runner.Params;
using WELDAZO.Runner.Signals;

namespace WELDAZO.Runner.Commands
{
    public class CameraCollisionCommand : strange.extensions.command.impl.Command
    {
        [Inject]
        public CameraCollisionParams CollisionParams { get; set; }
        
        [Inject]
        public CameraTunnelSignal CameraTunnelSignal { get; set; }

        public override void Execute()
        {
            this.CameraTunnelSignal.Dispatch(CollisionParams);
        }
    }
}
