using System.IO;
using System.Xml;
using Microsoft.Xna.Framework.Content.Pipeline;
using Microsoft.Xna.Framework.Content.Pipeline.Serialization.Intermediate;

namespace NinjaCrash.Pipeline
{
    /// <summary>
    /// Imports "name.archive" as an archive of every XML asset in the folder "name" beside it; an entry is named
    /// by its path in that folder without extension, e.g. "parameters\ninja".
    /// </summary>
    [ContentImporter(".archive", DisplayName = "Archive Importer - NinjaCrash", DefaultProcessor = "PassThroughProcessor")]
    public sealed class ArchiveImporter : ContentImporter<ArchiveContent>
    {
        public override ArchiveContent Import(string filename, ContentImporterContext context)
        {
            var result = new ArchiveContent();
            string folder = Path.Combine(Path.GetDirectoryName(filename), Path.GetFileNameWithoutExtension(filename));
            foreach (string file in Directory.GetFiles(folder, "*.xml", SearchOption.AllDirectories))
            {
                string entryName = Path.ChangeExtension(Path.GetRelativePath(folder, file), null).Replace('/', '\\');
                using (XmlReader reader = XmlReader.Create(file))
                {
                    result.Entries.Add(entryName, IntermediateSerializer.Deserialize<object>(reader, file));
                }
                context.AddDependency(file);
            }
            return result;
        }
    }
}
