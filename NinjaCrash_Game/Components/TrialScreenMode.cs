/*
 * Selects TrialScreen's renderables. NCGame uses NextLevel when the next campaign level is
 * playable in the trial, and ContinueTrial otherwise.
 */
namespace NinjaCrash.Game.Components
{
    internal enum TrialScreenMode
    {
        NextLevel,
        ContinueTrial
    }
}
