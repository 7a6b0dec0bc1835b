/*
 * Game component that calls Update on every gamepad input source once per frame; NCGame adds it
 * before any other component.
 */
using Microsoft.Xna.Framework;

namespace NinjaCrash.Game.Components
{
    public sealed class InputSourceUpdater : GameComponent
    {
        public InputSourceUpdater(Microsoft.Xna.Framework.Game game) : base(game) { }

        public override void Update(GameTime gameTime)
        {
            foreach (GamePadInputSource inputSource in GamePadInputSource.All)
            {
                inputSource.Update();
            }
        }
    }
}
