namespace WELDAZO.Runner.Commands.Enums
{
    /// <summary>
    /// What an event trigger on the track asks for: a tutorial step, or a lane restriction.
    /// </summary>
    public enum TrackEventType
    {
        None,
        TutorialLeft,
        TutorialRight,
        TutorialJump,
        TutorialSlide,
        TutorialDoubleTap,
        TutorialFinish,
        RestrictLanes,
        UnrestrictLanes
    }
}
