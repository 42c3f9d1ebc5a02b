/*
 * An empty Signal subclass, so dispatching it passes no arguments.
 */
using strange.extensions.signal.impl;

namespace WELDAZO.Runner.Signals
{
    public class GameStartSignal : Signal { }
}
