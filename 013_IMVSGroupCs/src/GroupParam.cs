/*
 * Exposes a group module's settings and inputs to callers. Five settings are typed properties,
 * each backed by a ParamItem that the constructors register on this object. SetInputString,
 * SetInputInt and SetInputFloat copy the values into unmanaged SDK structures, call the native
 * setter for ModuleID, free the buffers and then throw on a nonzero return. The image, shape and
 * pixel-image setters forward to a DynamicInput, which only the two-argument constructor creates.
 * The SetInputImage override also marks the group's image-typed input nodes for image display.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using VM.Core;
using VM.PlatformSDKCS;

namespace IMVSGroupCs
{
    public class GroupParam : CModuleParamBase
    {
        /// <summary>
        /// The properties below keep no cached copy: each get and set goes straight to the matching
        /// ParamItem.
        /// </summary>
        ParamItem enableLoop;
        public bool EnableLoop
        {
            get
            {
                return enableLoop.GetBoolValue();
            }
            set
            {
                enableLoop.SetBoolValue(value);
            }
        }
        /// <summary>
        /// Backs LoopTimeGap; unlike the other four items, it is created with 10000 where the
        /// others get 0.
        /// </summary>
        ParamItem loopTimeGap;
        /// <summary>循环间隔</summary>
        public int LoopTimeGap
        {
            get
            {
                return loopTimeGap.GetIntValue();
            }
            set
            {
                loopTimeGap.SetIntValue(value);
            }
        }
        ParamItem enableBreak;
        /// <summary>是否允许中断</summary>
        public bool EnableBreak
        {
            get
            {
                return enableBreak.GetBoolValue();
            }
            set
            {
                enableBreak.SetBoolValue(value);
            }
        }

        ParamItem dataType;
        /// <summary>
        /// Numbering starts at 1, so Int is 1, Float 2 and String 3; DataType casts the stored enum
        /// integer straight to these members.
        /// </summary>
        public enum DataTypeEnum
        {
            Int = 1,
            Float,
            String,
        }

        /// <summary>数据类型</summary>
        public DataTypeEnum DataType
        {
            get
            {
                return (DataTypeEnum)dataType.GetEnumValue();
            }
            set
            {
                dataType.SetEnumValue((int)value);
            }
        }

        ParamItem cmpType;
        /// <summary>
        /// GT is 1 and each following member adds one, up to LE at 6; for example, setting CmpType
        /// to EQ stores 3.
        /// </summary>
        public enum CmpTypeEnum
        {
            GT = 1,
            LT,
            EQ,
            NE,
            GE,
            LE
        }

        /// <summary>比较类型</summary>
        public CmpTypeEnum CmpType
        {
            get
            {
                return (CmpTypeEnum)cmpType.GetEnumValue();
            }
            set
            {
                cmpType.SetEnumValue((int)value);
            }
        }

        VmModule moduTool;
        /// <summary>
        /// Stays null after the one-argument constructor, and while it is null every shape, image
        /// and pixel-image setter below silently does nothing.
        /// </summary>
        DynamicInput dynamicInput;

        /// <summary>
        /// Registers the five items but leaves dynamicInput null, so only the string, int and float
        /// setters have any effect on an object built this way.
        /// </summary>
        public GroupParam(uint moduleID) : base(moduleID)
        {
            enableLoop = new ParamItem(this, "EnableLoop", (double)0, 0);
            loopTimeGap = new ParamItem(this, "LoopTimeGap", (double)10000, 0);
            enableBreak = new ParamItem(this, "EnableBreak", (double)0, 0);
            dataType = new ParamItem(this, "DataType", (double)0, 0);
            cmpType = new ParamItem(this, "CmpType", (double)0, 0);
            moduTool = null;
        }

        /// <summary>
        /// Registers the same five items with the same values and also creates a DynamicInput for
        /// moduleID, which enables the forwarding setters.
        /// </summary>
        public GroupParam(uint moduleID, VmModule ModuTool) : base(moduleID)
        {
            enableLoop = new ParamItem(this, "EnableLoop", (double)0, 0);
            loopTimeGap = new ParamItem(this, "LoopTimeGap", (double)10000, 0);
            enableBreak = new ParamItem(this, "EnableBreak", (double)0, 0);
            dataType = new ParamItem(this, "DataType", (double)0, 0);
            cmpType = new ParamItem(this, "CmpType", (double)0, 0);
            moduTool = ModuTool;
            dynamicInput = new DynamicInput(moduleID);
        }

        public override void SetInputImage(VM.PlatformSDKCS.InputImageData stImageData)
        {
            // The base handling runs first; the rest only adjusts how image inputs are shown in
            // the group's parameter tree.
            base.SetInputImage(stImageData);
            // Finds this module among all modules of the current solution by matching ID to
            // ModuleID; if it is not found or is not an IMVSGroup, nothing more happens.
            IMVSGroup group = ((VMControls.Interface.IVmSolution)VM.Core.VmSolution.Instance).GetAllModule().FirstOrDefault(p => p.ID == ModuleID) as IMVSGroup;
            if (group != null)
            {
                // Each step of the chain can yield null, whether the Params data lacks the node
                // lookup, the node is missing or it is not an IChildren, and the check below then
                // skips the loop.
                VMControls.Interface.IChildren groupInputParamNode = (((VmModule)group).Params.Data as VMControls.Interface.IGetNode)?.GetNode("GroupInputParam") as VMControls.Interface.IChildren;
                if (groupInputParamNode?.Children != null)
                {
                    foreach (object node in groupInputParamNode.Children)
                    {
                        if (node is VMControls.Interface.IDecorate decorate)
                        {
                            if (decorate.DecorateSource is VMControls.Interface.ITypeName typeName)
                            {
                                // Only inputs whose type name is exactly "IMAGE" or "PIXELIMAGE"
                                // are changed.
                                if (typeName.TypeName == "IMAGE" || typeName.TypeName == "PIXELIMAGE")
                                {
                                    // The property is set by reflection, so a decorate type
                                    // without IsDisplayForImage is skipped with no error.
                                    decorate.GetType().GetProperty("IsDisplayForImage")?.SetValue(decorate, true);
                                }
                            }
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Nine reserved names are returned as they are, and any other name is wrapped in percent
        /// signs; for example "Threshold" becomes "%Threshold%" while "LoopIndex" stays
        /// "LoopIndex".
        /// </summary>
        private string AddGroupSpecifyChar(string strInput)
        {
            if (strInput == "LoopIndex" || strInput == "StartIndex" || strInput == "EndIndex" || strInput == "CmpSrcInt" || strInput == "CmpSrcFloat" || strInput == "CmpSrcStr" || strInput == "CmpDstInt" || strInput == "CmpDstFloat" || strInput == "CmpDstStr")
            {
                return strInput;
            }

            return "%" + strInput + "%";
        }

        /// <summary>设置输入字符串参数</summary>
        /// <param name="strName">参数名称（模块TypeEditor里注册的名称）</param>
        /// <param name="astStrData">参数值</param>
        public void SetInputString(string strName, VM.PlatformSDKCS.InputStringData[] astStrData)
        {
            // A null array throws a VmException with a fixed code before anything is allocated. An
            // empty array allocates nothing, so the native call is made with both pointers left at
            // zero.
            if (astStrData == null)
                throw new VM.PlatformSDKCS.VmException(-536870911);

            VM.PlatformSDKCS.ImvsSdkDefine.IMVS_INPUT_STRING_LIST_INFO stListInfo = new VM.PlatformSDKCS.ImvsSdkDefine.IMVS_INPUT_STRING_LIST_INFO();
            // Each call sets exactly one named parameter, so the list holds a single entry.
            stListInfo.nNum = 1;
            string strParamName = AddGroupSpecifyChar(strName);
            VM.PlatformSDKCS.ImvsSdkDefine.IMVS_INPUT_STRING_INFO stInfo = new VM.PlatformSDKCS.ImvsSdkDefine.IMVS_INPUT_STRING_INFO();
            // The name is first passed through AddGroupSpecifyChar and then converted to UTF-8
            // with a fixed length of 128.
            stInfo.strParamName = VM.PlatformSDKCS.StringUtil.UTF8GetFixLenBytes(strParamName, 128);
            if (astStrData.Length != 0)
            {
                stInfo.nValueNum = astStrData.Length;
                VM.PlatformSDKCS.ImvsSdkDefine.IMVS_STRING_DATA_INFO[] stTemp = new VM.PlatformSDKCS.ImvsSdkDefine.IMVS_STRING_DATA_INFO[stInfo.nValueNum];
                for (int i = 0; i < astStrData.Length; i++)
                {
                    // Each value is converted to UTF-8 with a fixed length of 4096 before it is
                    // packed.
                    stTemp[i].strValue = VM.PlatformSDKCS.StringUtil.UTF8GetFixLenBytes(astStrData[i].strValue, 4096);
                }

                // The buffer is sized as struct size times value count, and the structs are
                // serialized back-to-back into it; three strings, for example, take three
                // consecutive struct slots.
                stInfo.pstStringValue = Marshal.AllocHGlobal(Marshal.SizeOf(typeof(VM.PlatformSDKCS.ImvsSdkDefine.IMVS_STRING_DATA_INFO)) * astStrData.Length);
                List<byte> byteTemp = new List<byte>();
                foreach (VM.PlatformSDKCS.ImvsSdkDefine.IMVS_STRING_DATA_INFO info in stTemp)
                {
                    byteTemp.AddRange(VM.PlatformSDKCS.DataTransf.Structure2Bytes(info));
                }

                Marshal.Copy(byteTemp.ToArray(), 0, stInfo.pstStringValue, byteTemp.Count);
                stListInfo.pstStringValueList = Marshal.AllocHGlobal(Marshal.SizeOf(typeof(VM.PlatformSDKCS.ImvsSdkDefine.IMVS_INPUT_STRING_INFO)) * stListInfo.nNum);
                // This must run after pstStringValue is assigned, because the struct is copied
                // into unmanaged memory here and later changes to stInfo would not reach the copy.
                Marshal.StructureToPtr(stInfo, stListInfo.pstStringValueList, true);
            }

            int nRet = VM.PlatformSDKCS.ServerSDKAPI.IMVS_SetInputString(VM.PlatformSDKCS.CVmObjectBase.mhandle, ModuleID, ref stListInfo);
            // Both buffers are freed before nRet is checked, so a failing native call still
            // releases them; the local stInfo still holds the value pointer, which is why it can
            // be freed here.
            if (IntPtr.Zero != stInfo.pstStringValue)
            {
                Marshal.FreeHGlobal(stInfo.pstStringValue);
                stInfo.pstStringValue = IntPtr.Zero;
            }

            if (IntPtr.Zero != stListInfo.pstStringValueList)
            {
                Marshal.FreeHGlobal(stListInfo.pstStringValueList);
                stListInfo.pstStringValueList = IntPtr.Zero;
            }

            // A nonzero native result is rethrown as a VmException carrying that same code.
            if (nRet != 0)
            {
                throw new VM.PlatformSDKCS.VmException(nRet);
            }
        }

        /// <summary>设置输入整数参数</summary>
        /// <param name="strName">参数名称</param>
        /// <param name="anIntVal">参数值</param>
        public void SetInputInt(string strName, int[] anIntVal)
        {
            // Follows the same steps as SetInputString, except that the ints are packed directly
            // into one buffer rather than as per-value structs.
            if (anIntVal == null)
                throw new VM.PlatformSDKCS.VmException(-536870911);

            VM.PlatformSDKCS.ImvsSdkDefine.IMVS_INPUT_INT_LIST_INFO stListInfo = new VM.PlatformSDKCS.ImvsSdkDefine.IMVS_INPUT_INT_LIST_INFO();
            stListInfo.nNum = 1;
            string strParamName = AddGroupSpecifyChar(strName);
            VM.PlatformSDKCS.ImvsSdkDefine.IMVS_INPUT_INT_INFO stInfo = new VM.PlatformSDKCS.ImvsSdkDefine.IMVS_INPUT_INT_INFO();
            stInfo.strParamName = VM.PlatformSDKCS.StringUtil.UTF8GetFixLenBytes(strParamName, 128); ;
            if (anIntVal.Length != 0)
            {
                stInfo.nValueNum = anIntVal.Length;
                // Int32 takes 4 bytes, so [5, 7] becomes an 8-byte block filled from IntToByte in
                // array order.
                stInfo.pIntValue = Marshal.AllocHGlobal(Marshal.SizeOf(typeof(Int32)) * anIntVal.Length);//为指针开辟空间
                List<byte> byteTemp = new List<byte>();
                foreach (var nVal in anIntVal)
                {
                    byteTemp.AddRange(VM.PlatformSDKCS.DataTransf.IntToByte(nVal));
                }
                Marshal.Copy(byteTemp.ToArray(), 0, stInfo.pIntValue, byteTemp.Count);

                // The single IMVS_INPUT_INT_INFO is copied out only after pIntValue is set, so the
                // native side receives the value pointer.
                stListInfo.pstIntValueList = Marshal.AllocHGlobal(Marshal.SizeOf(typeof(VM.PlatformSDKCS.ImvsSdkDefine.IMVS_INPUT_INT_INFO)) * stListInfo.nNum);
                Marshal.StructureToPtr(stInfo, stListInfo.pstIntValueList, true);
            }

            int nRet = VM.PlatformSDKCS.ServerSDKAPI.IMVS_SetInputInt(VM.PlatformSDKCS.CVmObjectBase.mhandle, ModuleID, ref stListInfo);
            if (IntPtr.Zero != stInfo.pIntValue)
            {
                Marshal.FreeHGlobal(stInfo.pIntValue);
                stInfo.pIntValue = IntPtr.Zero;
            }

            if (IntPtr.Zero != stListInfo.pstIntValueList)
            {
                Marshal.FreeHGlobal(stListInfo.pstIntValueList);
                stListInfo.pstIntValueList = IntPtr.Zero;
            }

            if (nRet != 0)
            {
                throw new VM.PlatformSDKCS.VmException(nRet);
            }
        }

        /// <summary>设置输入单精度浮点参数</summary>
        /// <param name="strName">参数名称</param>
        /// <param name="anFloatVal">参数值</param>
        public void SetInputFloat(string strName, float[] anFloatVal)
        {
            // Follows the same pattern again for floats: a null array throws, an empty one is sent
            // with no value buffer, and buffers are freed before a nonzero result throws.
            if (anFloatVal == null)
                throw new VM.PlatformSDKCS.VmException(-536870911);

            VM.PlatformSDKCS.ImvsSdkDefine.IMVS_INPUT_FLOAT_LIST_INFO stListInfo = new VM.PlatformSDKCS.ImvsSdkDefine.IMVS_INPUT_FLOAT_LIST_INFO();
            stListInfo.nNum = 1;
            string strParamName = AddGroupSpecifyChar(strName);
            VM.PlatformSDKCS.ImvsSdkDefine.IMVS_INPUT_FLOAT_INFO stInfo = new VM.PlatformSDKCS.ImvsSdkDefine.IMVS_INPUT_FLOAT_INFO();
            stInfo.strParamName = VM.PlatformSDKCS.StringUtil.UTF8GetFixLenBytes(strParamName, 128);
            if (anFloatVal.Length != 0)
            {
                stInfo.nValueNum = anFloatVal.Length;
                // Each float takes 4 bytes, so three values fill a 12-byte block in array order.
                stInfo.pFloatValue = Marshal.AllocHGlobal(Marshal.SizeOf(typeof(float)) * anFloatVal.Length);//为指针开辟空间
                List<byte> byteTemp = new List<byte>();
                foreach (var nVal in anFloatVal)
                {
                    byteTemp.AddRange(VM.PlatformSDKCS.DataTransf.FloatToByte(nVal));
                }
                Marshal.Copy(byteTemp.ToArray(), 0, stInfo.pFloatValue, byteTemp.Count);

                stListInfo.pstFloatValueList = Marshal.AllocHGlobal(Marshal.SizeOf(typeof(VM.PlatformSDKCS.ImvsSdkDefine.IMVS_INPUT_FLOAT_INFO)) * stListInfo.nNum);
                Marshal.StructureToPtr(stInfo, stListInfo.pstFloatValueList, true);
            }

            int nRet = VM.PlatformSDKCS.ServerSDKAPI.IMVS_SetInputFloat(VM.PlatformSDKCS.CVmObjectBase.mhandle, ModuleID, ref stListInfo);
            if (IntPtr.Zero != stInfo.pFloatValue)
            {
                Marshal.FreeHGlobal(stInfo.pFloatValue);
                stInfo.pFloatValue = IntPtr.Zero;
            }

            if (IntPtr.Zero != stListInfo.pstFloatValueList)
            {
                Marshal.FreeHGlobal(stListInfo.pstFloatValueList);
                stListInfo.pstFloatValueList = IntPtr.Zero;
            }

            if (nRet != 0)
            {
                throw new VM.PlatformSDKCS.VmException(nRet);
            }
        }

        /// <summary>
        /// Unlike the string, int and float setters, these forwarders pass strParamName to
        /// DynamicInput unchanged, without AddGroupSpecifyChar's percent wrapping.
        /// </summary>
        public void SetInputImage_V2(string strParamName, VM.PlatformSDKCS.ImageBaseData_V2 stImageData)
        {
            if (dynamicInput != null)
                dynamicInput.SetInputImage_V2(strParamName, stImageData);
        }

        public void SetInputBox(string strParamName, List<VM.PlatformSDKCS.RectBox> stRoiBox)
        {
            if (dynamicInput != null)
                dynamicInput.SetInputBox(strParamName, stRoiBox);
        }

        public void SetInputAnnulus(string strParamName, List<VM.PlatformSDKCS.Annulus> stAnnulus)
        {
            if (dynamicInput != null)
                dynamicInput.SetInputAnnulus(strParamName, stAnnulus);
        }

        public void SetInputCircle(string strParamName, List<VM.PlatformSDKCS.Circle> stCircle)
        {
            if (dynamicInput != null)
                dynamicInput.SetInputCircle(strParamName, stCircle);
        }

        public void SetInputLine(string strParamName, List<VM.PlatformSDKCS.Line> stLine)
        {
            if (dynamicInput != null)
                dynamicInput.SetInputLine(strParamName, stLine);
        }

        public void SetInputPoint(string strParamName, List<VM.PlatformSDKCS.PointF> stPointF)
        {
            if (dynamicInput != null)
                dynamicInput.SetInputPoint(strParamName, stPointF);
        }

        public void SetInputFixture(string strParamName, VM.PlatformSDKCS.Fixture stFixture)
        {
            if (dynamicInput != null)
                dynamicInput.SetInputFixture(strParamName,stFixture);
        }

        public void SetInputRect(string strParamName, List<VM.PlatformSDKCS.RectF> stRectF)
        {
            if (dynamicInput != null)
                dynamicInput.SetInputRect(strParamName, stRectF);
        }

        public void SetInputClassInfo(string strParamName, List<VM.PlatformSDKCS.ClassInfo> stClassInfo)
        {
            if (dynamicInput != null)
                dynamicInput.SetInputClassInfo(strParamName, stClassInfo);
        }

        /// <summary>
        /// Takes a single PixelImage, whereas most of the other forwarders take a list of shapes.
        /// </summary>
        public void SetInputPixelImage(string strParamName, VM.PlatformSDKCS.PixelImage stPixelImage)
        {
            if (dynamicInput != null)
                dynamicInput.SetInputPixelImage(strParamName, stPixelImage);
        }

        public void SetInputPolygon(string strParamName, List<VM.PlatformSDKCS.Polygon> stPolygon)
        {
            if (dynamicInput != null)
                dynamicInput.SetInputPolygon(strParamName, stPolygon);
        }

        public void SetInputPosture(string strParamName, List<VM.PlatformSDKCS.Posture> stPosture)
        {
            if (dynamicInput != null)
                dynamicInput.SetInputPosture(strParamName, stPosture);
        }
    }
}
