namespace NinjaCrash
{
    using Microsoft.Xna.Framework.Content;

    /// <summary>
    /// Defines a reader for <see cref="Archive"/> objects.
    /// </summary>
    public sealed class ArchiveReader : ContentTypeReader<Archive>
    {
        /// <summary>
        /// Deserializes an <see cref="Archive"/> object from a content file.
        /// </summary>
        protected override Archive Read(ContentReader input, Archive existingInstance)
        {
            // The layout is an entry count, then a name and an object for each entry. The count
            // also sizes the dictionary.
            int count = input.ReadInt32();
            var result = new Archive(input.AssetName, count);

            for (int i = 0; i < count; ++i)
            {
                // Drat - BinaryReader has no way to skip a string!
                string entryName = input.ReadString();
                // Entries carry no length, so each object must be read in full before the next
                // name.
                object asset = input.ReadObject<object>();
                result.AddEntry(entryName, asset);
            }

            return result;
        }
    }
}
