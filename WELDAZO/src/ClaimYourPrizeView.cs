/*
 * Raises ClaimPrizePressed when its button handler is called.
 */
using System;
using WELDAZO.Generic.Extensions;
using UnityEngine;

public class ClaimYourPrizeView : MonoBehaviour {

    public event Action ClaimPrizePressed;

    public void OnButtonPressed()
    {
        ClaimPrizePressed.Dispatch();
    }
}
