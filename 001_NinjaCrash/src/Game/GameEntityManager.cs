namespace NinjaCrash.Game {
    public sealed class GameEntityManager {
        private bool _updating;
    }
}
