using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using Microsoft.Xna.Framework.Content;


namespace NinjaCrash.Templates.Video {

	/// <summary>
	/// Content type that represents an effect that should be applied when rendering another piece of content like a <see cref="SpriteInstanceTemplate"/> or a <see cref="StaticImageTemplate" />.
	/// Note that this class lives in the layer shared between the game and the tools because it is referenced by the renderable resources that are
	/// referenced by screens.
	/// </summary>
	public sealed class EffectTemplate {
		/// <summary>
		/// A struct field cannot have an initialiser here, so the default PlaybackRate is set in
		/// the EffectTemplate constructor.
		/// </summary>
		public struct AnimationTemplate {
			[ContentSerializer(AllowNull = false)]
			public string TimeParameterName;

			[ContentSerializer(Optional = true)]
			public float PlaybackRate;

			[ContentSerializer(Optional = true)]
			public float StartTime;
		}

		/// <summary>
		/// AssetName must be non-null. Parameters is optional and stays null when omitted.
		/// </summary>
		[ContentSerializer(AllowNull = false)]
		public string AssetName;

		[SuppressMessage("Microsoft.Performance", "CA1819:PropertiesShouldNotReturnArrays")]
		[SuppressMessage("Microsoft.Usage", "CA2227:CollectionPropertiesShouldBeReadOnly")]
		[ContentSerializer(Optional = true)]
		public Dictionary<string, object> Parameters;

		[ContentSerializer(Optional = true)]
		public AnimationTemplate Animation;

		/// <summary>
		/// Without this line, an omitted PlaybackRate would be 0. With it, an omitted rate is 1,
		/// while StartTime stays 0.
		/// </summary>
		public EffectTemplate() {
			this.Animation.PlaybackRate = 1f;
		}
	}
}
