/*
 * Configures the loading screen: a loading message, a set of tip renderables, a continue prompt
 * with a flash period, and two background colours. Every renderable here is marked
 * AllowNull=false, so the content must supply each one.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using NinjaCrash.Templates.Video;

namespace NinjaCrash.Templates.Parameters
{
	public sealed class LoadingScreenParameters
	{
		public LoadingMessageParameters LoadingMessage;

		[ContentSerializer ( AllowNull = false )]
		public IRenderableTemplate[] Tips;

		public ContinuePromptParameters ContinuePrompt;

		public Vector4 TipsBackgroundColor;

		public Vector4 WaitBackgroundColor;

		public struct ContinuePromptParameters
		{
			[ContentSerializer ( AllowNull = false )]
			public IRenderableTemplate Renderable;

			public float FlashPeriod;
		}

		public struct LoadingMessageParameters
		{
			[ContentSerializer ( AllowNull = false )]
			public IRenderableTemplate Renderable;
		}
	}
}
