using Dorderix.Xml;

namespace Apps.Data.ShapeDefine
{
    public class HsiList : Shape
    {
        public float ModelHData;
        public float ModelSData;
        public float ModelIData;
        public float SampleHData;
        public float SampleSData;
        public float SampleIData;
    }
}
