/*
 * Keeps renderables in draw order and draws them through one sprite batch scaled from a 1280×720
 * virtual screen to the viewport. Renderables put themselves in via Insert when constructed and
 * take themselves out on Dispose; Clear drops them all. Update advances only sprite animations,
 * and Draw hands each visible renderable the same placeholder texture.
 */
using System.Collections.Generic;
using System.Linq;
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

        internal readonly ContentManager Content;
        internal readonly List<Renderable> Renderables = new List<Renderable>();
        private readonly SpriteBatch _spriteBatch;

        public Scene(GraphicsDevice graphics, ContentManager content)
        {
            Content = content;
            _spriteBatch = new SpriteBatch(graphics);
        }

        /// <summary>
        /// Any template type other than static image and sprite instance is treated as bitmap text.
        /// </summary>
        public Renderable Add(IRenderableTemplate template, SceneDepth depth) => template.Type switch
        {
            RenderableType.StaticImage => Add((StaticImageTemplate)template, depth),
            RenderableType.SpriteInstance => Add((SpriteInstanceTemplate)template, depth),
            _ => Add((BitmapTextTemplate)template, depth)
        };

        public StaticImage Add(StaticImageTemplate template, SceneDepth depth) => new StaticImage(this, template, depth);
        public SpriteInstance Add(SpriteInstanceTemplate template, SceneDepth depth) => new SpriteInstance(this, template, depth);
        public BitmapText Add(BitmapTextTemplate template, SceneDepth depth) => new BitmapText(this, template, depth);

        // Kept in drawing order: by SceneDepth, RelativeDepth, then order added.
        internal void Insert(Renderable renderable)
        {
            // Inserts after the last item that draws earlier or level; e.g. with [Background 0,
            // Background 5, HUD 0] a new Background 5 matches index 1 and goes in at 2, ahead of
            // the HUD item. With no match, index -1 puts it first.
            int index = Renderables.FindLastIndex(other => other.Depth < renderable.Depth
                || other.Depth == renderable.Depth && other.Template.RelativeDepth <= renderable.Template.RelativeDepth);
            Renderables.Insert(index + 1, renderable);
        }

        public void Update(float elapsedSeconds)
        {
            foreach (SpriteInstance sprite in Renderables.OfType<SpriteInstance>())
                sprite.Advance(elapsedSeconds);
        }

        public void Draw()
        {
            Viewport viewport = _spriteBatch.GraphicsDevice.Viewport;
            // Every renderable that is not text draws with this one texture, stretched to its
            // Size.
            Texture2D texture = Content.Load<Texture2D>("textures\\placeholder");
            // Deferred mode keeps submission order, so the list order decides what ends up on top.
            _spriteBatch.Begin(SpriteSortMode.Deferred, null, null, null, null, null,
                Matrix.CreateScale((float)viewport.Width / VirtualWidth, (float)viewport.Height / VirtualHeight, 1f));
            foreach (Renderable renderable in Renderables)
                if (renderable.Visible)
                    renderable.Draw(_spriteBatch, texture);
            _spriteBatch.End();
        }

        public void Clear() => Renderables.Clear();
    }
}
