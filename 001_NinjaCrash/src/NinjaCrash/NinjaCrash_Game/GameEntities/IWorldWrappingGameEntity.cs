namespace NinjaCrash.Game.GameEntities
{
    internal interface IWorldWrappingGameEntity : IGameEntity
    {
        void NotifySouthOfBorder(bool verticalWrapEnabled);
    }
}
