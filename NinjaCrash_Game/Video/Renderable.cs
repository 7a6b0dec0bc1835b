/*
 * Base of all drawable scene items: the constructor inserts the item into its scene's draw list,
 * Dispose removes it, and the scene calls Draw with its placeholder texture. Instance settings
 * combine with the template's: colours and scales multiply, rotations add and flips cancel by XOR.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using NinjaCrash.Templates.Video;

namespace NinjaCrash.Video
{
    public abstract class Renderable : IDisposable
    {
        internal readonly Scene Scene;
        internal readonly IRenderableTemplate Template;
        internal readonly SceneDepth Depth;
        internal Vector2 Origin;

        protected Renderable(Scene scene, IRenderableTemplate template, SceneDepth depth)
        {
            Scene = scene;
            Template = template;
            Depth = depth;
            // Depth and Template are set first because Insert orders the list by them.
            scene.Insert(this);
        }

        public bool Visible { get; set; } = true;
        public Vector2 Position { get; set; }
        public float Rotation { get; set; }
        public Vector2 Scale { get; set; } = Vector2.One;
        public Vector4 Color { get; set; } = Vector4.One;
        public bool FlipHorizontally { get; set; }
        public virtual Vector2 Size => new Vector2(64f);

        public void Dispose() => Scene.Renderables.Remove(this);

        // The template's Position is an offset rotated with the renderable; the placeholder is stretched to Size.
        internal void Draw(SpriteBatch spriteBatch, Texture2D texture)
        {
            // A flipped template on a flipped instance draws unflipped.
            bool flip = Template.FlipHorizontally ^ FlipHorizontally;
            // The template offset is scaled, mirrored in x when flipped, then rotated; e.g. offset
            // (10,0) with a flip and rotation of 90° ends up (0,-10) from Position.
            Vector2 position = Position + Vector2.Transform(Template.Position * Scale * new Vector2(flip ? -1f : 1f, 1f), Matrix.CreateRotationZ(Rotation));
            SpriteEffects effects = (flip ? SpriteEffects.FlipHorizontally : 0) | (Template.FlipVertically ? SpriteEffects.FlipVertically : 0);
            // Colours are treated as straight alpha and converted to the premultiplied form the
            // default sprite-batch blending expects.
            Color color = Microsoft.Xna.Framework.Color.FromNonPremultiplied(Template.Color * Color);
            if (this is BitmapText text)
                spriteBatch.DrawString(text.Font, text.Text, position, color, Template.Rotation + Rotation, Origin, Template.Scale * Scale, effects, 0f);
            else
            {
                // Ratio of the wanted size to the texture's; e.g. Size 100×50 on a 64×64 texture
                // gives (1.5625, 0.78125). The draw scale multiplies by it and the origin divides
                // by it, so Origin stays in Size units.
                Vector2 size = Size / new Vector2(texture.Width, texture.Height);
                spriteBatch.Draw(texture, position, null, color, Template.Rotation + Rotation, Origin / size, Template.Scale * Scale * size, effects, 0f);
            }
        }
    }
}
