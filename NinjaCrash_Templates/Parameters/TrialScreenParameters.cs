/*
 * Holds content parameters for the trial screen: two required renderable lists, one for the next
 * level and one for continuing the trial.
 */
using System.Diagnostics.CodeAnalysis;
using Microsoft.Xna.Framework.Content;
using NinjaCrash.Templates.Video;


namespace NinjaCrash.Templates.Parameters {

	public sealed class TrialScreenParameters {

		[SuppressMessage("Microsoft.Performance", "CA1819:PropertiesShouldNotReturnArrays")]
		[ContentSerializer(AllowNull = false)]
		public IRenderableTemplate[] NextLevelRenderables;

		[SuppressMessage("Microsoft.Performance", "CA1819:PropertiesShouldNotReturnArrays")]
		[ContentSerializer(AllowNull = false)]
		public IRenderableTemplate[] ContinueTrialRenderables;
	}
}
