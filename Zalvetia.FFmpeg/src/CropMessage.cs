/*
 * Carries a crop job's state, optional result state, integer progress, and two integers W and H.
 */
using System;

namespace Zalvetia.FFmpeg
{
    public class CropMessage
    {
        public VideoStateEnum State { get; set; }
        public VideoStateEnum? CropResult { get; set; }
        public int Progress { get; set; }

        public int W { get; set; }

        public int H { get; set; }
    }
}
