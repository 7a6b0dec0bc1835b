/*
 * Lifecycle of every game entity: Initialize, updates before and after the physics step, an update
 * before the scene is drawn, and Dispose; IsDisposed reports whether it has been torn down.
 */
namespace NinjaCrash.Game
{
    public interface IGameEntity
    {
        void Initialize(GameEntityManager gameEntityManager);
        void PreWorldStepUpdate(float elapsedSeconds);
        void PostWorldStepUpdate(float elapsedSeconds);
        void PreSceneDrawUpdate(float elapsedSeconds);
        void Dispose(GameEntityManager gameEntityManager);
        bool IsDisposed { get; }
    }
}
