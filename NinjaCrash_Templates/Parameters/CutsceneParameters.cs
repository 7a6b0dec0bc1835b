/*
 * Base settings for a cutscene, also extended by the campaign ending: optional music, required
 * background, foreground and fade arrays, and a FinishTime. Each fade pairs two colors stored as
 * Vector4 with a start time and a duration.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using NinjaCrash.Templates.Video;

namespace NinjaCrash.Templates.Parameters
{
    public class CutsceneParameters
    {
        public struct FadeParameters
        {
            public Vector4 FromColor;
            public Vector4 ToColor;
            public float StartTime;
            public float Duration;
        }


        [ContentSerializer(Optional = true)]
        public string MusicAssetName;
        [ContentSerializer(AllowNull = false)]
        public IRenderableTemplate[] Backgrounds;
        [ContentSerializer(AllowNull = false)]
        public IRenderableTemplate[] Foregrounds;
        [ContentSerializer(AllowNull = false)]
        public FadeParameters[] Fades;
        public float FinishTime;
    }
}
