namespace LanvoTo.ImageView
{
    /// <summary>
    /// The drawing tool armed on an image view; Default means none (the view pans).
    /// </summary>
    public enum RoiUIType
    {
        Default,
        DorderixTool,
        DorderixCoverRoi,
        DorderixCoverCircleRoi,
        DorderixCoverCircleRoi2,
        DorderixCircleArcRoi,
        DorderixCircleCaliperRoi,
        DorderixCircleMesRoi,
        DorderixLineRoi,
        DorderixLineCaliperRoi,
        DorderixIndexPointRoi,
        DorderixPointRoi,
        DorderixPath,
        DorderixPolygonRoi,
        DorderixXY,
        Rectangle,
    }
}
