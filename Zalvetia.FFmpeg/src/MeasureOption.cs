/*
 * Holds the three even width-height pairs GetMeasure returns: full, stretch and adaptive sizes.
 */
namespace Zalvetia.FFmpeg
{
    public class MeasureOption
    {
        public int StretchW { get; set; }
        public int StretchH { get; set; }
        public int FullW { get; set; }
        public int FullH { get; set; }
        public int AdaptionW { get; set; }
        public int AdaptionH { get; set; }
    }
}
