/*
 * Point shape backed by an SDK chunk value whose raw bytes are exposed as OutlineData, plus an NG
 * color string that notifies on change.
 */
using Dorderix.Xml;
using VMControls.RenderInterface;
using VM.PlatformSDKCS;

namespace Apps.Data.ShapeDefine
{
    /// <summary>
    /// 社区查找的点的类型
    /// </summary>
    public class Outlinepoint : Shape, IOutlinePoint
    {
        public ImvsSdkDefine.IMVS_MODULE_CHUNK_VALUE_EX_Data OutLineInfo;
        private string ngColor;

        /// <summary>
        /// Null when OutLineInfo is unset; otherwise it is whatever GetData returns for the chunk.
        /// </summary>
        public byte[] OutlineData => OutLineInfo?.GetData();

        public string NgColorA
        {
            get { return ngColor; }
            set
            {
                if (ngColor != value)
                {
                    ngColor = value; OnPropertyChanged("NgColorA");
                }
            }
        }

        public string NgColor => NgColorA;
    }
}
