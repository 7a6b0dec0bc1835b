using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using NinjaCrash.Templates.Video;

namespace NinjaCrash.Video
{
    public sealed class Scene
    {
        public const int VirtualWidth = 1280;
        public const int VirtualHeight = 720;

        private readonly GraphicsDevice _graphics;
        private readonly ContentManager _content;
        private readonly SpriteBatch _spriteBatch;
        private readonly List<Renderable> _renderables = new List<Renderable>();
        private Texture2D _placeholder;
        private SpriteFont _font;
        private int _nextOrder;
        private bool _sorted;

        public Scene(GraphicsDevice graphics, ContentManager content)
        {
            _graphics = graphics;
            _content = content;
            _spriteBatch = new SpriteBatch(graphics);
            Transform = Matrix.Identity;
        }

        public Matrix Transform { get; set; }

        internal ContentManager Content { get { return _content; } }

        internal Texture2D Placeholder
        {
            get { return _placeholder ?? (_placeholder = _content.Load<Texture2D>("textures\\placeholder")); }
        }

        internal SpriteFont Font
        {
            get { return _font ?? (_font = _content.Load<SpriteFont>("fonts\\default")); }
        }

        public Renderable Add(IRenderableTemplate template, SceneDepth depth)
        {
            switch (template.Type)
            {
                case RenderableType.StaticImage:
                    return Add((StaticImageTemplate)template, depth);
                case RenderableType.SpriteInstance:
                    return Add((SpriteInstanceTemplate)template, depth);
                default:
                    return Add((BitmapTextTemplate)template, depth);
            }
        }

        public StaticImage Add(StaticImageTemplate template, SceneDepth depth)
        {
            return Insert(new StaticImage(this, template, depth));
        }

        public SpriteInstance Add(SpriteInstanceTemplate template, SceneDepth depth)
        {
            return Insert(new SpriteInstance(this, template, depth));
        }

        public BitmapText Add(BitmapTextTemplate template, SceneDepth depth)
        {
            return Insert(new BitmapText(this, template, depth));
        }

        private T Insert<T>(T renderable) where T : Renderable
        {
            renderable.Order = _nextOrder++;
            _renderables.Add(renderable);
            _sorted = false;
            return renderable;
        }

        internal void Remove(Renderable renderable)
        {
            _renderables.Remove(renderable);
            _sorted = false;
        }

        internal void Resort()
        {
            _sorted = false;
        }

        public void Update(float elapsedSeconds)
        {
            for (int i = 0; i < _renderables.Count; i++)
            {
                SpriteInstance sprite = _renderables[i] as SpriteInstance;
                if (sprite != null)
                    sprite.Advance(elapsedSeconds);
            }
        }

        public void Draw()
        {
            if (!_sorted)
            {
                _renderables.Sort(Compare);
                _sorted = true;
            }

            Viewport viewport = _graphics.Viewport;
            Matrix matrix = Transform * Matrix.CreateScale((float)viewport.Width / VirtualWidth, (float)viewport.Height / VirtualHeight, 1f);
            SamplerState current = null;
            foreach (Renderable renderable in _renderables)
            {
                if (!renderable.Visible)
                    continue;
                SamplerState sampler = renderable.Template.SamplerStateType == SamplerStateType.LinearWrap ? SamplerState.LinearWrap : SamplerState.LinearClamp;
                if (sampler != current)
                {
                    if (current != null)
                        _spriteBatch.End();
                    _spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.AlphaBlend, sampler, null, null, null, matrix);
                    current = sampler;
                }
                renderable.Draw(_spriteBatch);
            }
            if (current != null)
                _spriteBatch.End();
        }

        public void Clear()
        {
            foreach (Renderable renderable in _renderables.ToArray())
                renderable.Dispose();
        }

        private static int Compare(Renderable x, Renderable y)
        {
            int result = ((int)x.Depth).CompareTo((int)y.Depth);
            if (result == 0)
                result = x.Template.RelativeDepth.CompareTo(y.Template.RelativeDepth);
            if (result == 0)
                result = x.Order.CompareTo(y.Order);
            return result;
        }
    }
}
