/*
 * Names the stages of a game update: not updating, timeline, before the physics step, the step,
 * after it, and the update before drawing.
 */
namespace NinjaCrash.Game
{
    public enum UpdatePhase
    {
        NotUpdating,
        Timeline,
        PreWorldStep,
        WorldStep,
        PostWorldStep,
        PreSceneDraw
    }
}
