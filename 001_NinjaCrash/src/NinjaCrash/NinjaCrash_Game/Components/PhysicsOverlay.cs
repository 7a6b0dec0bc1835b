using Microsoft.Xna.Framework;
using FarseerPhysics.DebugView;
using FarseerPhysics.Dynamics;
using NinjaCrash.Circus;
using NinjaCrash.Video;
using NinjaCrash.Video.Graphics;

namespace NinjaCrash.Game.Components
{
    public sealed partial class PhysicsOverlay : DrawableGameComponent
    {
        public World World { get { return _world; } }

        protected override void UnloadContent() { _content.Dispose(); }

        public override void Update(GameTime gameTime) {}
    }
}
