/*
 * Defines five kinds of score display and a parameter interface with a read-only unsigned score, a
 * settable avatar texture and a settable online flag.
 */
using WELDAZO.Generic;
using WELDAZO.Runner.Controllers;
using UnityEngine;

namespace WELDAZO.Runner.Controllers
{
    public enum HUDBeatingStateType
    {
        ShowScores,
        ShowNextScores,
        ShowContestScores,
        ShowContestScoresUpPosition,
        ShowContestScoresDownPosition
    }
    
    public interface IHUDBeatingStateParams
    {
        uint ShowingScore { get; }
        Texture Avatar { get; set; }
        bool Online { get; set; }
    }
}
