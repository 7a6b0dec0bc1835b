using System.Collections.Generic;
using Microsoft.Xna.Framework.Content;

namespace NinjaCrash.Video
{
    /// <summary>
    /// An immutable sprite.
    /// </summary>
    public sealed class Sprite
    {
        [ContentSerializer(ElementName = "Animations", AllowNull = false)]
        Dictionary<StringId, Animation> _animations;

        // Crap constructor for deserialization
        private Sprite()
        {
        }

        /// <summary>
        /// Creates a new sprite with the specified animations.
        /// </summary>
        public Sprite(IDictionary<StringId, Animation> animations)
        {
            // Copies the entries, so later changes to the caller's dictionary do not reach this
            // sprite.
            _animations = new Dictionary<StringId, Animation>(animations);
        }

        /// <summary>
        /// Gets the animation with the specified ID.
        /// </summary>
        /// <param name="animationId">The ID of the animation to get.</param>
        public Animation GetAnimation(StringId animationId)
        {
            // Throws KeyNotFoundException for an unknown ID; SpriteInstance.Play relies on that.
            return _animations[animationId];
        }
    }
}
