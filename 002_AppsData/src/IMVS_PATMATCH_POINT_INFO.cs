/*
 * Holds one matched outline point: its position, score and index.
 */
namespace Apps.Data
{
    public struct IMVS_PATMATCH_POINT_INFO
    {
        public float MatchOutlineX;
        public float MatchOutlineY;
        public float MatchOutlineScore;
        public int MatchOutlineIndex;
    }
}
