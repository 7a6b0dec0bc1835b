using System;
using Microsoft.Xna.Framework.Content;

namespace NinjaCrash.Video
{
    /// <summary>
    /// An immutable animation.
    /// </summary>
    public sealed class Animation
    {
        /// <summary>
        /// The content pipeline writes this private field directly as element "Duration", so loaded
        /// animations skip the constructor's positive-duration check.
        /// </summary>
        [ContentSerializer(ElementName = "Duration")]
        float _duration;

        // Crap constructor for deserialization
        private Animation()
        {
        }

        /// <summary>
        /// Creates a new animation.
        /// </summary>
        /// <param name="duration">The duration of the animation in seconds.</param>
        public Animation(float duration)
        {
            // Zero is rejected as well as negatives.
            if (duration <= 0)
                throw new ArgumentException("Duration must be positive.", "duration");

            _duration = duration;
        }

        /// <summary>
        /// The duration of the animation in seconds.
        /// </summary>
        public float Duration { get { return _duration; } }
    }
}
