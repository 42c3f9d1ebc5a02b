/*
 * Frees memory: first the sound dispatcher's own cleanup, then Resources.UnloadUnusedAssets, then
 * a full managed garbage collection.
 */
using WELDAZO.Runner.Signals;
using WELDAZO.Runner.Sound;
using UnityEngine;
using UnityEngine.EventSystems;

namespace WELDAZO.Runner.Commands
{
    public class CollectGarbageCommand : strange.extensions.command.impl.Command
    {
        [Inject]
        public ISoundDispatcher SoundDispatcher { private get; set; }

        public override void Execute()
        {
            SoundDispatcher.CollectGarbage();
            // UnloadUnusedAssets is asynchronous, so the GC.Collect below runs before the
            // unloading has finished.
            Resources.UnloadUnusedAssets();
            System.GC.Collect();
        }
    }
}
