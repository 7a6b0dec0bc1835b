/*
 * Debug overlay drawing the physics world's fixtures; Match adds it when launch parameters ask.
 * Draw maps world metres to pixels over the virtual screen.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using FarseerPhysics.DebugView;
using FarseerPhysics.Dynamics;
using NinjaCrash.Circus;
using NinjaCrash.Video;

namespace NinjaCrash.Game.Components
{
    public sealed partial class PhysicsOverlay : DrawableGameComponent
    {
        public World World { get { return _world; } }

        protected override void UnloadContent() { _debugView.Dispose(); _content.Dispose(); }

        public override void Update(GameTime gameTime) {}

        private readonly World _world;
        private ContentManager _content;
        private DebugViewXNA _debugView;

        public PhysicsOverlay(Microsoft.Xna.Framework.Game game, World world) : base(game) { _world = world; }

        protected override void LoadContent()
        {
            // A plain content manager for the debug view's own assets, disposed on unload.
            _content = new ContentManager(Game.Services, Game.Content.RootDirectory);
            _debugView = new DebugViewXNA(_world);
            _debugView.LoadContent(GraphicsDevice, _content);
        }

        public override void Draw(GameTime gameTime)
        {
            Matrix projection = Matrix.CreateOrthographicOffCenter(0f, Scene.VirtualWidth, Scene.VirtualHeight, 0f, 0f, 1f);
            // Scales metres to pixels.
            Matrix view = Matrix.CreateScale(GameConstants.PixelsPerMeter);
            _debugView.RenderDebugData(ref projection, ref view);
        }
    }
}
