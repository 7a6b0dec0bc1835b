/*
 * Describes a bitmap text renderable. When left out, String becomes empty instead of null, Origin
 * becomes zero and the font asset name stays null.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;

namespace NinjaCrash.Templates.Video
{
	public sealed class BitmapTextTemplate : AbstractRenderableTemplate
	{
		[ContentSerializer ( Optional = true )]
		public string String = string.Empty;

		[ContentSerializer ( Optional = true )]
		public string BitmapFontAssetName;

		[ContentSerializer ( Optional = true )]
		public Vector2 Origin = Vector2.Zero;

		public override RenderableType Type => RenderableType.BitmapText;
	}
}
