using System;
using VMControls.Interface;

namespace VM.Core
{
    /// <summary>
    /// CH: 存储索引信息和图像Buffer
    /// EN: Save Index information and Image buffer
    /// </summary>
    public class IndexData : IIndexData
    {
        /// <summary>
        /// Exposed read-only through IIndexData.ParamKey, together with pParamValue through
        /// ParamValue.
        /// </summary>
        public string strParamKey;
        public Boolean bIsLoad;
        public byte[] pParamValue;

        /// <summary>
        /// CH: 存储于缓存中的Buffer名称
        /// EN: The name of the Buffer stored in the cache
        /// </summary>
        string IIndexData.ParamKey
        {
            get { return strParamKey; }
        }

        /// <summary>
        /// CH: 存储于缓存中的Buffer数据
        /// EN: Buffer data stored in cache
        /// </summary>
        byte[] IIndexData.ParamValue
        {
            get { return pParamValue; }
        }

        /// <summary>
        /// CH: 数据是否已经加载至缓存
        /// EN: Whether the data has been loaded into the cache
        /// </summary>
        bool IIndexData.IsLoad
        {
            get
            {
                return bIsLoad;
            }
            set
            {
                // The field is only written when the value actually changes; no notification is
                // raised either way.
                if (bIsLoad != value)
                {
                    bIsLoad = value;
                }
            }
        }
    }
}
