namespace NinjaCrash.Game.GameEntities.Hazards
{
    internal interface ISpike : IHazard, IGameEntity
    {
        /// <summary>
        /// Create an impact spark.
        /// </summary>
        void CreateImpactEffect();
        /// <summary>
        /// Raised with the spike itself as sender when it pierces something.
        /// </summary>
        event NinjaCrash.EventHandler<ISpike, System.EventArgs> PiercedSomething;
    }
}
