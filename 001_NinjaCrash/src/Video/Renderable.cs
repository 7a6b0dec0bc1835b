using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using NinjaCrash.Templates.Video;

namespace NinjaCrash.Video
{
    public abstract class Renderable : IDisposable
    {
        private readonly Scene _scene;
        private readonly IRenderableTemplate _template;
        private SceneDepth _depth;

        internal int Order;

        protected Renderable(Scene scene, IRenderableTemplate template, SceneDepth depth)
        {
            _scene = scene;
            _template = template;
            _depth = depth;
            Visible = true;
            Scale = Vector2.One;
            Color = Vector4.One;
        }

        public bool Visible { get; set; }

        public Vector2 Position { get; set; }

        public float Rotation { get; set; }

        public Vector2 Scale { get; set; }

        public Vector4 Color { get; set; }

        public bool FlipHorizontally { get; set; }

        public SceneDepth Depth
        {
            get { return _depth; }
            set
            {
                _depth = value;
                _scene.Resort();
            }
        }

        public bool IsDisposed { get; private set; }

        public abstract Vector2 Size { get; }

        internal IRenderableTemplate Template { get { return _template; } }

        protected Scene Scene { get { return _scene; } }

        public void Dispose()
        {
            if (IsDisposed)
                return;
            IsDisposed = true;
            _scene.Remove(this);
        }

        internal abstract void Draw(SpriteBatch spriteBatch);

        // The template's Position is an offset applied before the rotation: it turns, flips and scales with the renderable.
        protected Vector2 DrawPosition(bool flipHorizontally)
        {
            Vector2 offset = _template.Position * Scale;
            if (flipHorizontally)
                offset.X = -offset.X;
            if (Rotation != 0f)
                offset = Vector2.Transform(offset, Matrix.CreateRotationZ(Rotation));
            return Position + offset;
        }

        protected SpriteEffects DrawEffects(out bool flipHorizontally)
        {
            flipHorizontally = _template.FlipHorizontally ^ FlipHorizontally;
            SpriteEffects effects = SpriteEffects.None;
            if (flipHorizontally)
                effects |= SpriteEffects.FlipHorizontally;
            if (_template.FlipVertically)
                effects |= SpriteEffects.FlipVertically;
            return effects;
        }

        protected Color DrawColor
        {
            get { return Microsoft.Xna.Framework.Color.FromNonPremultiplied(_template.Color * Color); }
        }

        protected float DrawRotation
        {
            get { return _template.Rotation + Rotation; }
        }

        protected Vector2 DrawScale
        {
            get { return _template.Scale * Scale; }
        }

        // Draws the placeholder texture stretched to a box of the given size, turning about origin (pixels in that box).
        protected void DrawPlaceholder(SpriteBatch spriteBatch, Vector2 size, Vector2 origin)
        {
            Texture2D texture = _scene.Placeholder;
            Vector2 textureSize = new Vector2(texture.Width, texture.Height);
            bool flipHorizontally;
            SpriteEffects effects = DrawEffects(out flipHorizontally);
            Vector2 scale = DrawScale;
            spriteBatch.Draw(texture, DrawPosition(flipHorizontally), null, DrawColor, DrawRotation,
                origin * textureSize / size, scale * size / textureSize, effects, 0f);
        }
    }
}
