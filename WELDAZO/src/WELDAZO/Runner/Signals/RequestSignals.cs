/*
 * Declares StrangeIoC signal types whose dispatch hands typed payloads to listeners.
 */
using System.Collections.Generic;
using WELDAZO.Runner.Model;
using UnityEngine;
using strange.extensions.signal.impl;

namespace WELDAZO.Runner.Signals
{
    /// <summary>
    /// Listeners receive one bool per dispatch.
    /// </summary>
    public class ShowMainMenuSignal : Signal<bool>
    {
    }

    /// <summary>
    /// Dispatch passes a list of ShopLot objects to listeners.
    /// </summary>
    public class ContestRewardReceivedSignal : Signal<List<ShopLot>>
    {
    }
}
