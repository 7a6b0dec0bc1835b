using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;


namespace NinjaCrash.Templates.Video {

	/// <summary>
	/// Content type for an image that is rendered on the screen.
	/// Note that this class lives in the layer shared between the game and the tools because it is referenced by the renderable resources that are
	/// referenced by screens.
	/// </summary>
	public sealed class StaticImageTemplate: AbstractRenderableTemplate {
		public string ImageAssetName;

		/// <summary>
		/// When omitted, Origin stays at zero.
		/// </summary>
		[ContentSerializer(Optional = true)]
		public Vector2 Origin = Vector2.Zero;

		/// <summary>
		/// A nullable rectangle: when omitted it is null, which is distinct from any actual
		/// rectangle value.
		/// </summary>
		[ContentSerializer(Optional = true)]
		public Rectangle? Region;

		public override RenderableType Type {
			get { return RenderableType.StaticImage; }
		}
	}
}
