/*
 * Plain record describing one exported module: its IDs, names, wait time, payload bytes and file
 * path. IMVSGroup.Export fills every field except pData and nDataLen.
 */
using System;
using System.Linq.Expressions;

namespace VM.Core
{
    //用于模块参数导出导入的数据结构体
    public class VmModuleDataInfo
    {
        public uint       nParentNodeID   = 0;//父节点ID
        public uint       nModuleID   = 0;//模块ID
        public string     strParentName;//父节点名称
        public string     strModuleFullName;//模块全名
        public string     strModuDisplayName; //模块显示名
        public string     strModuTypeName;  //模块类型名
        public uint     nWaitTime = 0;//等待时间
        public Byte[]     pData;//带嵌套模块以及输入参数信息的数据
        public uint     nDataLen;//数据长度

            public string strPath;
    }
}
