using Microsoft.Xna.Framework.Content.Pipeline;
using Microsoft.Xna.Framework.Content.Pipeline.Serialization.Compiler;

namespace NinjaCrash.Pipeline
{
    /// <summary>
    /// Writes an archive as <c>NinjaCrash.ArchiveReader</c> reads it: the entry count, then each entry's name and object.
    /// </summary>
    [ContentTypeWriter]
    public sealed class ArchiveWriter : ContentTypeWriter<ArchiveContent>
    {
        protected override void Write(ContentWriter output, ArchiveContent value)
        {
            output.Write(value.Entries.Count);
            foreach (var entry in value.Entries)
            {
                output.Write(entry.Key);
                output.WriteObject(entry.Value);
            }
        }

        public override string GetRuntimeReader(TargetPlatform targetPlatform)
        {
            return "NinjaCrash.ArchiveReader, NinjaCrash_Game";
        }
    }
}
