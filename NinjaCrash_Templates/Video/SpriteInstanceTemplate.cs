using System.Diagnostics.CodeAnalysis;
using Microsoft.Xna.Framework.Content;


namespace NinjaCrash.Templates.Video {

	/// <summary>
	/// Content type for a sprite that can be rendered on the screen.
	/// Note that this class lives in the layer shared between the game and the tools because it is referenced by the renderable resources that are
	/// referenced by screens.
	/// </summary>
	public sealed class SpriteInstanceTemplate: AbstractRenderableTemplate {
		/// <summary>
		/// SkinAssetName is not optional, so its element must be present in the content.
		/// </summary>
		public string SkinAssetName;

		/// <summary>
		/// Omitted elements keep these values: animation "default", rate 1, looping on, and start
		/// time 0.
		/// </summary>
		[ContentSerializer(Optional = true)]
		public string Animation = "default";

		[ContentSerializer(Optional = true)]
		public float PlaybackRate = 1f;

		[ContentSerializer(Optional = true)]
		public bool Loop = true;

		[ContentSerializer(Optional = true)]
		public float StartTime;

		public override RenderableType Type {
			get { return RenderableType.SpriteInstance; }
		}
	}
}
