using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using NinjaCrash.Templates.Video;

namespace NinjaCrash.Video
{
    public sealed class SpriteInstance : Renderable
    {
        private static readonly Vector2 FrameSize = new Vector2(64f, 64f);

        private readonly Sprite _sprite;
        private bool _loop;

        internal SpriteInstance(Scene scene, SpriteInstanceTemplate template, SceneDepth depth)
            : base(scene, template, depth)
        {
            _sprite = scene.Content.Load<Sprite>(template.SkinAssetName);
            PlaybackRate = template.PlaybackRate;
            Play(new StringId(template.Animation), template.Loop);
            AnimationTime = template.StartTime;
        }

        public StringId CurrentAnimation { get; private set; }

        public float AnimationTime { get; set; }

        public float AnimationDuration { get; private set; }

        public float PlaybackRate { get; set; }

        public override Vector2 Size
        {
            get { return FrameSize; }
        }

        public void Play(StringId animation, bool loop)
        {
            CurrentAnimation = animation;
            _loop = loop;
            AnimationTime = 0f;
            try
            {
                AnimationDuration = _sprite.GetAnimation(animation).Duration;
            }
            catch (KeyNotFoundException)
            {
                AnimationDuration = 1f;
            }
        }

        public bool IsAnimationFinished()
        {
            return !_loop && AnimationTime >= AnimationDuration;
        }

        internal void Advance(float elapsedSeconds)
        {
            AnimationTime += elapsedSeconds * PlaybackRate;
            if (_loop)
            {
                AnimationTime %= AnimationDuration;
                if (AnimationTime < 0f)
                    AnimationTime += AnimationDuration;
            }
            else
                AnimationTime = MathHelper.Clamp(AnimationTime, 0f, AnimationDuration);
        }

        internal override void Draw(SpriteBatch spriteBatch)
        {
            DrawPlaceholder(spriteBatch, FrameSize, FrameSize / 2f);
        }
    }
}
