// Part of the NGUI stand-in (a small working replacement of the NGUI UI library).
// UIWidgetContainer: the common base of NGUI's controls (buttons, toggles, bars).
using UnityEngine;

public class UIWidgetContainer : MonoBehaviour
{
}
