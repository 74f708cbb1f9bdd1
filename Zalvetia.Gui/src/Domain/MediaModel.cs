/*
 * Describes a media file by name and path with an optional position.
 */
namespace Zalvetia.Gui.Domain
{
    public class MediaModel
    {
        public int Index { get; set; }
        public  string Name { get; set; }
        public  string Path { get; set; }
        /// <summary>
        /// Zero-pads the index to three digits: 7 gives 007, 1234 stays 1234, and the two-argument
        /// constructor leaves it at 000.
        /// </summary>
        public string IndexFormat { get { return $"{Index:000}"; } }

        public MediaModel(string name, string path)
        {
            Name = name;
            Path = path;
        }

        public MediaModel(int index, string name, string path)
        {
            Index = index;
            Name = name;
            Path = path;
        }
    }
}
