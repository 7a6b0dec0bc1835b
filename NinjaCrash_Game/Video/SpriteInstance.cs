/*
 * A renderable that plays named animations of a loaded sprite. The constructor loads the sprite,
 * starts the template's animation and then sets its start time; the scene's Update calls Advance,
 * which moves the time by PlaybackRate, wrapping for looped animations and clamping at the
 * duration otherwise.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using NinjaCrash.Templates.Video;

namespace NinjaCrash.Video
{
    public sealed class SpriteInstance : Renderable
    {
        private readonly Sprite _sprite;
        private bool _loop;

        internal SpriteInstance(Scene scene, SpriteInstanceTemplate template, SceneDepth depth)
            : base(scene, template, depth)
        {
            _sprite = scene.Content.Load<Sprite>(template.SkinAssetName);
            // Size is not overridden here, so it is the base 64×64 and the origin is (32,32).
            Origin = Size / 2f;
            PlaybackRate = template.PlaybackRate;
            Play(new StringId(template.Animation), template.Loop);
            // Set after Play, since Play resets the time to zero.
            AnimationTime = template.StartTime;
        }

        public StringId CurrentAnimation { get; private set; }
        public float AnimationTime { get; private set; }
        public float AnimationDuration { get; private set; }
        public float PlaybackRate { get; set; }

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
                // An animation the sprite lacks still plays, with a one-second duration.
                AnimationDuration = 1f;
            }
        }

        public bool IsAnimationFinished() => !_loop && AnimationTime >= AnimationDuration;

        internal void Advance(float elapsedSeconds)
        {
            float time = AnimationTime + elapsedSeconds * PlaybackRate;
            // The double modulo keeps backward playback in range; e.g. duration 2 and time -0.5
            // give (-0.5 % 2 + 2) % 2 = 1.5.
            AnimationTime = _loop ? (time % AnimationDuration + AnimationDuration) % AnimationDuration : MathHelper.Clamp(time, 0f, AnimationDuration);
        }
    }
}
