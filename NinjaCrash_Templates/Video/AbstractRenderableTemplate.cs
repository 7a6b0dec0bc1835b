using System.Diagnostics.CodeAnalysis;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;


namespace NinjaCrash.Templates.Video {

	/// <summary>
	/// An abstract class that serves as the base class for content types that represent stuff that
	/// can be rendered on the screen.
	/// Note that this class lives in the layer shared between the game and the tools because it is referenced by the renderable resources that are
	/// referenced by screens.
	/// </summary>
	[SuppressMessage("Microsoft.Performance", "CA1814:PreferJaggedArraysOverMultidimensional")]
	public abstract class AbstractRenderableTemplate: IRenderableTemplate {

		/// <summary>
		/// Every member is optional, and omitted elements keep these initialisers: position zero,
		/// scale one, no rotation, no flips, opaque white.
		/// </summary>
		[ContentSerializer(Optional = true)]
		public Vector2 Position = Vector2.Zero;

		#region IRenderableTemplate members

		/// <summary>
		/// Each public field is mirrored by an explicit read-only property, so IRenderableTemplate
		/// users cannot write values that the serializer sets.
		/// </summary>
		Vector2 IRenderableTemplate.Position {
			get { return Position; }
		}

		[ContentSerializer(Optional = true)]
		public Vector2 Scale = Vector2.One;

		Vector2 IRenderableTemplate.Scale {
			get { return Scale; }
		}

		[ContentSerializer(Optional = true)]
		public float Rotation;

		float IRenderableTemplate.Rotation {
			get { return Rotation; }
		}

		[ContentSerializer(Optional = true)]
		public bool FlipHorizontally;

		bool IRenderableTemplate.FlipHorizontally {
			get { return FlipHorizontally; }
		}

		[ContentSerializer(Optional = true)]
		public bool FlipVertically;

		bool IRenderableTemplate.FlipVertically {
			get { return FlipVertically; }
		}

		[ContentSerializer(Optional = true)]
		public Vector4 Color = Vector4.One;

		Vector4 IRenderableTemplate.Color {
			get { return Color; }
		}

		/// <summary>
		/// When omitted, this takes the enum's zero value.
		/// </summary>
		[ContentSerializer(Optional = true)]
		public SamplerStateType SamplerStateType;

		SamplerStateType IRenderableTemplate.SamplerStateType {
			get { return SamplerStateType; }
		}

		/// <summary>
		/// When omitted, Effect stays null.
		/// </summary>
		[ContentSerializer(Optional = true)]
		public EffectTemplate Effect;

		EffectTemplate IRenderableTemplate.Effect {
			get { return Effect; }
		}

		[ContentSerializer(Optional = true)]
		public int RelativeDepth;

		int IRenderableTemplate.RelativeDepth {
			get { return RelativeDepth; }
		}

		/// <summary>
		/// Abstract so that each concrete renderable template reports its own kind.
		/// </summary>
		public abstract RenderableType Type {
			get;
		}

		#endregion
	}
}
