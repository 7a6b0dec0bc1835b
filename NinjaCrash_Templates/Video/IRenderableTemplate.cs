using Microsoft.Xna.Framework;
using System;

namespace NinjaCrash.Templates.Video
{
	/// <summary>
	/// Defines an interface for renderable templates.
	/// </summary>
	public interface IRenderableTemplate
	{
		/// <summary>
		/// Gets the offset to be applied prior to the rendering rotation.
		/// </summary>
		Vector2 Position { get; }

		/// <summary>
		/// Gets a scale to be applied prior to final rendering.
		/// </summary>
		Vector2 Scale { get; }

		/// <summary>
		/// Gets the rotation (in radians) to be applied when rendering. Applied after offset positioning.
		/// </summary>
		float Rotation { get; }

		/// <summary>
		/// Gets whether or not the object should be drawn flipped horizontally.
		/// </summary>
		bool FlipHorizontally { get; }

		/// <summary>
		/// Gets whether or not the object should be drawn flipped vertically.
		/// </summary>
		bool FlipVertically { get; }

		/// <summary>
		/// Gets a color to be applied to the object when rendering (r, g, b, a).
		/// </summary>
		Vector4 Color { get; }

		/// <summary>
		/// Gets the sampler state type to use when rendering.
		/// </summary>
		SamplerStateType SamplerStateType { get; }

		/// <summary>
		/// Gets any effect to be applied when rendering.
		/// </summary>
		EffectTemplate Effect { get; }

		/// <summary>
		/// Gets the relative depth (subdepth) to be applied when rendering. Note: NinjaCrash.SceneDepth provides a set of predefined higher-level depth values.
		/// </summary>
		int RelativeDepth { get; }

		/// <summary>
		/// Gets the type of renderable this template is for.
		/// </summary>
		RenderableType Type { get; }
	}

	/// <summary>
	/// Type of renderable template.
	/// </summary>
	public enum RenderableType
	{
		/// <summary>
		/// IRenderableTemplate.Type returns one of these kinds, and all three share the same
		/// position, scale, rotation, flip, color, sampler, effect and depth settings.
		/// </summary>
		StaticImage,
		SpriteInstance,
		BitmapText
	}
}
