/*
 * Pushes images and geometric or label data from the caller into the inputs of one vision-module
 * instance, chosen by the module ID given to the constructor, through the native ServerSDKAPI
 * calls. Each public setter follows the same path. It checks its arguments and adjusts the
 * parameter name with ReName. It fetches the module's input description with
 * IMVS_GetModuInputIOInfo and finds the entry whose name matches and whose type string fits the
 * setter. It then collects the names of that entry's leaf fields in the order the description
 * lists them. The values are split into parallel arrays, copied into unmanaged memory with
 * AllocHGlobal, handed to one of the IMVS_SetInput* calls, and freed before the call's return code
 * is turned into a VmException. Names and values are paired only by position, and every SDK call
 * uses the shared static handle CVmObjectBase.mhandle.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;
using DaltaNor.Common;
using VM.PlatformSDKCS;


namespace VM.Core
{
    /// <summary>
    /// Holds only the target module ID. Every setter rereads the module's input description on each
    /// call instead of caching it, so one instance can serve all setters for that module.
    /// </summary>
    public class DynamicInput
    {
        /// <summary>
        /// Return code of a successful SDK call. Any other code from IMVS_GetModuInputIOInfo or a
        /// set call is thrown unchanged inside a VmException.
        /// </summary>
        private const int MV_OK = 0;
        /// <summary>
        /// Starting value of every nRet local. It is always overwritten by IMVS_GetModuInputIOInfo
        /// before it is first read.
        /// </summary>
        private const int MV_EC_UNKOWNERR = -536870657;
        /// <summary>
        /// Thrown for bad caller input: an empty parameter name, null data, an image buffer shorter
        /// than its width and height require, or a pixel format other than Mono8 or RGB8 packed.
        /// </summary>
        private const int MV_ERR_PARAMS = -536870911;
        /// <summary>
        /// Thrown when the input-description call reports success but leaves the returned pointer
        /// at IntPtr.Zero.
        /// </summary>
        private const int MV_ERR_NODATA = -536870910;
        /// <summary>
        /// Thrown when the matched entry, one of its sub-entries or one of their leaves carries a
        /// type string other than the one the setter accepts.
        /// </summary>
        private const int MV_ERR_WRONGJSON = -536870129;
        /// <summary>
        /// Thrown when no entry in the module's input description carries the adjusted parameter
        /// name, and before anything has been allocated.
        /// </summary>
        private const int MV_ERR_NOTMATCH = -536870130;

        /// <summary>
        /// Target of every SDK call made by this instance. ReName also tests it to decide whether
        /// parameter names are wrapped in percent signs.
        /// </summary>
        private uint ModuleID;
        /// <summary> 构造函数 </summary>
        public DynamicInput(uint nModuId)
        {
            ModuleID = nModuId;
        }

        /// <summary>
        /// 设置模块输入图像V2
        /// </summary>
        /// <param name="strParamName">图像参数名</param>
        /// <param name="stImageData">要设置的图像数据</param>
        public void SetInputImage_V2(string strParamName, ImageBaseData_V2 stImageData)
        {
            // The size check depends on the format. Mono8 needs DataLen of at least Width*Height
            // bytes and RGB8 packed needs three times that, so a 640x480 image needs 307200 or
            // 921600 bytes. Any other format passes this check and is rejected further down,
            // before any set call is made.
            if (string.IsNullOrEmpty(strParamName) || stImageData == null
              || ((int)PixelFormatDefine.PixelType_Gvsp_Mono8 == (int)stImageData.Pixelformat && (long)stImageData.DataLen < stImageData.Width * stImageData.Height)
              || ((int)PixelFormatDefine.PixelType_Gvsp_RGB8_Packed == (int)stImageData.Pixelformat && (long)stImageData.DataLen < stImageData.Width * stImageData.Height * 3))
            {
                throw new VmException(MV_ERR_PARAMS);
            }

            // The scan below compares against this adjusted name. For module IDs that ReName
            // covers, the caller passes the bare name and the percent signs are added here.
            string mszParamName = ReName(ModuleID, strParamName);
            int nRet = MV_EC_UNKOWNERR;
            IntPtr pModuleIoInfo = IntPtr.Zero;
            ImvsSdkDefine.IMVS_MODULE_IO_INFO_LIST stIoInfoList = new ImvsSdkDefine.IMVS_MODULE_IO_INFO_LIST();
            bool isSetSuccessful;
            int nSetCnt;
            string[] KInputName;
            string[] KInputInt;

            // Fills pModuleIoInfo with a pointer to the module's input description list. A
            // non-zero return code is thrown as it is.
            nRet = ServerSDKAPI.IMVS_GetModuInputIOInfo(CVmObjectBase.mhandle, ModuleID, ref pModuleIoInfo);//获取模块输入IO
            if (MV_OK != nRet)
            {
                throw new VmException(nRet);
            }
            if (IntPtr.Zero == pModuleIoInfo)
            {
                throw new VmException(MV_ERR_NODATA);
            }

            // Copies only the list header, the entry count and the pointer to the entry array,
            // into managed memory. The entries themselves are read one by one in the loop.
            ExternalCallHelper.PtrToStructureWithoutFree(pModuleIoInfo, ref stIoInfoList);

            isSetSuccessful = false;
            nSetCnt = 4;
            // One slot is for the image leaf and three are for int leaves. A description with more
            // than three int leaves makes KInputInt[k++] throw IndexOutOfRangeException.
            KInputName = new string[1];
            KInputInt = new string[3];

            //模块IO链表
            for (int i = 0; i < stIoInfoList.nNum; i++)
            {
                // Entries sit in one contiguous native array, so entry i is read at the base
                // pointer plus i times the marshaled size of IMVS_MODULE_IO_INFO.
                ImvsSdkDefine.IMVS_MODULE_IO_INFO IoInfo = (ImvsSdkDefine.IMVS_MODULE_IO_INFO)Marshal.PtrToStructure(stIoInfoList.pstModuIoInfo + i * Marshal.SizeOf(typeof(ImvsSdkDefine.IMVS_MODULE_IO_INFO)), typeof(ImvsSdkDefine.IMVS_MODULE_IO_INFO));
                // The whole fixed name buffer is decoded as UTF-8 and only trailing NUL padding is
                // removed, so the comparison below is exact and case-sensitive.
                string structName = Encoding.UTF8.GetString(IoInfo.szParamName, 0, IoInfo.szParamName.Length).TrimEnd('\0');

                // Only the first entry with this name is used, because the break after the inner
                // loop ends the scan.
                if (mszParamName == structName)
                {
                    //判断模块IO类型，为Image则继续，否则报错
                    if ("IMAGE" != Encoding.Default.GetString(IoInfo.szParamType).TrimEnd('\0'))
                    {
                        throw new VmException(MV_ERR_WRONGJSON);
                    }

                    // k counts the int leaves found so far. The first three, in the order the
                    // module lists them, become the names for width, height and pixel format.
                    int k = 0;
                    //判断IO模块数据链表
                    for (int j = 0; j < IoInfo.nNum; j++)
                    {
                        // Sub-entries form another contiguous array reached through pstCombInfo
                        // and are indexed with the same stride as the top level.
                        ImvsSdkDefine.IMVS_MODULE_IO_INFO ComIoInfo = (ImvsSdkDefine.IMVS_MODULE_IO_INFO)Marshal.PtrToStructure(IoInfo.pstCombInfo + j * Marshal.SizeOf(typeof(ImvsSdkDefine.IMVS_MODULE_IO_INFO)), typeof(ImvsSdkDefine.IMVS_MODULE_IO_INFO));
                        // Every sub-entry here must be a plain field (nDataType 1) typed int or
                        // image. Any other data type or type string, including a nested composite,
                        // aborts with MV_ERR_WRONGJSON.
                        if (1 == ComIoInfo.nDataType)
                        {
                            if ("int" == Encoding.Default.GetString(ComIoInfo.szParamType).TrimEnd('\0'))
                            {
                                KInputInt[k++] = Encoding.Default.GetString(ComIoInfo.szParamName).TrimEnd('\0');
                            }
                            else if ("image" == Encoding.Default.GetString(ComIoInfo.szParamType).TrimEnd('\0'))
                            {
                                // If a second image leaf appears it overwrites the first, so only
                                // the last one listed is used for the pixel data.
                                KInputName[0] = Encoding.Default.GetString(ComIoInfo.szParamName).TrimEnd('\0');
                            }
                            else
                            {
                                throw new VmException(MV_ERR_WRONGJSON);
                            }
                        }
                        else
                        {
                            throw new VmException(MV_ERR_WRONGJSON);
                        }
                    }
                    // Reached only after every sub-entry passed its checks. The flag lets the code
                    // after the loop tell a match apart from a scan that found no matching name.
                    isSetSuccessful = true;
                    break;
                }
            }

            if (!isSetSuccessful)
            {
                throw new VmException(MV_ERR_NOTMATCH);
            }

            //设置模块输入参数
            ImvsSdkDefine.IMVS_INPUT_INT_LIST_INFO KInputIntInfo = new ImvsSdkDefine.IMVS_INPUT_INT_LIST_INFO();
            // Three int inputs are always sent, each with a single value: width, height and pixel
            // format, keyed by KInputInt[0], [1] and [2].
            KInputIntInfo.nNum = 3;
            ImvsSdkDefine.IMVS_INPUT_INT_INFO[] astKIn = new ImvsSdkDefine.IMVS_INPUT_INT_INFO[KInputIntInfo.nNum];

            //set image parame

            string sKInputName = KInputInt[0];
            // The name goes through StringUtil.UTF8GetFixLenBytes with length 128, the size this
            // class uses for every parameter name it sends.
            astKIn[0].strParamName = StringUtil.UTF8GetFixLenBytes(sKInputName, 128);
            astKIn[0].nValueNum = 1;
            // The struct holds only a pointer to its values, so each value gets its own unmanaged
            // block of nValueNum * 4 bytes. The block must stay allocated until after
            // IMVS_SetInputInt returns.
            astKIn[0].pIntValue = Marshal.AllocHGlobal(Marshal.SizeOf(typeof(int)) * astKIn[0].nValueNum);
            List<byte> bytess = new List<byte>();
            // The width is cast to int, turned into bytes by DataTransf.IntToByte and copied into
            // its 4-byte block.
            bytess.AddRange(DataTransf.IntToByte((int)stImageData.Width));
            Marshal.Copy(bytess.ToArray(), 0, astKIn[0].pIntValue, bytess.Count);

            string sKInputName1 = KInputInt[1];
            // The height follows the same pattern, keyed by the second int leaf found in the scan.
            astKIn[1].strParamName = StringUtil.UTF8GetFixLenBytes(sKInputName1, 128);
            astKIn[1].nValueNum = 1;
            astKIn[1].pIntValue = Marshal.AllocHGlobal(Marshal.SizeOf(typeof(int)) * astKIn[1].nValueNum);
            bytess = new List<byte>();
            bytess.AddRange(DataTransf.IntToByte((int)stImageData.Height));
            Marshal.Copy(bytess.ToArray(), 0, astKIn[1].pIntValue, bytess.Count);

            string sKInputName2 = KInputInt[2];
            astKIn[2].strParamName = StringUtil.UTF8GetFixLenBytes(sKInputName2, 128);
            astKIn[2].nValueNum = 1;

            // The value sent is the integer value of the caller's Pixelformat, so the module
            // receives the same number the image carries.
            int nPixType = 0;
            if ((int)PixelFormatDefine.PixelType_Gvsp_Mono8 == (int)stImageData.Pixelformat)
            {
                nPixType = (int)stImageData.Pixelformat;
                astKIn[2].pIntValue = Marshal.AllocHGlobal(Marshal.SizeOf(typeof(int)) * astKIn[2].nValueNum);
                bytess = new List<byte>();
                bytess.AddRange(DataTransf.IntToByte(nPixType));
                Marshal.Copy(bytess.ToArray(), 0, astKIn[2].pIntValue, bytess.Count);
            }
            else if ((int)PixelFormatDefine.PixelType_Gvsp_RGB8_Packed == (int)stImageData.Pixelformat)
            {
                nPixType = (int)stImageData.Pixelformat;
                astKIn[2].pIntValue = Marshal.AllocHGlobal(Marshal.SizeOf(typeof(int)) * astKIn[2].nValueNum);
                bytess = new List<byte>();
                bytess.AddRange(DataTransf.IntToByte(nPixType));
                Marshal.Copy(bytess.ToArray(), 0, astKIn[2].pIntValue, bytess.Count);
            }
            else
            {
                // Only Mono8 and RGB8 packed reach the set call. Any other format ends the method
                // here.
                throw new VmException(MV_ERR_PARAMS);
            }

            // The three structs are placed back to back in one block, so the SDK can read them
            // through pstIntValueList as an array of nNum entries.
            KInputIntInfo.pstIntValueList = Marshal.AllocHGlobal(Marshal.SizeOf(typeof(ImvsSdkDefine.IMVS_INPUT_INT_INFO)) * KInputIntInfo.nNum);
            bytess = new List<byte>();
            foreach (var var in astKIn)
            {
                // Each struct's bytes include its value-pointer field, which is why the per-value
                // blocks above must still be alive when the list is read.
                bytess.AddRange(DataTransf.Structure2Bytes(var));
            }
            Marshal.Copy(bytess.ToArray(), 0, KInputIntInfo.pstIntValueList, bytess.Count);

            // Sets all three ints in one call. Its return code is held until the unmanaged blocks
            // have been released.
            nRet = ServerSDKAPI.IMVS_SetInputInt(CVmObjectBase.mhandle, ModuleID, ref KInputIntInfo);

            // Frees every value block and then the struct array, whether the call succeeded or
            // not, and resets each pointer to zero after freeing it.
            for (int i = 0; i < KInputIntInfo.nNum; i++)
            {
                if (IntPtr.Zero != astKIn[i].pIntValue)
                {
                    Marshal.FreeHGlobal(astKIn[i].pIntValue);
                    astKIn[i].pIntValue = IntPtr.Zero;
                }
            }
            if (IntPtr.Zero != KInputIntInfo.pstIntValueList)
            {
                Marshal.FreeHGlobal(KInputIntInfo.pstIntValueList);
                KInputIntInfo.pstIntValueList = IntPtr.Zero;
            }
            // The exception is raised only after the cleanup above. If the size inputs fail, the
            // pixel data is never sent.
            if (nRet != MV_OK)
            {
                throw new VmException(nRet);
            }
            //set image data
            ImvsSdkDefine.IMVS_MODULE_INPUT_DATA_INFO stKInputDataInfo = new ImvsSdkDefine.IMVS_MODULE_INPUT_DATA_INFO();
            // The image leaf name collected during the scan keys the pixel data.
            string sKInputImageName = KInputName[0];
            stKInputDataInfo.strParamName = StringUtil.UTF8GetFixLenBytes(sKInputImageName, 128);
            // DataLen and the caller's ImageData pointer are passed as they are. This method
            // neither copies nor frees the pixel buffer, so the buffer must stay valid for the
            // whole call.
            stKInputDataInfo.nDataLen = stImageData.DataLen;
            stKInputDataInfo.pData = stImageData.ImageData;


            // Pixels are sent after the size and format ints. If this call fails, the ints set by
            // the earlier call are not rolled back.
            nRet = ServerSDKAPI.IMVS_SetInputImage(CVmObjectBase.mhandle, ModuleID, ref stKInputDataInfo);
            if (nRet != MV_OK)
            {
                throw new VmException(nRet);
            }
        }

        /// <summary>
        /// 设置模块输入ROI矩形框3.0
        /// </summary>
        /// <param name="strParamName">ROI参数名</param>
        /// <param name="stRoiBox">要设置的ROI列表</param>
        public void SetInputBox(string strParamName, List<RectBox> stRoiBox)
        {
            // An empty list passes this check. Every value array then has length 0 and each field
            // is sent with nValueNum 0.
            if (string.IsNullOrEmpty(strParamName) || stRoiBox == null)
            {
                throw new VmException(MV_ERR_PARAMS);
            }

            // The name is adjusted by ReName exactly as in the other setters before it is compared
            // with the description.
            string mszParamName = ReName(ModuleID, strParamName);
            int nRet = MV_EC_UNKOWNERR;
            IntPtr pModuleIoInfo = IntPtr.Zero;
            ImvsSdkDefine.IMVS_MODULE_IO_INFO_LIST stIoInfoList = new ImvsSdkDefine.IMVS_MODULE_IO_INFO_LIST();
            bool isSetSuccessful;
            int nSetCnt;
            string[] KInputName;

            // Rereads the module's input description on every call. A failing code or a null
            // pointer stops the method before any memory is allocated.
            nRet = ServerSDKAPI.IMVS_GetModuInputIOInfo(CVmObjectBase.mhandle, ModuleID, ref pModuleIoInfo);//获取模块输入IO
            if (MV_OK != nRet)
            {
                throw new VmException(nRet);
            }
            if (IntPtr.Zero == pModuleIoInfo)
            {
                throw new VmException(MV_ERR_NODATA);
            }

            ExternalCallHelper.PtrToStructureWithoutFree(pModuleIoInfo, ref stIoInfoList);

            isSetSuccessful = false;
            // Five float leaves are expected, to be filled in the order centre X, centre Y, width,
            // height, angle. A description with more leaves than this makes KInputName[k++] throw
            // IndexOutOfRangeException.
            nSetCnt = 5;
            KInputName = new string[nSetCnt];

            //模块IO链表
            for (int nInfoCnt = 0; nInfoCnt < stIoInfoList.nNum; nInfoCnt++)
            {
                ImvsSdkDefine.IMVS_MODULE_IO_INFO IoInfo = (ImvsSdkDefine.IMVS_MODULE_IO_INFO)Marshal.PtrToStructure(stIoInfoList.pstModuIoInfo + nInfoCnt * Marshal.SizeOf(typeof(ImvsSdkDefine.IMVS_MODULE_IO_INFO)), typeof(ImvsSdkDefine.IMVS_MODULE_IO_INFO));
                string structName = Encoding.UTF8.GetString(IoInfo.szParamName, 0, IoInfo.szParamName.Length).TrimEnd('\0');

                if (mszParamName == structName)
                {
                    // The matched entry must be typed ROIBOX. A name match with any other type is
                    // treated as an error, not skipped.
                    if ("ROIBOX" != Encoding.Default.GetString(IoInfo.szParamType).TrimEnd('\0'))
                    {
                        throw new VmException(MV_ERR_WRONGJSON);
                    }

                    // k runs across both plain float fields and the float leaves of nested POINT
                    // composites, so the names land in exactly the order the description lists
                    // them.
                    int k = 0;
                    for (int j = 0; j < IoInfo.nNum; j++)
                    {
                        //模块数据链表
                        ImvsSdkDefine.IMVS_MODULE_IO_INFO ComIoInfo = (ImvsSdkDefine.IMVS_MODULE_IO_INFO)Marshal.PtrToStructure(IoInfo.pstCombInfo + j * Marshal.SizeOf(typeof(ImvsSdkDefine.IMVS_MODULE_IO_INFO)), typeof(ImvsSdkDefine.IMVS_MODULE_IO_INFO));
                        // Plain fields (nDataType 1) must be float, and composites (nDataType 2)
                        // must be POINT with float leaves. Sub-entries of any other data type are
                        // passed over without error.
                        if (1 == ComIoInfo.nDataType)
                        {
                            if ("float" != Encoding.Default.GetString(ComIoInfo.szParamType).TrimEnd('\0'))
                            {
                                throw new VmException(MV_ERR_WRONGJSON);
                            }
                            KInputName[k++] = Encoding.Default.GetString(ComIoInfo.szParamName).TrimEnd('\0');

                        }
                        else if (2 == ComIoInfo.nDataType)
                        {
                            //point
                            if ("POINT" != Encoding.Default.GetString(ComIoInfo.szParamType).TrimEnd('\0'))
                            {
                                throw new VmException(MV_ERR_WRONGJSON);
                            }
                            ImvsSdkDefine.IMVS_MODULE_IO_INFO stPointInfo; 
                            for (int m = 0; m < ComIoInfo.nNum; m++)
                            {
                                // The POINT's own leaves are read one level deeper from its
                                // pstCombInfo array, with the same struct stride.
                                stPointInfo = (ImvsSdkDefine.IMVS_MODULE_IO_INFO)Marshal.PtrToStructure(ComIoInfo.pstCombInfo + m * Marshal.SizeOf(typeof(ImvsSdkDefine.IMVS_MODULE_IO_INFO)), typeof(ImvsSdkDefine.IMVS_MODULE_IO_INFO));
                                if ("float" != Encoding.Default.GetString(stPointInfo.szParamType).TrimEnd('\0')) { throw new VmException(MV_ERR_WRONGJSON); }
                                KInputName[k++] = Encoding.Default.GetString(stPointInfo.szParamName).TrimEnd('\0');
                            }

                        }

                    }
                    // Set only after all sub-entries have been checked. A type error anywhere in
                    // the entry has already thrown before this point.
                    isSetSuccessful = true;
                    break;
                }
            }

            if (isSetSuccessful)
            {
                // Values are regrouped from one record per box into one array per field, so index
                // i refers to box i in every array.
                float[] fLeftX = new float[stRoiBox.Count];
                float[] fLeftY = new float[stRoiBox.Count];
                float[] fWidth = new float[stRoiBox.Count];
                float[] fHeight = new float[stRoiBox.Count];
                float[] fAngle = new float[stRoiBox.Count];

                for (int i = 0; i < stRoiBox.Count; i++)
                {
                    // fLeftX and fLeftY receive each box's CenterPoint coordinates.
                    fLeftX[i] = stRoiBox[i].CenterPoint.X;
                    fLeftY[i] = stRoiBox[i].CenterPoint.Y;
                    fWidth[i] = stRoiBox[i].BoxWidth;
                    fHeight[i] = stRoiBox[i].BoxHeight;
                    fAngle[i] = stRoiBox[i].Angle;
                }

                // The order of fAll (X, Y, width, height, angle) is what pairs each array with
                // KInputName[i]. Reordering either side changes which module field receives which
                // values.
                List<float[]> fAll = new List<float[]>();
                fAll.Add(fLeftX);
                fAll.Add(fLeftY);
                fAll.Add(fWidth);
                fAll.Add(fHeight);
                fAll.Add(fAngle);


                //设置模块输入参数 
                ImvsSdkDefine.IMVS_INPUT_FLOAT_LIST_INFO stKInputFloatInfo = new ImvsSdkDefine.IMVS_INPUT_FLOAT_LIST_INFO();
                // nValueNum and the leaf count are separate: there are five inputs, each carrying
                // one value per box.
                stKInputFloatInfo.nNum = nSetCnt;
                ImvsSdkDefine.IMVS_INPUT_FLOAT_INFO[] astKIn = new ImvsSdkDefine.IMVS_INPUT_FLOAT_INFO[stKInputFloatInfo.nNum];

                // Each field gets one unmanaged block of Count floats. For example, 3 boxes give 3
                // * 4 = 12 bytes per block, and five such blocks are made.
                for (int i = 0; i < stKInputFloatInfo.nNum; i++)
                {
                    string sKInputName = KInputName[i];
                    astKIn[i].strParamName = StringUtil.UTF8GetFixLenBytes(sKInputName, 128);
                    astKIn[i].nValueNum = stRoiBox.Count;
                    astKIn[i].pFloatValue = Marshal.AllocHGlobal(Marshal.SizeOf(typeof(float)) * astKIn[i].nValueNum);
                    List<byte> btsF = new List<byte>();
                    foreach (var key in fAll[i])
                    {
                        // DataTransf.FloatToByte turns each float into bytes, which are appended
                        // in box order so the block matches the list order.
                        btsF.AddRange(DataTransf.FloatToByte(key));
                    }
                    Marshal.Copy(btsF.ToArray(), 0, astKIn[i].pFloatValue, btsF.Count);
                }

                // The five IMVS_INPUT_FLOAT_INFO structs are packed into one array block
                // referenced by pstFloatValueList.
                stKInputFloatInfo.pstFloatValueList = Marshal.AllocHGlobal(stKInputFloatInfo.nNum * Marshal.SizeOf(typeof(ImvsSdkDefine.IMVS_INPUT_FLOAT_INFO)));
                List<byte> bytess = new List<byte>();
                foreach (var key in astKIn)
                {
                    bytess.AddRange(DataTransf.Structure2Bytes(key));
                }
                Marshal.Copy(bytess.ToArray(), 0, stKInputFloatInfo.pstFloatValueList, bytess.Count);

                // One call sets all five fields. The return code is examined only after every
                // block has been freed.
                nRet = ServerSDKAPI.IMVS_SetInputFloat(CVmObjectBase.mhandle, ModuleID, ref stKInputFloatInfo);

                // Releases the per-field value blocks first and then the struct array, resetting
                // each pointer after it is freed.
                for (int i = 0; i < stKInputFloatInfo.nNum; i++)
                {
                    if (IntPtr.Zero != astKIn[i].pFloatValue)
                    {
                        Marshal.FreeHGlobal(astKIn[i].pFloatValue);
                        astKIn[i].pFloatValue = IntPtr.Zero;
                    }
                }
                if (IntPtr.Zero != stKInputFloatInfo.pstFloatValueList)
                {
                    Marshal.FreeHGlobal(stKInputFloatInfo.pstFloatValueList);
                    stKInputFloatInfo.pstFloatValueList = IntPtr.Zero;
                }
                if (MV_OK != nRet)
                {
                    throw new VmException(nRet);
                }
            }
            else
            {
                // No entry carried the name, so no unmanaged memory has been allocated at this
                // point.
                throw new VmException(MV_ERR_NOTMATCH);
            }

        }

        /// <summary>
        /// 设置模块输入ROI矩环3.0
        /// </summary>
        /// <param name="strParamName">ROI参数名</param>
        /// <param name="stAnnulus">要设置的ROI列表</param>
        public void SetInputAnnulus(string strParamName, List<Annulus> stAnnulus)
        {
            // A null list is rejected. An empty one proceeds and sends six inputs, each with
            // nValueNum 0.
            if (string.IsNullOrEmpty(strParamName) || stAnnulus == null)
            {
                throw new VmException(MV_ERR_PARAMS);
            }

            string mszParamName = ReName(ModuleID, strParamName);
            int nRet = MV_EC_UNKOWNERR;
            IntPtr pModuleIoInfo = IntPtr.Zero;
            ImvsSdkDefine.IMVS_MODULE_IO_INFO_LIST stIoInfoList = new ImvsSdkDefine.IMVS_MODULE_IO_INFO_LIST();
            bool isSetSuccessful;
            int nSetCnt;
            string[] KInputName;

            nRet = ServerSDKAPI.IMVS_GetModuInputIOInfo(CVmObjectBase.mhandle, ModuleID, ref pModuleIoInfo);//获取模块输入IO
            if (MV_OK != nRet)
            {
                throw new VmException(nRet);
            }
            if (IntPtr.Zero == pModuleIoInfo)
            {
                throw new VmException(MV_ERR_NODATA);
            }

            ExternalCallHelper.PtrToStructureWithoutFree(pModuleIoInfo, ref stIoInfoList);

            isSetSuccessful = false;
            // Six float leaves are expected, to be filled in the order centre X, centre Y, inner
            // radius, outer radius, start angle, angle extent. More leaves than six throw
            // IndexOutOfRangeException.
            nSetCnt = 6;
            KInputName = new string[nSetCnt];

            //模块IO链表
            for (int nInfoCnt = 0; nInfoCnt < stIoInfoList.nNum; nInfoCnt++)
            {
                ImvsSdkDefine.IMVS_MODULE_IO_INFO IoInfo = (ImvsSdkDefine.IMVS_MODULE_IO_INFO)Marshal.PtrToStructure(stIoInfoList.pstModuIoInfo + nInfoCnt * Marshal.SizeOf(typeof(ImvsSdkDefine.IMVS_MODULE_IO_INFO)), typeof(ImvsSdkDefine.IMVS_MODULE_IO_INFO));
                string structName = Encoding.UTF8.GetString(IoInfo.szParamName, 0, IoInfo.szParamName.Length).TrimEnd('\0');

                if (mszParamName == structName)
                {
                    // The matched entry must be typed ROIANNULUS, or the call fails with
                    // MV_ERR_WRONGJSON.
                    if ("ROIANNULUS" != Encoding.Default.GetString(IoInfo.szParamType).TrimEnd('\0'))
                    {
                        throw new VmException(MV_ERR_WRONGJSON);
                    }

                    // A single counter spans the plain float fields and the leaves of POINT
                    // composites, keeping the names in description order.
                    int k = 0;
                    //模块数据链表
                    for (int j = 0; j < IoInfo.nNum; j++)
                    {
                        ImvsSdkDefine.IMVS_MODULE_IO_INFO ComIoInfo = (ImvsSdkDefine.IMVS_MODULE_IO_INFO)Marshal.PtrToStructure(IoInfo.pstCombInfo + j * Marshal.SizeOf(typeof(ImvsSdkDefine.IMVS_MODULE_IO_INFO)), typeof(ImvsSdkDefine.IMVS_MODULE_IO_INFO));
                        // The same rules as for boxes apply: plain fields must be float,
                        // composites must be POINT with float leaves, and other data types are
                        // skipped.
                        if (1 == ComIoInfo.nDataType)
                        {
                            if ("float" != Encoding.Default.GetString(ComIoInfo.szParamType).TrimEnd('\0'))
                            {
                                throw new VmException(MV_ERR_WRONGJSON);
                            }
                            
                            KInputName[k++] = Encoding.Default.GetString(ComIoInfo.szParamName).TrimEnd('\0');

                        }
                        else if (2 == ComIoInfo.nDataType)
                        {
                            //point
                            if ("POINT" != Encoding.Default.GetString(ComIoInfo.szParamType).TrimEnd('\0'))
                            {
                                throw new VmException(MV_ERR_WRONGJSON);
                            }
                            ImvsSdkDefine.IMVS_MODULE_IO_INFO stPointInfo;
                            for (int m = 0; m < ComIoInfo.nNum; m++)
                            {
                                // Each leaf of the POINT composite must itself be typed float.
                                stPointInfo = (ImvsSdkDefine.IMVS_MODULE_IO_INFO)Marshal.PtrToStructure(ComIoInfo.pstCombInfo + m * Marshal.SizeOf(typeof(ImvsSdkDefine.IMVS_MODULE_IO_INFO)), typeof(ImvsSdkDefine.IMVS_MODULE_IO_INFO));
                                if ("float" != Encoding.Default.GetString(stPointInfo.szParamType).TrimEnd('\0')) { throw new VmException(MV_ERR_WRONGJSON); }
                                KInputName[k++] = Encoding.Default.GetString(stPointInfo.szParamName).TrimEnd('\0');
                            }
                        }
                    }
                    // Marks the match so the setting step runs. The scan stops at this first
                    // matching entry.
                    isSetSuccessful = true;
                    break;
                }
            }

            if (isSetSuccessful)
            {
                //设置模块输入参数 
                ImvsSdkDefine.IMVS_INPUT_FLOAT_LIST_INFO stKInputFloatInfo = new ImvsSdkDefine.IMVS_INPUT_FLOAT_LIST_INFO();
                // Six inputs are sent, one per field, each carrying one value per annulus.
                stKInputFloatInfo.nNum = nSetCnt;
                ImvsSdkDefine.IMVS_INPUT_FLOAT_INFO[] astKIn = new ImvsSdkDefine.IMVS_INPUT_FLOAT_INFO[stKInputFloatInfo.nNum];

                float[] fLeftX = new float[stAnnulus.Count];
                float[] fLeftY = new float[stAnnulus.Count];
                float[] fInnerR = new float[stAnnulus.Count];
                float[] fOuterR = new float[stAnnulus.Count];
                float[] fStartAngle = new float[stAnnulus.Count];
                float[] fAngleExt = new float[stAnnulus.Count];

                for (int i = 0; i < stAnnulus.Count; i++)
                {
                    // fLeftX and fLeftY receive each annulus's CenterPoint coordinates, and the
                    // remaining arrays take the radii and angles.
                    fLeftX[i] = stAnnulus[i].CenterPoint.X;
                    fLeftY[i] = stAnnulus[i].CenterPoint.Y;
                    fInnerR[i] = stAnnulus[i].InnerRadius;
                    fOuterR[i] = stAnnulus[i].OuterRadius;
                    fStartAngle[i] = stAnnulus[i].StartAngle;
                    fAngleExt[i] = stAnnulus[i].AngleExtend;
                }

                // The order of fAll here (X, Y, inner, outer, start angle, extent) is the order
                // that must match the collected leaf names.
                List<float[]> fAll = new List<float[]>();
                fAll.Add(fLeftX);
                fAll.Add(fLeftY);
                fAll.Add(fInnerR);
                fAll.Add(fOuterR);
                fAll.Add(fStartAngle);
                fAll.Add(fAngleExt);

                // Builds one float block per field. With 2 annuli, each of the six blocks holds 2
                // floats, or 8 bytes.
                for (int i = 0; i < stKInputFloatInfo.nNum; i++)
                {
                    string sKInputName = KInputName[i];
                    astKIn[i].strParamName = StringUtil.UTF8GetFixLenBytes(sKInputName, 128);
                    astKIn[i].nValueNum = stAnnulus.Count;
                    astKIn[i].pFloatValue = Marshal.AllocHGlobal(Marshal.SizeOf(typeof(float)) * astKIn[i].nValueNum);
                    List<byte> btsF = new List<byte>();
                    foreach (var key in fAll[i])
                    {
                        btsF.AddRange(DataTransf.FloatToByte(key));
                    }
                    Marshal.Copy(btsF.ToArray(), 0, astKIn[i].pFloatValue, btsF.Count);
                }

                // The six structs are laid out back to back so the SDK reads them as one array of
                // nNum entries.
                stKInputFloatInfo.pstFloatValueList = Marshal.AllocHGlobal(stKInputFloatInfo.nNum * Marshal.SizeOf(typeof(ImvsSdkDefine.IMVS_INPUT_FLOAT_INFO)));
                List<byte> bytess = new List<byte>();
                foreach (var key in astKIn)
                {
                    bytess.AddRange(DataTransf.Structure2Bytes(key));
                }
                Marshal.Copy(bytess.ToArray(), 0, stKInputFloatInfo.pstFloatValueList, bytess.Count);

                // All six fields are set in one call. Its result is checked after the unmanaged
                // blocks are released.
                nRet = ServerSDKAPI.IMVS_SetInputFloat(CVmObjectBase.mhandle, ModuleID, ref stKInputFloatInfo);

                // Cleanup runs whether or not the call succeeded, so a failure code does not leave
                // the value blocks allocated.
                for (int i = 0; i < stKInputFloatInfo.nNum; i++)
                {
                    if (IntPtr.Zero != astKIn[i].pFloatValue)
                    {
                        Marshal.FreeHGlobal(astKIn[i].pFloatValue);
                        astKIn[i].pFloatValue = IntPtr.Zero;
                    }
                }
                if (IntPtr.Zero != stKInputFloatInfo.pstFloatValueList)
                {
                    Marshal.FreeHGlobal(stKInputFloatInfo.pstFloatValueList);
                    stKInputFloatInfo.pstFloatValueList = IntPtr.Zero;
                }
                if (MV_OK != nRet)
                {
                    throw new VmException(nRet);
                }
            }
            else
            {
                // Raised when the scan found no entry with the adjusted name.
                throw new VmException(MV_ERR_NOTMATCH);
            }
        }

        /// <summary>
        /// 设置模块输入ROI圆3.0
        /// </summary>
        public void SetInputCircle(string strParamName, List<Circle> stCircle)
        {
            if (string.IsNullOrEmpty(strParamName) || stCircle == null)
            {
                throw new VmException(MV_ERR_PARAMS);
            }

            string mszParamName = ReName(ModuleID, strParamName);
            int nRet = MV_EC_UNKOWNERR;
            IntPtr pModuleIoInfo = IntPtr.Zero;
            ImvsSdkDefine.IMVS_MODULE_IO_INFO_LIST stIoInfoList = new ImvsSdkDefine.IMVS_MODULE_IO_INFO_LIST();
            bool isSetSuccessful;
            int nSetCnt;
            string[] KInputName;

            nRet = ServerSDKAPI.IMVS_GetModuInputIOInfo(CVmObjectBase.mhandle, ModuleID, ref pModuleIoInfo);//获取模块输入IO
            if (MV_OK != nRet)
            {
                throw new VmException(nRet);
            }
            if (IntPtr.Zero == pModuleIoInfo)
            {
                throw new VmException(MV_ERR_NODATA);
            }

            ExternalCallHelper.PtrToStructureWithoutFree(pModuleIoInfo, ref stIoInfoList);

            isSetSuccessful = false;
            // Three float leaves are expected. Values are paired by position in the order radius,
            // centre X, centre Y, as fAll below shows.
            nSetCnt = 3;
            KInputName = new string[nSetCnt];

            //模块IO链表
            for (int nInfoCnt = 0; nInfoCnt < stIoInfoList.nNum; nInfoCnt++)
            {
                ImvsSdkDefine.IMVS_MODULE_IO_INFO IoInfo = (ImvsSdkDefine.IMVS_MODULE_IO_INFO)Marshal.PtrToStructure(stIoInfoList.pstModuIoInfo + nInfoCnt * Marshal.SizeOf(typeof(ImvsSdkDefine.IMVS_MODULE_IO_INFO)), typeof(ImvsSdkDefine.IMVS_MODULE_IO_INFO));
                string structName = Encoding.UTF8.GetString(IoInfo.szParamName, 0, IoInfo.szParamName.Length).TrimEnd('\0');

                if (mszParamName == structName)
                {
                    // The matched entry must be typed CIRCLE.
                    if ("CIRCLE" != Encoding.Default.GetString(IoInfo.szParamType).TrimEnd('\0'))
                    {
                        throw new VmException(MV_ERR_WRONGJSON);
                    }

                    // k follows the description order across both the POINT composite's leaves and
                    // the plain float fields.
                    int k = 0;
                    //模块数据链表
                    for (int j = 0; j < IoInfo.nNum; j++)
                    {
                        ImvsSdkDefine.IMVS_MODULE_IO_INFO ComIoInfo = (ImvsSdkDefine.IMVS_MODULE_IO_INFO)Marshal.PtrToStructure(IoInfo.pstCombInfo + j * Marshal.SizeOf(typeof(ImvsSdkDefine.IMVS_MODULE_IO_INFO)), typeof(ImvsSdkDefine.IMVS_MODULE_IO_INFO));
                        // POINT composites are tested before plain fields here. The order of the
                        // branches does not change the order of the names, which still follows the
                        // description.
                        if (2 == ComIoInfo.nDataType)
                        {
                            //point
                            if ("POINT" != Encoding.Default.GetString(ComIoInfo.szParamType).TrimEnd('\0'))
                            {
                                throw new VmException(MV_ERR_WRONGJSON);
                            }
                            ImvsSdkDefine.IMVS_MODULE_IO_INFO stPointInfo;
                            for (int m = 0; m < ComIoInfo.nNum; m++)
                            {
                                stPointInfo = (ImvsSdkDefine.IMVS_MODULE_IO_INFO)Marshal.PtrToStructure(ComIoInfo.pstCombInfo + m * Marshal.SizeOf(typeof(ImvsSdkDefine.IMVS_MODULE_IO_INFO)), typeof(ImvsSdkDefine.IMVS_MODULE_IO_INFO));
                                // Each leaf under the POINT composite must be typed float, or the
                                // call fails with MV_ERR_WRONGJSON.
                                if ("float" != Encoding.Default.GetString(stPointInfo.szParamType).TrimEnd('\0')) { throw new VmException(MV_ERR_WRONGJSON); }
                                KInputName[k++] = Encoding.Default.GetString(stPointInfo.szParamName).TrimEnd('\0');
                            }

                        }
                        else if (1 == ComIoInfo.nDataType)
                        {
                            // Plain fields must be float. Sub-entries that are neither plain nor
                            // composite are skipped.
                            if ("float" != Encoding.Default.GetString(ComIoInfo.szParamType).TrimEnd('\0'))
                            {
                                throw new VmException(MV_ERR_WRONGJSON);
                            }
                            KInputName[k++] = Encoding.Default.GetString(ComIoInfo.szParamName).TrimEnd('\0');
                        }

                    }
                    isSetSuccessful = true;
                    break;
                }
            }

            if (isSetSuccessful)
            {
                //设置模块输入参数 
                ImvsSdkDefine.IMVS_INPUT_FLOAT_LIST_INFO stKInputFloatInfo = new ImvsSdkDefine.IMVS_INPUT_FLOAT_LIST_INFO();
                stKInputFloatInfo.nNum = nSetCnt;
                ImvsSdkDefine.IMVS_INPUT_FLOAT_INFO[] astKIn = new ImvsSdkDefine.IMVS_INPUT_FLOAT_INFO[stKInputFloatInfo.nNum];

                float[] fLeftX = new float[stCircle.Count];
                float[] fLeftY = new float[stCircle.Count];
                float[] fInnerR = new float[stCircle.Count];


                for (int i = 0; i < stCircle.Count; i++)
                {
                    // Each circle contributes its radius and centre coordinates to three parallel
                    // arrays at the same index.
                    fInnerR[i] = stCircle[i].Radius;
                    fLeftX[i] = stCircle[i].CenterPoint.X;
                    fLeftY[i] = stCircle[i].CenterPoint.Y;
                }

                // fAll puts the radii first, so the first collected leaf name receives the radii
                // and the next two receive the centre X and Y.
                List<float[]> fAll = new List<float[]>();
                fAll.Add(fInnerR);
                fAll.Add(fLeftX);
                fAll.Add(fLeftY);

                // One block of Count floats per field. Three circles give three blocks of 12 bytes
                // each.
                for (int i = 0; i < stKInputFloatInfo.nNum; i++)
                {
                    string sKInputName = KInputName[i];
                    astKIn[i].strParamName = StringUtil.UTF8GetFixLenBytes(sKInputName, 128);
                    astKIn[i].nValueNum = stCircle.Count;
                    astKIn[i].pFloatValue = Marshal.AllocHGlobal(Marshal.SizeOf(typeof(float)) * astKIn[i].nValueNum);
                    List<byte> btsF = new List<byte>();
                    foreach (var key in fAll[i])
                    {
                        btsF.AddRange(DataTransf.FloatToByte(key));
                    }
                    Marshal.Copy(btsF.ToArray(), 0, astKIn[i].pFloatValue, btsF.Count);
                }

                // The three structs are packed into one array block for pstFloatValueList.
                stKInputFloatInfo.pstFloatValueList = Marshal.AllocHGlobal(stKInputFloatInfo.nNum * Marshal.SizeOf(typeof(ImvsSdkDefine.IMVS_INPUT_FLOAT_INFO)));
                List<byte> bytess = new List<byte>();
                foreach (var key in astKIn)
                {
                    bytess.AddRange(DataTransf.Structure2Bytes(key));
                }
                Marshal.Copy(bytess.ToArray(), 0, stKInputFloatInfo.pstFloatValueList, bytess.Count);

                // Sets radius and centre together in one call.
                nRet = ServerSDKAPI.IMVS_SetInputFloat(CVmObjectBase.mhandle, ModuleID, ref stKInputFloatInfo);

                // Frees the value blocks, then the struct array, before the return code is acted
                // on.
                for (int i = 0; i < stKInputFloatInfo.nNum; i++)
                {
                    if (IntPtr.Zero != astKIn[i].pFloatValue)
                    {
                        Marshal.FreeHGlobal(astKIn[i].pFloatValue);
                        astKIn[i].pFloatValue = IntPtr.Zero;
                    }
                }
                if (IntPtr.Zero != stKInputFloatInfo.pstFloatValueList)
                {
                    Marshal.FreeHGlobal(stKInputFloatInfo.pstFloatValueList);
                    stKInputFloatInfo.pstFloatValueList = IntPtr.Zero;
                }
                if (MV_OK != nRet)
                {
                    throw new VmException(nRet);
                }
            }
            else
            {
                // No input entry of this module carries the adjusted name.
                throw new VmException(MV_ERR_NOTMATCH);
            }
        }

        /// <summary>
        /// 设置模块输入ROI直线3.0
        /// </summary>
        public void SetInputLine(string strParamName, List<Line> stLine)
        {
            if (string.IsNullOrEmpty(strParamName) || stLine == null)
            {
                throw new VmException(MV_ERR_PARAMS);
            }

            string mszParamName = ReName(ModuleID, strParamName);
            int nRet = MV_EC_UNKOWNERR;
            IntPtr pModuleIoInfo = IntPtr.Zero;
            ImvsSdkDefine.IMVS_MODULE_IO_INFO_LIST stIoInfoList = new ImvsSdkDefine.IMVS_MODULE_IO_INFO_LIST();
            bool isSetSuccessful;
            int nSetCnt;
            string[] KInputName;

            nRet = ServerSDKAPI.IMVS_GetModuInputIOInfo(CVmObjectBase.mhandle, ModuleID, ref pModuleIoInfo);//获取模块输入IO
            if (MV_OK != nRet)
            {
                throw new VmException(nRet);
            }
            if (IntPtr.Zero == pModuleIoInfo)
            {
                throw new VmException(MV_ERR_NODATA);
            }

            ExternalCallHelper.PtrToStructureWithoutFree(pModuleIoInfo, ref stIoInfoList);

            isSetSuccessful = false;
            // Four leaves are expected, all from POINT composites, to be filled in the order start
            // X, start Y, end X, end Y.
            nSetCnt = 4;
            KInputName = new string[nSetCnt];

            //模块IO链表
            for (int nInfoCnt = 0; nInfoCnt < stIoInfoList.nNum; nInfoCnt++)
            {
                ImvsSdkDefine.IMVS_MODULE_IO_INFO IoInfo = (ImvsSdkDefine.IMVS_MODULE_IO_INFO)Marshal.PtrToStructure(stIoInfoList.pstModuIoInfo + nInfoCnt * Marshal.SizeOf(typeof(ImvsSdkDefine.IMVS_MODULE_IO_INFO)), typeof(ImvsSdkDefine.IMVS_MODULE_IO_INFO));
                string structName = Encoding.UTF8.GetString(IoInfo.szParamName, 0, IoInfo.szParamName.Length).TrimEnd('\0');

                if (mszParamName == structName)
                {
                    // The matched entry must be typed LINE.
                    if ("LINE" != Encoding.Default.GetString(IoInfo.szParamType).TrimEnd('\0'))
                    {
                        throw new VmException(MV_ERR_WRONGJSON);
                    }

                    int k = 0;
                    //模块数据链表
                    for (int j = 0; j < IoInfo.nNum; j++)
                    {
                        ImvsSdkDefine.IMVS_MODULE_IO_INFO ComIoInfo = (ImvsSdkDefine.IMVS_MODULE_IO_INFO)Marshal.PtrToStructure(IoInfo.pstCombInfo + j * Marshal.SizeOf(typeof(ImvsSdkDefine.IMVS_MODULE_IO_INFO)), typeof(ImvsSdkDefine.IMVS_MODULE_IO_INFO));
                        // Only composite sub-entries are examined here. Plain fields of any type
                        // are skipped, whereas SetInputBox collects plain float fields.
                        if (2 == ComIoInfo.nDataType)
                        {
                            //point
                            if ("POINT" != Encoding.Default.GetString(ComIoInfo.szParamType).TrimEnd('\0'))
                            {
                                throw new VmException(MV_ERR_WRONGJSON);
                            }
                            ImvsSdkDefine.IMVS_MODULE_IO_INFO stPointInfo;
                            for (int m = 0; m < ComIoInfo.nNum; m++)
                            {
                                // Each leaf of a POINT composite is read and must be typed float.
                                stPointInfo = (ImvsSdkDefine.IMVS_MODULE_IO_INFO)Marshal.PtrToStructure(ComIoInfo.pstCombInfo + m * Marshal.SizeOf(typeof(ImvsSdkDefine.IMVS_MODULE_IO_INFO)), typeof(ImvsSdkDefine.IMVS_MODULE_IO_INFO));
                                if ("float" != Encoding.Default.GetString(stPointInfo.szParamType).TrimEnd('\0')) { throw new VmException(MV_ERR_WRONGJSON); }
                                KInputName[k++] = Encoding.Default.GetString(stPointInfo.szParamName).TrimEnd('\0');
                            }

                        }

                    }
                    isSetSuccessful = true;
                    break;
                }
            }

            if (isSetSuccessful)
            {
                //设置模块输入参数 
                ImvsSdkDefine.IMVS_INPUT_FLOAT_LIST_INFO stKInputFloatInfo = new ImvsSdkDefine.IMVS_INPUT_FLOAT_LIST_INFO();
                stKInputFloatInfo.nNum = nSetCnt;
                ImvsSdkDefine.IMVS_INPUT_FLOAT_INFO[] astKIn = new ImvsSdkDefine.IMVS_INPUT_FLOAT_INFO[stKInputFloatInfo.nNum];

                // Four parallel arrays take the start and end coordinates of each line at the same
                // index.
                float[] fStartX = new float[stLine.Count];
                float[] fStartY = new float[stLine.Count];
                float[] fEndX = new float[stLine.Count];
                float[] fEndY = new float[stLine.Count];

                for (int i = 0; i < stLine.Count; i++)
                {
                    fStartX[i] = stLine[i].StartPoint.X;
                    fStartY[i] = stLine[i].StartPoint.Y;
                    fEndX[i] = stLine[i].EndPoint.X;
                    fEndY[i] = stLine[i].EndPoint.Y;
                }

                // The order start X, start Y, end X, end Y pairs these arrays with the names in
                // the order the composites' leaves were collected.
                List<float[]> fAll = new List<float[]>();
                fAll.Add(fStartX);
                fAll.Add(fStartY);
                fAll.Add(fEndX);
                fAll.Add(fEndY);

                // One block per coordinate, each with one float per line. Four lines give four
                // blocks of 16 bytes.
                for (int i = 0; i < stKInputFloatInfo.nNum; i++)
                {
                    string sKInputName = KInputName[i];
                    astKIn[i].strParamName = StringUtil.UTF8GetFixLenBytes(sKInputName, 128);
                    astKIn[i].nValueNum = stLine.Count;
                    astKIn[i].pFloatValue = Marshal.AllocHGlobal(Marshal.SizeOf(typeof(float)) * astKIn[i].nValueNum);
                    List<byte> btsF = new List<byte>();
                    foreach (var key in fAll[i])
                    {
                        btsF.AddRange(DataTransf.FloatToByte(key));
                    }
                    Marshal.Copy(btsF.ToArray(), 0, astKIn[i].pFloatValue, btsF.Count);
                }

                // The four structs are packed into one array block referenced by the list struct.
                stKInputFloatInfo.pstFloatValueList = Marshal.AllocHGlobal(stKInputFloatInfo.nNum * Marshal.SizeOf(typeof(ImvsSdkDefine.IMVS_INPUT_FLOAT_INFO)));
                List<byte> bytess = new List<byte>();
                foreach (var key in astKIn)
                {
                    bytess.AddRange(DataTransf.Structure2Bytes(key));
                }
                Marshal.Copy(bytess.ToArray(), 0, stKInputFloatInfo.pstFloatValueList, bytess.Count);

                // Sets all line coordinates in one call.
                nRet = ServerSDKAPI.IMVS_SetInputFloat(CVmObjectBase.mhandle, ModuleID, ref stKInputFloatInfo);

                // Frees every value block and then the struct array, whether or not the call
                // succeeded.
                for (int i = 0; i < stKInputFloatInfo.nNum; i++)
                {
                    if (IntPtr.Zero != astKIn[i].pFloatValue)
                    {
                        Marshal.FreeHGlobal(astKIn[i].pFloatValue);
                        astKIn[i].pFloatValue = IntPtr.Zero;
                    }
                }
                if (IntPtr.Zero != stKInputFloatInfo.pstFloatValueList)
                {
                    Marshal.FreeHGlobal(stKInputFloatInfo.pstFloatValueList);
                    stKInputFloatInfo.pstFloatValueList = IntPtr.Zero;
                }
                if (MV_OK != nRet)
                {
                    throw new VmException(nRet);
                }
            }
            else
            {
                // Raised when the scan found no entry with the adjusted name.
                throw new VmException(MV_ERR_NOTMATCH);
            }
        }

        /// <summary>
        /// 设置模块输入ROI2D点3.0
        /// </summary>
        public void SetInputPoint(string strParamName, List<PointF> stPointF)
        {
            // A null list is rejected. An empty one still sends both inputs with nValueNum 0.
            if (string.IsNullOrEmpty(strParamName) || stPointF == null)
            {
                throw new VmException(MV_ERR_PARAMS);
            }

            string mszParamName = ReName(ModuleID, strParamName);
            int nRet = MV_EC_UNKOWNERR;
            IntPtr pModuleIoInfo = IntPtr.Zero;
            ImvsSdkDefine.IMVS_MODULE_IO_INFO_LIST stIoInfoList = new ImvsSdkDefine.IMVS_MODULE_IO_INFO_LIST();
            bool isSetSuccessful;
            int nSetCnt;
            string[] KInputName;

            nRet = ServerSDKAPI.IMVS_GetModuInputIOInfo(CVmObjectBase.mhandle, ModuleID, ref pModuleIoInfo);//获取模块输入IO
            if (MV_OK != nRet)
            {
                throw new VmException(nRet);
            }
            if (IntPtr.Zero == pModuleIoInfo)
            {
                throw new VmException(MV_ERR_NODATA);
            }

            ExternalCallHelper.PtrToStructureWithoutFree(pModuleIoInfo, ref stIoInfoList);

            isSetSuccessful = false;
            // Two leaves are expected, X and Y, taken only from plain float fields of the entry. A
            // third plain field would overflow the array.
            nSetCnt = 2;
            KInputName = new string[nSetCnt];

            //模块IO链表
            for (int nInfoCnt = 0; nInfoCnt < stIoInfoList.nNum; nInfoCnt++)
            {
                ImvsSdkDefine.IMVS_MODULE_IO_INFO IoInfo = (ImvsSdkDefine.IMVS_MODULE_IO_INFO)Marshal.PtrToStructure(stIoInfoList.pstModuIoInfo + nInfoCnt * Marshal.SizeOf(typeof(ImvsSdkDefine.IMVS_MODULE_IO_INFO)), typeof(ImvsSdkDefine.IMVS_MODULE_IO_INFO));
                string structName = Encoding.UTF8.GetString(IoInfo.szParamName, 0, IoInfo.szParamName.Length).TrimEnd('\0');

                if (mszParamName == structName)
                {
                    //判断模块IO类型，为POINT则继续，否则报错
                    if ("POINT" != Encoding.Default.GetString(IoInfo.szParamType).TrimEnd('\0'))
                    {
                        // The matched entry itself must be typed POINT. Its plain sub-entries are
                        // the coordinate fields.
                        throw new VmException(MV_ERR_WRONGJSON);
                    }

                    // k numbers the float fields in description order, so the first becomes the X
                    // name and the second the Y name.
                    int k = 0;
                    //判断IO模块数据链表
                    for (int j = 0; j < IoInfo.nNum; j++)
                    {
                        ImvsSdkDefine.IMVS_MODULE_IO_INFO ComIoInfo = (ImvsSdkDefine.IMVS_MODULE_IO_INFO)Marshal.PtrToStructure(IoInfo.pstCombInfo + j * Marshal.SizeOf(typeof(ImvsSdkDefine.IMVS_MODULE_IO_INFO)), typeof(ImvsSdkDefine.IMVS_MODULE_IO_INFO));
                        // Only plain fields are collected. Composite sub-entries are passed over
                        // without checks.
                        if (1 == ComIoInfo.nDataType)
                        {
                            if ("float" != Encoding.Default.GetString(ComIoInfo.szParamType).TrimEnd('\0'))
                            {
                                throw new VmException(MV_ERR_WRONGJSON);
                            }
                            KInputName[k++] = Encoding.Default.GetString(ComIoInfo.szParamName).TrimEnd('\0');
                        }
                    }
                    isSetSuccessful = true;
                    break;
                }
            }

            if (isSetSuccessful)
            {
                //设置模块输入参数 
                ImvsSdkDefine.IMVS_INPUT_FLOAT_LIST_INFO stKInputFloatInfo = new ImvsSdkDefine.IMVS_INPUT_FLOAT_LIST_INFO();
                stKInputFloatInfo.nNum = nSetCnt;
                ImvsSdkDefine.IMVS_INPUT_FLOAT_INFO[] astKIn = new ImvsSdkDefine.IMVS_INPUT_FLOAT_INFO[stKInputFloatInfo.nNum];

                float[] fStartX = new float[stPointF.Count];
                float[] fStartY = new float[stPointF.Count];

                // Each point's X and Y go to the same index in two parallel arrays.
                for (int i = 0; i < stPointF.Count; i++)
                {
                    fStartX[i] = stPointF[i].X;
                    fStartY[i] = stPointF[i].Y;
                }

                List<float[]> fAll = new List<float[]>();
                fAll.Add(fStartX);
                fAll.Add(fStartY);

                // One block per coordinate with one float per point. Five points give two blocks
                // of 20 bytes.
                for (int i = 0; i < stKInputFloatInfo.nNum; i++)
                {
                    string sKInputName = KInputName[i];
                    astKIn[i].strParamName = StringUtil.UTF8GetFixLenBytes(sKInputName, 128);
                    astKIn[i].nValueNum = stPointF.Count;
                    astKIn[i].pFloatValue = Marshal.AllocHGlobal(Marshal.SizeOf(typeof(float)) * astKIn[i].nValueNum);
                    List<byte> btsF = new List<byte>();
                    foreach (var key in fAll[i])
                    {
                        btsF.AddRange(DataTransf.FloatToByte(key));
                    }
                    Marshal.Copy(btsF.ToArray(), 0, astKIn[i].pFloatValue, btsF.Count);
                }

                // Both structs are copied back to back into the list block.
                stKInputFloatInfo.pstFloatValueList = Marshal.AllocHGlobal(stKInputFloatInfo.nNum * Marshal.SizeOf(typeof(ImvsSdkDefine.IMVS_INPUT_FLOAT_INFO)));
                List<byte> bytess = new List<byte>();
                foreach (var key in astKIn)
                {
                    bytess.AddRange(DataTransf.Structure2Bytes(key));
                }
                Marshal.Copy(bytess.ToArray(), 0, stKInputFloatInfo.pstFloatValueList, bytess.Count);

                // Sets X and Y together in one call.
                nRet = ServerSDKAPI.IMVS_SetInputFloat(CVmObjectBase.mhandle, ModuleID, ref stKInputFloatInfo);

                // Releases the value blocks and the struct array before acting on the return code.
                for (int i = 0; i < stKInputFloatInfo.nNum; i++)
                {
                    if (IntPtr.Zero != astKIn[i].pFloatValue)
                    {
                        Marshal.FreeHGlobal(astKIn[i].pFloatValue);
                        astKIn[i].pFloatValue = IntPtr.Zero;
                    }
                }
                if (IntPtr.Zero != stKInputFloatInfo.pstFloatValueList)
                {
                    Marshal.FreeHGlobal(stKInputFloatInfo.pstFloatValueList);
                    stKInputFloatInfo.pstFloatValueList = IntPtr.Zero;
                }
                if (MV_OK != nRet)
                {
                    throw new VmException(nRet);
                }
            }
            else
            {
                // Raised when no entry carries the adjusted name.
                throw new VmException(MV_ERR_NOTMATCH);
            }

        }


        /// <summary>
        /// 设置模块输入的坐标系及标定纠正等信息
        /// </summary>
        /// <param name="strParamName">参数名</param>
        /// <param name="stFixture">要设置的坐标系及标定纠正等信息</param>
        public void SetInputFixture(string strParamName, Fixture stFixture)
        {
            // Only the name and the object are checked. Each of its ten numeric fields is sent as
            // it is.
            if (string.IsNullOrEmpty(strParamName) || stFixture == null)
            {
                throw new VmException(MV_ERR_PARAMS);
            }

            string mszParamName = ReName(ModuleID, strParamName);
            int nRet = MV_EC_UNKOWNERR;
            IntPtr pModuleIoInfo = IntPtr.Zero;
            ImvsSdkDefine.IMVS_MODULE_IO_INFO_LIST stIoInfoList = new ImvsSdkDefine.IMVS_MODULE_IO_INFO_LIST();
            bool isSetSuccessful;
            int nSetCnt;
            string[] KInputName;

            nRet = ServerSDKAPI.IMVS_GetModuInputIOInfo(CVmObjectBase.mhandle, ModuleID, ref pModuleIoInfo);//获取模块输入IO
            if (MV_OK != nRet)
            {
                throw new VmException(nRet);
            }
            if (IntPtr.Zero == pModuleIoInfo)
            {
                throw new VmException(MV_ERR_NODATA);
            }

            ExternalCallHelper.PtrToStructureWithoutFree(pModuleIoInfo, ref stIoInfoList);

            isSetSuccessful = false;
            // Ten float leaves are expected, and each receives exactly one value.
            nSetCnt = 10;
            KInputName = new string[nSetCnt];

            //模块IO链表
            for (int nInfoCnt = 0; nInfoCnt < stIoInfoList.nNum; nInfoCnt++)
            {
                ImvsSdkDefine.IMVS_MODULE_IO_INFO IoInfo = (ImvsSdkDefine.IMVS_MODULE_IO_INFO)Marshal.PtrToStructure(stIoInfoList.pstModuIoInfo + nInfoCnt * Marshal.SizeOf(typeof(ImvsSdkDefine.IMVS_MODULE_IO_INFO)), typeof(ImvsSdkDefine.IMVS_MODULE_IO_INFO));
                string structName = Encoding.UTF8.GetString(IoInfo.szParamName, 0, IoInfo.szParamName.Length).TrimEnd('\0');

                if (mszParamName == structName)
                {
                    //判断模块IO类型，为FIXTURE则继续，否则报错
                    if ("FIXTURE" != Encoding.Default.GetString(IoInfo.szParamType).TrimEnd('\0'))
                    {
                        // A name match with a type other than FIXTURE fails with MV_ERR_WRONGJSON.
                        throw new VmException(MV_ERR_WRONGJSON);
                    }

                    // k numbers both plain float fields and POINT leaves in description order,
                    // across all sub-entries.
                    int k = 0;
                    //判断IO模块数据链表
                    for (int j = 0; j < IoInfo.nNum; j++)
                    {
                        ImvsSdkDefine.IMVS_MODULE_IO_INFO ComIoInfo = (ImvsSdkDefine.IMVS_MODULE_IO_INFO)Marshal.PtrToStructure(IoInfo.pstCombInfo + j * Marshal.SizeOf(typeof(ImvsSdkDefine.IMVS_MODULE_IO_INFO)), typeof(ImvsSdkDefine.IMVS_MODULE_IO_INFO));
                        // Plain fields must be float, and composites must be POINT with float
                        // leaves. Other data types are skipped.
                        if (1 == ComIoInfo.nDataType)
                        {
                            if ("float" != Encoding.Default.GetString(ComIoInfo.szParamType).TrimEnd('\0'))
                            {
                                throw new VmException(MV_ERR_WRONGJSON);
                            }
                            KInputName[k++] = Encoding.Default.GetString(ComIoInfo.szParamName).TrimEnd('\0');
                        }
                        else if (2 == ComIoInfo.nDataType)
                        {
                            //point
                            if ("POINT" != Encoding.Default.GetString(ComIoInfo.szParamType).TrimEnd('\0'))
                            {
                                throw new VmException(MV_ERR_WRONGJSON);
                            }
                            ImvsSdkDefine.IMVS_MODULE_IO_INFO stPointInfo;
                            for (int m = 0; m < ComIoInfo.nNum; m++)
                            {
                                // Reads the POINT composite's leaves, which are checked and stored
                                // in the same order.
                                stPointInfo = (ImvsSdkDefine.IMVS_MODULE_IO_INFO)Marshal.PtrToStructure(ComIoInfo.pstCombInfo + m * Marshal.SizeOf(typeof(ImvsSdkDefine.IMVS_MODULE_IO_INFO)), typeof(ImvsSdkDefine.IMVS_MODULE_IO_INFO));
                                if ("float" != Encoding.Default.GetString(stPointInfo.szParamType).TrimEnd('\0')) { throw new VmException(MV_ERR_WRONGJSON); }
                                KInputName[k++] = Encoding.Default.GetString(stPointInfo.szParamName).TrimEnd('\0');
                            }

                        }

                    }
                    isSetSuccessful = true;
                    break;
                }
            }

            if (isSetSuccessful)
            {
                //设置模块输入参数 
                ImvsSdkDefine.IMVS_INPUT_FLOAT_LIST_INFO stKInputFloatInfo = new ImvsSdkDefine.IMVS_INPUT_FLOAT_LIST_INFO();
                stKInputFloatInfo.nNum = nSetCnt;
                ImvsSdkDefine.IMVS_INPUT_FLOAT_INFO[] astKIn = new ImvsSdkDefine.IMVS_INPUT_FLOAT_INFO[stKInputFloatInfo.nNum];

                // This setter builds a single array with one value per leaf instead of one array
                // per field. Its order (initial point X and Y, angle, scale X, scale Y, then the
                // same five for the run pose) must match the order of the collected names.
                float[] fAll = new float[stKInputFloatInfo.nNum];
                fAll[0] = stFixture.stInitPoint.X;
                fAll[1] = stFixture.stInitPoint.Y;
                fAll[2] = stFixture.fInitAngle;
                fAll[3] = stFixture.fInitScaleX;
                fAll[4] = stFixture.fInitScaleY;
                fAll[5] = stFixture.stRunPoint.X;
                fAll[6] = stFixture.stRunPoint.Y;
                fAll[7] = stFixture.fRunAngle;
                fAll[8] = stFixture.fRunScaleX;
                fAll[9] = stFixture.fRunScaleY;

                for (int i = 0; i < stKInputFloatInfo.nNum; i++)
                {
                    string sKInputName = KInputName[i];
                    astKIn[i].strParamName = StringUtil.UTF8GetFixLenBytes(sKInputName, 128);
                    // nValueNum is 1, so each block holds one 4-byte float.
                    astKIn[i].nValueNum = 1;
                    astKIn[i].pFloatValue = Marshal.AllocHGlobal(Marshal.SizeOf(typeof(float)) * astKIn[i].nValueNum);
                    List<byte> btsF = new List<byte>();
                    btsF.AddRange(DataTransf.FloatToByte(fAll[i]));
                    Marshal.Copy(btsF.ToArray(), 0, astKIn[i].pFloatValue, btsF.Count);
                }

                // The ten structs are packed into one block for pstFloatValueList.
                stKInputFloatInfo.pstFloatValueList = Marshal.AllocHGlobal(stKInputFloatInfo.nNum * Marshal.SizeOf(typeof(ImvsSdkDefine.IMVS_INPUT_FLOAT_INFO)));
                List<byte> bytess = new List<byte>();
                foreach (var key in astKIn)
                {
                    bytess.AddRange(DataTransf.Structure2Bytes(key));
                }
                Marshal.Copy(bytess.ToArray(), 0, stKInputFloatInfo.pstFloatValueList, bytess.Count);

                // All ten values are set in one call. The result is checked after cleanup.
                nRet = ServerSDKAPI.IMVS_SetInputFloat(CVmObjectBase.mhandle, ModuleID, ref stKInputFloatInfo);

                // Frees the ten value blocks and then the list block.
                for (int i = 0; i < stKInputFloatInfo.nNum; i++)
                {
                    if (IntPtr.Zero != astKIn[i].pFloatValue)
                    {
                        Marshal.FreeHGlobal(astKIn[i].pFloatValue);
                        astKIn[i].pFloatValue = IntPtr.Zero;
                    }
                }
                if (IntPtr.Zero != stKInputFloatInfo.pstFloatValueList)
                {
                    Marshal.FreeHGlobal(stKInputFloatInfo.pstFloatValueList);
                    stKInputFloatInfo.pstFloatValueList = IntPtr.Zero;
                }
                if (MV_OK != nRet)
                {
                    throw new VmException(nRet);
                }
            }
            else
            {
                // Raised when the scan found no entry with the adjusted name.
                throw new VmException(MV_ERR_NOTMATCH);
            }
        }

        /// <summary>
        /// 设置模块输入多特征点集3.0
        /// </summary>
        /// <param name="strParamName">输入参数名</param>
        /// <param name="stMatchOutline">要设置的特征列表</param>
        public void SetInputPointset(string strParamName, List<MatchOutline> stMatchOutline)
        {
            // A null list is rejected. An empty list produces a zero-length data buffer.
            if (string.IsNullOrEmpty(strParamName) || stMatchOutline == null)
            {
                throw new VmException(MV_ERR_PARAMS);
            }

            string mszParamName = ReName(ModuleID, strParamName);
            int nRet = MV_EC_UNKOWNERR;
            IntPtr pModuleIoInfo = IntPtr.Zero;
            ImvsSdkDefine.IMVS_MODULE_IO_INFO_LIST stIoInfoList = new ImvsSdkDefine.IMVS_MODULE_IO_INFO_LIST();
            bool isSetSuccessful;
            int nSetCnt;
            string[] KInputName;

            nRet = ServerSDKAPI.IMVS_GetModuInputIOInfo(CVmObjectBase.mhandle, ModuleID, ref pModuleIoInfo);//获取模块输入IO
            if (MV_OK != nRet)
            {
                throw new VmException(nRet);
            }
            if (IntPtr.Zero == pModuleIoInfo)
            {
                throw new VmException(MV_ERR_NODATA);
            }

            ExternalCallHelper.PtrToStructureWithoutFree(pModuleIoInfo, ref stIoInfoList);

            isSetSuccessful = false;
            nSetCnt = 2;
            KInputName = new string[nSetCnt];

            //模块IO链表
            for (int nInfoCnt = 0; nInfoCnt < stIoInfoList.nNum; nInfoCnt++)
            {
                ImvsSdkDefine.IMVS_MODULE_IO_INFO IoInfo = (ImvsSdkDefine.IMVS_MODULE_IO_INFO)Marshal.PtrToStructure(stIoInfoList.pstModuIoInfo + nInfoCnt * Marshal.SizeOf(typeof(ImvsSdkDefine.IMVS_MODULE_IO_INFO)), typeof(ImvsSdkDefine.IMVS_MODULE_IO_INFO));
                string structName = Encoding.UTF8.GetString(IoInfo.szParamName, 0, IoInfo.szParamName.Length).TrimEnd('\0');

                if (mszParamName == structName)
                {
                    // The matched entry must be typed CONTOURPOINTS.
                    if ("CONTOURPOINTS" != Encoding.Default.GetString(IoInfo.szParamType).TrimEnd('\0'))
                    {
                        throw new VmException(MV_ERR_WRONGJSON);
                    }

                    //模块数据链表
                    for (int j = 0; j < IoInfo.nNum; j++)
                    {
                        ImvsSdkDefine.IMVS_MODULE_IO_INFO ComIoInfo = (ImvsSdkDefine.IMVS_MODULE_IO_INFO)Marshal.PtrToStructure(IoInfo.pstCombInfo + j * Marshal.SizeOf(typeof(ImvsSdkDefine.IMVS_MODULE_IO_INFO)), typeof(ImvsSdkDefine.IMVS_MODULE_IO_INFO));
                        if (1 == ComIoInfo.nDataType)
                        {
                            if ("float" != Encoding.Default.GetString(ComIoInfo.szParamType).TrimEnd('\0'))
                            {
                                KInputName[0] = Encoding.Default.GetString(ComIoInfo.szParamName).TrimEnd('\0');
                            }
                        }
                    }
                    isSetSuccessful = true;
                    break;
                }
            }

            if (!isSetSuccessful)
            {
                throw new VmException(MV_ERR_NOTMATCH);
            }

            ImvsSdkDefine.IMVS_MODULE_INPUT_DATA_INFO stKInputDataInfo = new ImvsSdkDefine.IMVS_MODULE_INPUT_DATA_INFO();
            string sKInputImageName = KInputName[0];

            // All outlines are flattened into one byte stream. Each point in each MatchOutline's
            // MatchOutlinePoints is turned into bytes by Structure2Bytes in list order, with no
            // separator or per-outline count, so outlines of 3 and 2 points give five point
            // records back to back.
            List<byte> bytess = new List<byte>();
            foreach (var key in stMatchOutline)
            {
                foreach (var key1 in key.MatchOutlinePoints)
                {
                    bytess.AddRange(DataTransf.Structure2Bytes(key1));
                }
            }

            // Keyed by slot 0, the only name slot this setter reads.
            stKInputDataInfo.strParamName = StringUtil.UTF8GetFixLenBytes(sKInputImageName, 128);
            // nDataLen is the total byte count, so the receiver sees only a length, not how many
            // outlines made it up.
            stKInputDataInfo.nDataLen = (uint)bytess.Count;
            // The point bytes are copied into a new unmanaged block owned by this method, unlike
            // the image setters, which pass the caller's buffer.
            stKInputDataInfo.pData = Marshal.AllocHGlobal(bytess.Count);
            Marshal.Copy(bytess.ToArray(), 0, stKInputDataInfo.pData, bytess.Count);


            // Sends the whole point set in one call.
            nRet = ServerSDKAPI.IMVS_SetInputPointset(CVmObjectBase.mhandle, ModuleID, ref stKInputDataInfo);

            // The block is handed to ExternalCallHelper.FreeBytesIntPtr right after the call and
            // before the return code is examined.
            ExternalCallHelper.FreeBytesIntPtr(stKInputDataInfo.pData);

            if (nRet != MV_OK)
            {
                throw new VmException(nRet);
            }
        }

        /// <summary>
        /// 设置模块输入矩形ROI3.0
        /// </summary>
        /// <param name="strParamName">矩形参数名</param>
        /// <param name="stRectF">要设置的矩形列表</param>
        public void SetInputRect(string strParamName, List<RectF> stRectF)
        {
            // A null list is rejected. An empty list sends four inputs with nValueNum 0.
            if (string.IsNullOrEmpty(strParamName) || stRectF == null)
            {
                throw new VmException(MV_ERR_PARAMS);
            }

            string mszParamName = ReName(ModuleID, strParamName);
            int nRet = MV_EC_UNKOWNERR;
            IntPtr pModuleIoInfo = IntPtr.Zero;
            ImvsSdkDefine.IMVS_MODULE_IO_INFO_LIST stIoInfoList = new ImvsSdkDefine.IMVS_MODULE_IO_INFO_LIST();
            bool isSetSuccessful;
            int nSetCnt;
            string[] KInputName;

            nRet = ServerSDKAPI.IMVS_GetModuInputIOInfo(CVmObjectBase.mhandle, ModuleID, ref pModuleIoInfo);//获取模块输入IO
            if (MV_OK != nRet)
            {
                throw new VmException(nRet);
            }
            if (IntPtr.Zero == pModuleIoInfo)
            {
                throw new VmException(MV_ERR_NODATA);
            }

            ExternalCallHelper.PtrToStructureWithoutFree(pModuleIoInfo, ref stIoInfoList);

            isSetSuccessful = false;
            // Four float leaves are expected, to be filled in the order RectPoint X, RectPoint Y,
            // width, height.
            nSetCnt = 4;
            KInputName = new string[nSetCnt];

            //模块IO链表
            for (int nInfoCnt = 0; nInfoCnt < stIoInfoList.nNum; nInfoCnt++)
            {
                ImvsSdkDefine.IMVS_MODULE_IO_INFO IoInfo = (ImvsSdkDefine.IMVS_MODULE_IO_INFO)Marshal.PtrToStructure(stIoInfoList.pstModuIoInfo + nInfoCnt * Marshal.SizeOf(typeof(ImvsSdkDefine.IMVS_MODULE_IO_INFO)), typeof(ImvsSdkDefine.IMVS_MODULE_IO_INFO));
                string structName = Encoding.UTF8.GetString(IoInfo.szParamName, 0, IoInfo.szParamName.Length).TrimEnd('\0');

                if (mszParamName == structName)
                {
                    // The type string is compared exactly, so this entry must be typed Rect in
                    // mixed case, unlike the upper-case types the other setters expect.
                    if ("Rect" != Encoding.Default.GetString(IoInfo.szParamType).TrimEnd('\0'))
                    {
                        throw new VmException(MV_ERR_WRONGJSON);
                    }

                    // k spans plain float fields and POINT leaves in description order.
                    int k = 0;
                    //模块数据链表
                    for (int j = 0; j < IoInfo.nNum; j++)
                    {
                        ImvsSdkDefine.IMVS_MODULE_IO_INFO ComIoInfo = (ImvsSdkDefine.IMVS_MODULE_IO_INFO)Marshal.PtrToStructure(IoInfo.pstCombInfo + j * Marshal.SizeOf(typeof(ImvsSdkDefine.IMVS_MODULE_IO_INFO)), typeof(ImvsSdkDefine.IMVS_MODULE_IO_INFO));
                        // Plain fields must be float, and composites must be POINT with float
                        // leaves. Other data types are skipped silently.
                        if (1 == ComIoInfo.nDataType)
                        {
                            if ("float" != Encoding.Default.GetString(ComIoInfo.szParamType).TrimEnd('\0'))
                            {
                                throw new VmException(MV_ERR_WRONGJSON);
                            }
                            KInputName[k++] = Encoding.Default.GetString(ComIoInfo.szParamName).TrimEnd('\0');

                        }
                        else if (2 == ComIoInfo.nDataType)
                        {
                            //point
                            if ("POINT" != Encoding.Default.GetString(ComIoInfo.szParamType).TrimEnd('\0'))
                            {
                                throw new VmException(MV_ERR_WRONGJSON);
                            }
                            ImvsSdkDefine.IMVS_MODULE_IO_INFO stPointInfo;
                            for (int m = 0; m < ComIoInfo.nNum; m++)
                            {
                                stPointInfo = (ImvsSdkDefine.IMVS_MODULE_IO_INFO)Marshal.PtrToStructure(ComIoInfo.pstCombInfo + m * Marshal.SizeOf(typeof(ImvsSdkDefine.IMVS_MODULE_IO_INFO)), typeof(ImvsSdkDefine.IMVS_MODULE_IO_INFO));
                                if ("float" != Encoding.Default.GetString(stPointInfo.szParamType).TrimEnd('\0')) { throw new VmException(MV_ERR_WRONGJSON); }
                                KInputName[k++] = Encoding.Default.GetString(stPointInfo.szParamName).TrimEnd('\0');
                            }

                        }

                    }
                    isSetSuccessful = true;
                    break;
                }
            }

            if (isSetSuccessful)
            {
                //设置模块输入参数 
                ImvsSdkDefine.IMVS_INPUT_FLOAT_LIST_INFO stKInputFloatInfo = new ImvsSdkDefine.IMVS_INPUT_FLOAT_LIST_INFO();
                stKInputFloatInfo.nNum = nSetCnt;
                ImvsSdkDefine.IMVS_INPUT_FLOAT_INFO[] astKIn = new ImvsSdkDefine.IMVS_INPUT_FLOAT_INFO[stKInputFloatInfo.nNum];

                // Four parallel arrays take each rectangle's RectPoint coordinates, width and
                // height at the same index.
                float[] fLeftX = new float[stRectF.Count];
                float[] fLeftY = new float[stRectF.Count];
                float[] fWidth = new float[stRectF.Count];
                float[] fHeight = new float[stRectF.Count];


                for (int i = 0; i < stRectF.Count; i++)
                {
                    fLeftX[i] = stRectF[i].RectPoint.X;
                    fLeftY[i] = stRectF[i].RectPoint.Y;
                    fWidth[i] = stRectF[i].RectWidth;
                    fHeight[i] = stRectF[i].RectHeight;
                }

                // The order of fAll (X, Y, width, height) must match the order in which the leaf
                // names were collected.
                List<float[]> fAll = new List<float[]>();
                fAll.Add(fLeftX);
                fAll.Add(fLeftY);
                fAll.Add(fWidth);
                fAll.Add(fHeight);

                // One block per field with one float per rectangle. Two rectangles give four
                // blocks of 8 bytes.
                for (int i = 0; i < stKInputFloatInfo.nNum; i++)
                {
                    string sKInputName = KInputName[i];
                    astKIn[i].strParamName = StringUtil.UTF8GetFixLenBytes(sKInputName, 128);
                    astKIn[i].nValueNum = stRectF.Count;
                    astKIn[i].pFloatValue = Marshal.AllocHGlobal(Marshal.SizeOf(typeof(float)) * astKIn[i].nValueNum);
                    List<byte> btsF = new List<byte>();
                    foreach (var key in fAll[i])
                    {
                        btsF.AddRange(DataTransf.FloatToByte(key));
                    }
                    Marshal.Copy(btsF.ToArray(), 0, astKIn[i].pFloatValue, btsF.Count);
                }

                // The four structs are packed into one array block.
                stKInputFloatInfo.pstFloatValueList = Marshal.AllocHGlobal(stKInputFloatInfo.nNum * Marshal.SizeOf(typeof(ImvsSdkDefine.IMVS_INPUT_FLOAT_INFO)));
                List<byte> bytess = new List<byte>();
                foreach (var key in astKIn)
                {
                    bytess.AddRange(DataTransf.Structure2Bytes(key));
                }
                Marshal.Copy(bytess.ToArray(), 0, stKInputFloatInfo.pstFloatValueList, bytess.Count);

                // Sets all four rectangle fields in one call.
                nRet = ServerSDKAPI.IMVS_SetInputFloat(CVmObjectBase.mhandle, ModuleID, ref stKInputFloatInfo);

                // Frees the per-field blocks and the struct array before checking the result.
                for (int i = 0; i < stKInputFloatInfo.nNum; i++)
                {
                    if (IntPtr.Zero != astKIn[i].pFloatValue)
                    {
                        Marshal.FreeHGlobal(astKIn[i].pFloatValue);
                        astKIn[i].pFloatValue = IntPtr.Zero;
                    }
                }
                if (IntPtr.Zero != stKInputFloatInfo.pstFloatValueList)
                {
                    Marshal.FreeHGlobal(stKInputFloatInfo.pstFloatValueList);
                    stKInputFloatInfo.pstFloatValueList = IntPtr.Zero;
                }
                if (MV_OK != nRet)
                {
                    throw new VmException(nRet);
                }
            }
            else
            {
                // Raised when no entry carries the adjusted name.
                throw new VmException(MV_ERR_NOTMATCH);
            }



        }

        /// <summary>
        /// 设置模块输入的语义信息3.0
        /// </summary>
        /// <param name="strParamName">参数名</param>
        /// <param name="stClassInfo">要设置的语义信息</param>
        public void SetInputClassInfo(string strParamName, List<ClassInfo> stClassInfo)
        {
            // A null list is rejected. An empty list sends one int input and one string input,
            // each with nValueNum 0.
            if (string.IsNullOrEmpty(strParamName) || stClassInfo == null)
            {
                throw new VmException(MV_ERR_PARAMS);
            }

            string mszParamName = ReName(ModuleID, strParamName);
            int nRet = MV_EC_UNKOWNERR;
            IntPtr pModuleIoInfo = IntPtr.Zero;
            ImvsSdkDefine.IMVS_MODULE_IO_INFO_LIST stIoInfoList = new ImvsSdkDefine.IMVS_MODULE_IO_INFO_LIST();
            bool isSetSuccessful;
            int nSetCnt;
            string[] KInputName;

            nRet = ServerSDKAPI.IMVS_GetModuInputIOInfo(CVmObjectBase.mhandle, ModuleID, ref pModuleIoInfo);//获取模块输入IO
            if (MV_OK != nRet)
            {
                throw new VmException(nRet);
            }
            if (IntPtr.Zero == pModuleIoInfo)
            {
                throw new VmException(MV_ERR_NODATA);
            }

            ExternalCallHelper.PtrToStructureWithoutFree(pModuleIoInfo, ref stIoInfoList);

            isSetSuccessful = false;
            // Two fixed slots are used instead of a running index: slot 0 holds the string leaf
            // for class names and slot 1 the int leaf for gray values.
            nSetCnt = 2;
            KInputName = new string[nSetCnt];

            //模块IO链表
            for (int nInfoCnt = 0; nInfoCnt < stIoInfoList.nNum; nInfoCnt++)
            {
                ImvsSdkDefine.IMVS_MODULE_IO_INFO IoInfo = (ImvsSdkDefine.IMVS_MODULE_IO_INFO)Marshal.PtrToStructure(stIoInfoList.pstModuIoInfo + nInfoCnt * Marshal.SizeOf(typeof(ImvsSdkDefine.IMVS_MODULE_IO_INFO)), typeof(ImvsSdkDefine.IMVS_MODULE_IO_INFO));
                string structName = Encoding.UTF8.GetString(IoInfo.szParamName, 0, IoInfo.szParamName.Length).TrimEnd('\0');

                if (mszParamName == structName)
                {
                    // The matched entry must be typed CLASSINFO.
                    if ("CLASSINFO" != Encoding.Default.GetString(IoInfo.szParamType).TrimEnd('\0'))
                    {
                        throw new VmException(MV_ERR_WRONGJSON);
                    }
                    //判断IO模块数据链表
                    for (int j = 0; j < IoInfo.nNum; j++)
                    {
                        ImvsSdkDefine.IMVS_MODULE_IO_INFO ComIoInfo = (ImvsSdkDefine.IMVS_MODULE_IO_INFO)Marshal.PtrToStructure(IoInfo.pstCombInfo + j * Marshal.SizeOf(typeof(ImvsSdkDefine.IMVS_MODULE_IO_INFO)), typeof(ImvsSdkDefine.IMVS_MODULE_IO_INFO));
                        // Plain fields must be typed string or int, and a later field of the same
                        // type replaces the earlier name. Composite sub-entries are skipped.
                        if (1 == ComIoInfo.nDataType)
                        {
                            if ("string" == Encoding.Default.GetString(ComIoInfo.szParamType).TrimEnd('\0'))
                            {
                                KInputName[0] = Encoding.Default.GetString(ComIoInfo.szParamName).TrimEnd('\0');
                            }
                            else if ("int" == Encoding.Default.GetString(ComIoInfo.szParamType).TrimEnd('\0'))
                            {
                                KInputName[1] = Encoding.Default.GetString(ComIoInfo.szParamName).TrimEnd('\0');
                            }
                            else
                            {
                                throw new VmException(MV_ERR_WRONGJSON);
                            }
                        }

                    }
                    isSetSuccessful = true;
                    break;
                }
            }

            if (!isSetSuccessful)
            {
                throw new VmException(MV_ERR_NOTMATCH);
            }

            //设置模块输入参数 
            //先设置int
            ImvsSdkDefine.IMVS_INPUT_INT_LIST_INFO KInputIntInfo = new ImvsSdkDefine.IMVS_INPUT_INT_LIST_INFO();
            // One int input carries one gray value per class. Three classes send nValueNum 3 and
            // 12 bytes of ints.
            KInputIntInfo.nNum = 1;
            ImvsSdkDefine.IMVS_INPUT_INT_INFO[] astKIn = new ImvsSdkDefine.IMVS_INPUT_INT_INFO[KInputIntInfo.nNum];

            // GrayValue of class i lands at index i, matching the order of the names sent
            // afterwards.
            int[] iInt = new int[stClassInfo.Count];
            for (int i = 0; i < stClassInfo.Count; i++)
            {
                iInt[i] = stClassInfo[i].GrayValue;
            }

            List<int[]> iAll = new List<int[]>();
            iAll.Add(iInt);

            List<byte> btsI = new List<byte>();

            for (int i = 0; i < KInputIntInfo.nNum; i++)
            {
                // The name comes from slot 1, the int leaf, whatever the value of i.
                string sKInputName = KInputName[1];
                astKIn[i].strParamName = StringUtil.UTF8GetFixLenBytes(sKInputName, 128);
                astKIn[i].nValueNum = stClassInfo.Count;
                // The block holds Count ints and must stay allocated until IMVS_SetInputInt
                // returns.
                astKIn[i].pIntValue = Marshal.AllocHGlobal(Marshal.SizeOf(typeof(int)) * astKIn[i].nValueNum);
                btsI = new List<byte>();
                foreach (var key in iAll[i])
                {
                    btsI.AddRange(DataTransf.IntToByte(key));
                }
                Marshal.Copy(btsI.ToArray(), 0, astKIn[i].pIntValue, btsI.Count);
            }

            // The single int struct is copied into its own list block.
            KInputIntInfo.pstIntValueList = Marshal.AllocHGlobal(Marshal.SizeOf(typeof(ImvsSdkDefine.IMVS_INPUT_INT_INFO)) * KInputIntInfo.nNum);
            btsI = new List<byte>();
            foreach (var key in astKIn)
            {
                btsI.AddRange(DataTransf.Structure2Bytes(key));
            }
            Marshal.Copy(btsI.ToArray(), 0, KInputIntInfo.pstIntValueList, btsI.Count);

            // Gray values are sent first. If this call fails, the names are never sent.
            nRet = ServerSDKAPI.IMVS_SetInputInt(CVmObjectBase.mhandle, ModuleID, ref KInputIntInfo);

            // Frees the value block and the list block before the result is checked.
            for (int i = 0; i < KInputIntInfo.nNum; i++)
            {
                if (IntPtr.Zero != astKIn[i].pIntValue)
                {
                    Marshal.FreeHGlobal(astKIn[i].pIntValue);
                    astKIn[i].pIntValue = IntPtr.Zero;
                }
            }
            if (IntPtr.Zero != KInputIntInfo.pstIntValueList)
            {
                Marshal.FreeHGlobal(KInputIntInfo.pstIntValueList);
                KInputIntInfo.pstIntValueList = IntPtr.Zero;
            }
            if (nRet != MV_OK)
            {
                throw new VmException(nRet);
            }

            //再设置string
            ImvsSdkDefine.IMVS_INPUT_STRING_LIST_INFO KInputStrInfo = new ImvsSdkDefine.IMVS_INPUT_STRING_LIST_INFO();
            // A single string input carries all class names, one value per class.
            KInputStrInfo.nNum = 1;
            ImvsSdkDefine.IMVS_INPUT_STRING_INFO[] astKInStr = new ImvsSdkDefine.IMVS_INPUT_STRING_INFO[KInputStrInfo.nNum];


            string[] sString = new string[stClassInfo.Count];
            for (int i = 0; i < stClassInfo.Count; i++)
            {
                sString[i] = stClassInfo[i].Name;
            }

            List<string[]> sAll = new List<string[]>();
            sAll.Add(sString);

            // Each class name becomes one IMVS_STRING_DATA_INFO whose value is a fixed 4096-byte
            // UTF-8 buffer, so N classes need N times that struct's marshaled size.
            ImvsSdkDefine.IMVS_STRING_DATA_INFO[] astFloatStrData = new ImvsSdkDefine.IMVS_STRING_DATA_INFO[stClassInfo.Count];
            for (int i = 0; i < stClassInfo.Count; i++)
            {
                astFloatStrData[i].strValue = StringUtil.UTF8GetFixLenBytes(stClassInfo[i].Name, 4096);
            }

            for (int i = 0; i < KInputStrInfo.nNum; i++)
            {
                // Keyed by slot 0, the string leaf found in the scan.
                astKInStr[i].strParamName = StringUtil.UTF8GetFixLenBytes(KInputName[0], 128);
                astKInStr[i].nValueNum = stClassInfo.Count;
                // The string structs for all classes are copied back to back into one block that
                // pstStringValue points to.
                astKInStr[i].pstStringValue = Marshal.AllocHGlobal(Marshal.SizeOf(typeof(ImvsSdkDefine.IMVS_STRING_DATA_INFO)) * astKInStr[i].nValueNum);
                btsI = new List<byte>();
                foreach (var str in astFloatStrData)
                {
                    btsI.AddRange(DataTransf.Structure2Bytes(str));
                }
                Marshal.Copy(btsI.ToArray(), 0, astKInStr[i].pstStringValue, btsI.Count);
            }

            // The outer struct, which holds that pointer, goes into its own list block.
            KInputStrInfo.pstStringValueList = Marshal.AllocHGlobal(Marshal.SizeOf(typeof(ImvsSdkDefine.IMVS_INPUT_STRING_INFO)) * KInputStrInfo.nNum);
            btsI = new List<byte>();
            foreach (var key in astKInStr)
            {
                btsI.AddRange(DataTransf.Structure2Bytes(key));
            }
            Marshal.Copy(btsI.ToArray(), 0, KInputStrInfo.pstStringValueList, btsI.Count);

            // Sends the names after the gray values, in the same class order.
            nRet = ServerSDKAPI.IMVS_SetInputString(CVmObjectBase.mhandle, ModuleID, ref KInputStrInfo);

            // Frees the string-data block and then the list block.
            for (int i = 0; i < KInputStrInfo.nNum; i++)
            {
                if (IntPtr.Zero != astKInStr[i].pstStringValue)
                {
                    Marshal.FreeHGlobal(astKInStr[i].pstStringValue);
                    astKInStr[i].pstStringValue = IntPtr.Zero;
                }
            }
            if (IntPtr.Zero != KInputStrInfo.pstStringValueList)
            {
                Marshal.FreeHGlobal(KInputStrInfo.pstStringValueList);
                KInputStrInfo.pstStringValueList = IntPtr.Zero;
            }
            // If this fails, the gray values set by the earlier call are not rolled back.
            if (nRet != MV_OK)
            {
                throw new VmException(nRet);
            }
        }

        /// <summary>
        /// 设置模块输入像素信息图像
        /// </summary>
        /// <param name="strParamName">图像参数名</param>
        /// <param name="stPixelImage">要设置的像素信息像素图像数据</param>
        public void SetInputPixelImage(string strParamName, PixelImage stPixelImage)
        {
            // Applies the same size rules as SetInputImage_V2, but to stPixelImage.Image: at least
            // Width*Height bytes for Mono8 and three times that for RGB8 packed.
            if (string.IsNullOrEmpty(strParamName) || stPixelImage == null
              || ((int)PixelFormatDefine.PixelType_Gvsp_Mono8 == (int)stPixelImage.Image.Pixelformat && (long)stPixelImage.Image.DataLen < stPixelImage.Image.Width * stPixelImage.Image.Height)
              || ((int)PixelFormatDefine.PixelType_Gvsp_RGB8_Packed == (int)stPixelImage.Image.Pixelformat && (long)stPixelImage.Image.DataLen < stPixelImage.Image.Width * stPixelImage.Image.Height * 3))
            {
                throw new VmException(MV_ERR_PARAMS);
            }

            // The name is adjusted by ReName before the lookup, as in every setter.
            string mszParamName = ReName(ModuleID, strParamName);
            int nRet = MV_EC_UNKOWNERR;
            IntPtr pModuleIoInfo = IntPtr.Zero;
            ImvsSdkDefine.IMVS_MODULE_IO_INFO_LIST stIoInfoList = new ImvsSdkDefine.IMVS_MODULE_IO_INFO_LIST();
            bool isSetSuccessful;
            int nSetCnt;
            string[] KInputName;
            string[] KInputStr;
            string[] KInputInt;

            // Reads the module's input description. Failure codes and a null pointer end the call
            // before any allocation.
            nRet = ServerSDKAPI.IMVS_GetModuInputIOInfo(CVmObjectBase.mhandle, ModuleID, ref pModuleIoInfo);//获取模块输入IO
            if (MV_OK != nRet)
            {
                throw new VmException(nRet);
            }
            if (IntPtr.Zero == pModuleIoInfo)
            {
                throw new VmException(MV_ERR_NODATA);
            }

            ExternalCallHelper.PtrToStructureWithoutFree(pModuleIoInfo, ref stIoInfoList);

            isSetSuccessful = false;
            // Four int leaves are expected (width, height, pixel format, gray values), plus one
            // image leaf and one string leaf.
            nSetCnt = 4;
            KInputName = new string[1];
            KInputStr = new string[1];
            KInputInt = new string[nSetCnt];

            //模块IO链表
            for (int nInfoCnt = 0; nInfoCnt < stIoInfoList.nNum; nInfoCnt++)
            {
                ImvsSdkDefine.IMVS_MODULE_IO_INFO IoInfo = (ImvsSdkDefine.IMVS_MODULE_IO_INFO)Marshal.PtrToStructure(stIoInfoList.pstModuIoInfo + nInfoCnt * Marshal.SizeOf(typeof(ImvsSdkDefine.IMVS_MODULE_IO_INFO)), typeof(ImvsSdkDefine.IMVS_MODULE_IO_INFO));
                string structName = Encoding.UTF8.GetString(IoInfo.szParamName, 0, IoInfo.szParamName.Length).TrimEnd('\0');

                if (mszParamName == structName)
                {
                    //判断模块IO类型，为PIXELIMAGE则继续，否则报错
                    if ("PIXELIMAGE" != Encoding.Default.GetString(IoInfo.szParamType).TrimEnd('\0'))
                    {
                        // The matched entry must be typed PIXELIMAGE.
                        throw new VmException(MV_ERR_WRONGJSON);
                    }

                    // k is shared across both composite sub-entries, so int leaves are numbered in
                    // description order over the whole entry, not per composite.
                    int k = 0;
                    //判断IO模块数据链表
                    for (int j = 0; j < IoInfo.nNum; j++)
                    {
                        ImvsSdkDefine.IMVS_MODULE_IO_INFO ComIoInfo = (ImvsSdkDefine.IMVS_MODULE_IO_INFO)Marshal.PtrToStructure(IoInfo.pstCombInfo + j * Marshal.SizeOf(typeof(ImvsSdkDefine.IMVS_MODULE_IO_INFO)), typeof(ImvsSdkDefine.IMVS_MODULE_IO_INFO));
                        // Every sub-entry must be a composite typed IMAGE or CLASSINFO. Their
                        // leaves are sorted by type into the image, string and int name slots, and
                        // any other type fails.
                        if (2 == ComIoInfo.nDataType)
                        {
                            if ("IMAGE" == Encoding.Default.GetString(ComIoInfo.szParamType).TrimEnd('\0') || "CLASSINFO" == Encoding.Default.GetString(ComIoInfo.szParamType).TrimEnd('\0'))
                            {
                                ImvsSdkDefine.IMVS_MODULE_IO_INFO stImageInfo;
                                for (int m = 0; m < ComIoInfo.nNum; m++)
                                {
                                    stImageInfo = (ImvsSdkDefine.IMVS_MODULE_IO_INFO)Marshal.PtrToStructure(ComIoInfo.pstCombInfo + m * Marshal.SizeOf(typeof(ImvsSdkDefine.IMVS_MODULE_IO_INFO)), typeof(ImvsSdkDefine.IMVS_MODULE_IO_INFO));
                                    // A leaf typed image, string or int fills its slot. A later
                                    // leaf of the image or string type replaces the earlier name.
                                    if ("image" == Encoding.Default.GetString(stImageInfo.szParamType).TrimEnd('\0'))
                                    {
                                        KInputName[0] = Encoding.Default.GetString(stImageInfo.szParamName).TrimEnd('\0');
                                    }
                                    else if ("string" == Encoding.Default.GetString(stImageInfo.szParamType).TrimEnd('\0'))
                                    {
                                        KInputStr[0] = Encoding.Default.GetString(stImageInfo.szParamName).TrimEnd('\0');
                                    }
                                    else if ("int" == Encoding.Default.GetString(stImageInfo.szParamType).TrimEnd('\0'))
                                    {
                                        KInputInt[k++] = Encoding.Default.GetString(stImageInfo.szParamName).TrimEnd('\0');
                                    }
                                    else
                                    {
                                        throw new VmException(MV_ERR_WRONGJSON);
                                    }
                                }
                            }
                            else
                            {
                                throw new VmException(MV_ERR_WRONGJSON);
                            }
                            
                        }
                        else
                        {
                            throw new VmException(MV_ERR_WRONGJSON);
                        }
                    }
                    // Reached only when every composite and leaf passed its checks.
                    isSetSuccessful = true;
                    break;
                }
            }

            if (!isSetSuccessful)
            {
                throw new VmException(MV_ERR_NOTMATCH);
            }

            //设置模块输入参数
            ImvsSdkDefine.IMVS_INPUT_INT_LIST_INFO KInputIntInfo = new ImvsSdkDefine.IMVS_INPUT_INT_LIST_INFO();
            // Four int inputs are sent together: three with a single value each and one with a
            // value per class.
            KInputIntInfo.nNum = nSetCnt;
            ImvsSdkDefine.IMVS_INPUT_INT_INFO[] astKIn = new ImvsSdkDefine.IMVS_INPUT_INT_INFO[KInputIntInfo.nNum];

            #region 设置int
            //set image parame
            string sKInputName = KInputInt[0];
            // The first int leaf receives the image width as one value.
            astKIn[0].strParamName = StringUtil.UTF8GetFixLenBytes(sKInputName, 128);
            astKIn[0].nValueNum = 1;
            astKIn[0].pIntValue = Marshal.AllocHGlobal(Marshal.SizeOf(typeof(int)) * astKIn[0].nValueNum);
            List<byte> bytess = new List<byte>();
            bytess.AddRange(DataTransf.IntToByte((int)stPixelImage.Image.Width));
            Marshal.Copy(bytess.ToArray(), 0, astKIn[0].pIntValue, bytess.Count);

            string sKInputName1 = KInputInt[1];
            // The second int leaf receives the image height as one value.
            astKIn[1].strParamName = StringUtil.UTF8GetFixLenBytes(sKInputName1, 128);
            astKIn[1].nValueNum = 1;
            astKIn[1].pIntValue = Marshal.AllocHGlobal(Marshal.SizeOf(typeof(int)) * astKIn[1].nValueNum);
            bytess = new List<byte>();
            bytess.AddRange(DataTransf.IntToByte((int)stPixelImage.Image.Height));
            Marshal.Copy(bytess.ToArray(), 0, astKIn[1].pIntValue, bytess.Count);

            string sKInputName2 = KInputInt[2];
            // The third int leaf receives the pixel-format value, which is allocated only for the
            // two supported formats.
            astKIn[2].strParamName = StringUtil.UTF8GetFixLenBytes(sKInputName2, 128);
            astKIn[2].nValueNum = 1;

            int nPixType =0;
            if ((int)PixelFormatDefine.PixelType_Gvsp_Mono8 == (int)stPixelImage.Image.Pixelformat)
            {
                nPixType = (int)stPixelImage.Image.Pixelformat;
                astKIn[2].pIntValue = Marshal.AllocHGlobal(Marshal.SizeOf(typeof(int)) * astKIn[2].nValueNum);
                bytess = new List<byte>();
                bytess.AddRange(DataTransf.IntToByte(nPixType));
                Marshal.Copy(bytess.ToArray(), 0, astKIn[2].pIntValue, bytess.Count);
            }
            else if ((int)PixelFormatDefine.PixelType_Gvsp_RGB8_Packed == (int)stPixelImage.Image.Pixelformat)
            {
                nPixType = (int)stPixelImage.Image.Pixelformat;
                astKIn[2].pIntValue = Marshal.AllocHGlobal(Marshal.SizeOf(typeof(int)) * astKIn[2].nValueNum);
                bytess = new List<byte>();
                bytess.AddRange(DataTransf.IntToByte(nPixType));
                Marshal.Copy(bytess.ToArray(), 0, astKIn[2].pIntValue, bytess.Count);
            }
            else
            {
                // Formats other than Mono8 and RGB8 packed end the method here, before any set
                // call.
                throw new VmException(MV_ERR_PARAMS);
            }


            // The fourth int input carries one gray value per Info entry, so its nValueNum is
            // Info.Count rather than 1. Three classes give 12 bytes.
            string sKInputName3 = KInputInt[3];
            int[] iNum = new int[stPixelImage.Info.Count];
            for (int i = 0; i < stPixelImage.Info.Count; i++)
            {
                iNum[i] = stPixelImage.Info[i].GrayValue;
            }

            astKIn[3].strParamName = StringUtil.UTF8GetFixLenBytes(sKInputName3, 128);
            astKIn[3].nValueNum = stPixelImage.Info.Count;
            astKIn[3].pIntValue = Marshal.AllocHGlobal(Marshal.SizeOf(typeof(int)) * astKIn[3].nValueNum);
            bytess = new List<byte>();
            foreach (var key in iNum)
            {
                bytess.AddRange(DataTransf.IntToByte(key));
            }
            Marshal.Copy(bytess.ToArray(), 0, astKIn[3].pIntValue, bytess.Count);

            // The four int structs are packed back to back into one list block.
            KInputIntInfo.pstIntValueList = Marshal.AllocHGlobal(Marshal.SizeOf(typeof(ImvsSdkDefine.IMVS_INPUT_INT_INFO)) * KInputIntInfo.nNum);
            bytess = new List<byte>();
            foreach (var key in astKIn)
            {
                bytess.AddRange(DataTransf.Structure2Bytes(key));
            }
            Marshal.Copy(bytess.ToArray(), 0, KInputIntInfo.pstIntValueList, bytess.Count);

            // All four ints go in one call, and their blocks are freed before the result is
            // checked.
            nRet = ServerSDKAPI.IMVS_SetInputInt(CVmObjectBase.mhandle, ModuleID, ref KInputIntInfo);

            for (int i = 0; i < KInputIntInfo.nNum; i++)
            {
                if (IntPtr.Zero != astKIn[i].pIntValue)
                {
                    Marshal.FreeHGlobal(astKIn[i].pIntValue);
                    astKIn[i].pIntValue = IntPtr.Zero;
                }
            }
            if (IntPtr.Zero != KInputIntInfo.pstIntValueList)
            {
                Marshal.FreeHGlobal(KInputIntInfo.pstIntValueList);
                KInputIntInfo.pstIntValueList = IntPtr.Zero;
            }
            if (nRet != MV_OK)
            {
                throw new VmException(nRet);
            }
            #endregion

            #region 设置String
            ImvsSdkDefine.IMVS_INPUT_STRING_LIST_INFO KInputStrInfo = new ImvsSdkDefine.IMVS_INPUT_STRING_LIST_INFO();
            // One string input carries all class names. It is built as a single struct rather than
            // an array.
            KInputStrInfo.nNum = 1;
            ImvsSdkDefine.IMVS_INPUT_STRING_INFO stKSingleInput = new ImvsSdkDefine.IMVS_INPUT_STRING_INFO();

            int Num = stPixelImage.Info.Count;
            // Each Info name becomes a fixed 4096-byte UTF-8 value, in Info order so it lines up
            // with the gray values sent above.
            ImvsSdkDefine.IMVS_STRING_DATA_INFO[] stStrData = new ImvsSdkDefine.IMVS_STRING_DATA_INFO[Num];
            for (int i = 0; i < Num; i++)
            {
                stStrData[i].strValue = StringUtil.UTF8GetFixLenBytes(stPixelImage.Info[i].Name, 4096);
            }
             

            int dataLen = bytess.Count;
            string sName = KInputStr[0];
            // Keyed by the string leaf collected in the scan.
            stKSingleInput.strParamName = StringUtil.UTF8GetFixLenBytes(sName, 128);
            stKSingleInput.nValueNum = Num;
            // Holds Num string-data structs back to back and must outlive the IMVS_SetInputString
            // call.
            stKSingleInput.pstStringValue = Marshal.AllocHGlobal(stKSingleInput.nValueNum * Marshal.SizeOf(typeof(ImvsSdkDefine.IMVS_STRING_DATA_INFO)));
            bytess = new List<byte>();
            foreach (var key in stStrData)
            {
                bytess.AddRange(DataTransf.Structure2Bytes(key));
            }
            Marshal.Copy(bytess.ToArray(), 0, stKSingleInput.pstStringValue, bytess.Count);

            KInputStrInfo.pstStringValueList = Marshal.AllocHGlobal(Marshal.SizeOf(typeof(ImvsSdkDefine.IMVS_INPUT_STRING_INFO)) * KInputStrInfo.nNum);
            // Writes the one string-input struct, including its pstStringValue pointer, into the
            // freshly allocated list block.
            Marshal.StructureToPtr(stKSingleInput, KInputStrInfo.pstStringValueList, true);  //数据放到IntPtr内存中

            // Names are sent after the int inputs. A failure here leaves those ints already set.
            nRet = ServerSDKAPI.IMVS_SetInputString(CVmObjectBase.mhandle, ModuleID, ref KInputStrInfo);

            // Frees the string-data block and then the list block before acting on the return
            // code.
            if (IntPtr.Zero != stKSingleInput.pstStringValue)
            {
                Marshal.FreeHGlobal(stKSingleInput.pstStringValue);
                stKSingleInput.pstStringValue = IntPtr.Zero;
            }
            if (IntPtr.Zero != KInputStrInfo.pstStringValueList)
            {
                Marshal.FreeHGlobal(KInputStrInfo.pstStringValueList);
                KInputStrInfo.pstStringValueList = IntPtr.Zero;
            }

            if (nRet != MV_OK)
            {
                throw new VmException(nRet);
            }

            #endregion



            #region 设置Image
            //set image data
            ImvsSdkDefine.IMVS_MODULE_INPUT_DATA_INFO stKInputDataInfo = new ImvsSdkDefine.IMVS_MODULE_INPUT_DATA_INFO();
            // The image leaf name collected in the scan keys the pixel data.
            string sKInputImageName = KInputName[0];
            stKInputDataInfo.strParamName = StringUtil.UTF8GetFixLenBytes(sKInputImageName, 128);
            stKInputDataInfo.nDataLen = stPixelImage.Image.DataLen;
            // The caller's pixel pointer is passed as it is and is never copied or freed here, so
            // the buffer must stay valid during the call.
            stKInputDataInfo.pData = stPixelImage.Image.ImageData;


            // The image is sent last, after the ints and names. Earlier inputs are not rolled back
            // if this call fails.
            nRet = ServerSDKAPI.IMVS_SetInputImage(CVmObjectBase.mhandle, ModuleID, ref stKInputDataInfo);
            if (nRet != MV_OK)
            {
                throw new VmException(nRet);
            }
            #endregion
        }

        /// <summary>
        /// 设置模块输入多边形3.0
        /// </summary>
        /// <param name="strParamName">ROI参数名</param>
        /// <param name="stPolygon">要设置的ROI列表</param>
        public void SetInputPolygon(string strParamName, List<Polygon> stPolygon)
        {
            // A null list is rejected. An empty list sends a count input and two coordinate
            // inputs, all with nValueNum 0.
            if (string.IsNullOrEmpty(strParamName) || stPolygon == null)
                {
                    throw new VmException(MV_ERR_PARAMS);
                }

                string mszParamName = ReName(ModuleID, strParamName);
                int nRet = MV_EC_UNKOWNERR;
                IntPtr pModuleIoInfo = IntPtr.Zero;
                ImvsSdkDefine.IMVS_MODULE_IO_INFO_LIST stIoInfoList = new ImvsSdkDefine.IMVS_MODULE_IO_INFO_LIST();
                bool isSetSuccessful;
                int nSetCnt;
                string[] KInputName;

                nRet = ServerSDKAPI.IMVS_GetModuInputIOInfo(CVmObjectBase.mhandle, ModuleID, ref pModuleIoInfo);//获取模块输入IO
                if (MV_OK != nRet)
                {
                    throw new VmException(nRet);
                }
                if (IntPtr.Zero == pModuleIoInfo)
                {
                    throw new VmException(MV_ERR_NODATA);
                }

                ExternalCallHelper.PtrToStructureWithoutFree(pModuleIoInfo, ref stIoInfoList);

                isSetSuccessful = false;
                // Three slots are used: one for the int leaf holding vertex counts and two for the
                // float leaves of the POINT composite.
                nSetCnt = 3;
                KInputName = new string[nSetCnt];

                //模块IO链表
                for (int nInfoCnt = 0; nInfoCnt < stIoInfoList.nNum; nInfoCnt++)
                {
                    ImvsSdkDefine.IMVS_MODULE_IO_INFO IoInfo = (ImvsSdkDefine.IMVS_MODULE_IO_INFO)Marshal.PtrToStructure(stIoInfoList.pstModuIoInfo + nInfoCnt * Marshal.SizeOf(typeof(ImvsSdkDefine.IMVS_MODULE_IO_INFO)), typeof(ImvsSdkDefine.IMVS_MODULE_IO_INFO));
                    string structName = Encoding.UTF8.GetString(IoInfo.szParamName, 0, IoInfo.szParamName.Length).TrimEnd('\0');

                    if (mszParamName == structName)
                    {
                        // The matched entry must be typed ROIPOLYGON.
                        if ("ROIPOLYGON" != Encoding.Default.GetString(IoInfo.szParamType).TrimEnd('\0'))
                        {
                            throw new VmException(MV_ERR_WRONGJSON);
                        }

                        // k runs in description order across the int field and the POINT leaves.
                        int k = 0;
                        //模块数据链表
                        for (int j = 0; j < IoInfo.nNum; j++)
                        {
                            ImvsSdkDefine.IMVS_MODULE_IO_INFO ComIoInfo = (ImvsSdkDefine.IMVS_MODULE_IO_INFO)Marshal.PtrToStructure(IoInfo.pstCombInfo + j * Marshal.SizeOf(typeof(ImvsSdkDefine.IMVS_MODULE_IO_INFO)), typeof(ImvsSdkDefine.IMVS_MODULE_IO_INFO));
                            // Composites must be POINT with float leaves, and plain fields must be
                            // int. Other data types are skipped.
                            if (2 == ComIoInfo.nDataType)
                            {
                                //point
                                if ("POINT" != Encoding.Default.GetString(ComIoInfo.szParamType).TrimEnd('\0'))
                                {
                                    throw new VmException(MV_ERR_WRONGJSON);
                                }
                                ImvsSdkDefine.IMVS_MODULE_IO_INFO stPointInfo;
                                for (int m = 0; m < ComIoInfo.nNum; m++)
                                {
                                    stPointInfo = (ImvsSdkDefine.IMVS_MODULE_IO_INFO)Marshal.PtrToStructure(ComIoInfo.pstCombInfo + m * Marshal.SizeOf(typeof(ImvsSdkDefine.IMVS_MODULE_IO_INFO)), typeof(ImvsSdkDefine.IMVS_MODULE_IO_INFO));
                                    if ("float" != Encoding.Default.GetString(stPointInfo.szParamType).TrimEnd('\0')) { throw new VmException(MV_ERR_WRONGJSON); }
                                    KInputName[k++] = Encoding.Default.GetString(stPointInfo.szParamName).TrimEnd('\0');
                                }

                            }
                            else if (1 == ComIoInfo.nDataType)
                            {
                                // The plain field of this entry must be typed int.
                                if ("int" != Encoding.Default.GetString(ComIoInfo.szParamType).TrimEnd('\0'))
                                {
                                    throw new VmException(MV_ERR_WRONGJSON);
                                }
                                KInputName[k++] = Encoding.Default.GetString(ComIoInfo.szParamName).TrimEnd('\0');
                            }

                        }
                        isSetSuccessful = true;
                        break;
                    }
                }

                if (isSetSuccessful)
                {
                    //设置模块输入参数
                    #region int
                    ImvsSdkDefine.IMVS_INPUT_INT_LIST_INFO stKInputIntInfo = new ImvsSdkDefine.IMVS_INPUT_INT_LIST_INFO();
                    // One int input lists how many vertices each polygon has.
                    stKInputIntInfo.nNum = 1;
                    ImvsSdkDefine.IMVS_INPUT_INT_INFO[] astKInInt = new ImvsSdkDefine.IMVS_INPUT_INT_INFO[stKInputIntInfo.nNum];

                    int[] iNum = new int[stPolygon.Count];
                    int nVertextAddition = 0;

                    // Records each polygon's vertex count and sums them. Polygons of 3 and 4
                    // vertices give iNum [3, 4] and nVertextAddition 7.
                    for (int i = 0; i < stPolygon.Count; i++)
                    {
                        iNum[i] = stPolygon[i].VertexPoints.Length;
                        nVertextAddition = iNum[i] + nVertextAddition;
                    }

                    List<int[]> iAll = new List<int[]>();
                    iAll.Add(iNum);

                    // Slot 0 is used as the count name and slots 1 and 2 as X and Y, so the
                    // description must list the int field before the POINT composite for names and
                    // values to line up.
                    string[] sName = KInputName;
                    for (int i = 0; i < stKInputIntInfo.nNum; i++)
                    {
                        astKInInt[i].strParamName = StringUtil.UTF8GetFixLenBytes(sName[0], 128);
                        astKInInt[i].nValueNum = stPolygon.Count;
                        // One int per polygon. Two polygons need an 8-byte block.
                        astKInInt[i].pIntValue = Marshal.AllocHGlobal(Marshal.SizeOf(typeof(int)) * astKInInt[i].nValueNum);
                        List<byte> btsK = new List<byte>();
                        foreach (var key in iAll[i])
                        {
                            btsK.AddRange(DataTransf.IntToByte(key));
                        }
                        Marshal.Copy(btsK.ToArray(), 0, astKInInt[i].pIntValue, btsK.Count);
                    }

                    // The single count struct is copied into its list block.
                    stKInputIntInfo.pstIntValueList = Marshal.AllocHGlobal(stKInputIntInfo.nNum * Marshal.SizeOf(typeof(ImvsSdkDefine.IMVS_INPUT_INT_INFO)));
                    List<byte> bytess = new List<byte>();
                    foreach (var key in astKInInt)
                    {
                        bytess.AddRange(DataTransf.Structure2Bytes(key));
                    }
                    Marshal.Copy(bytess.ToArray(), 0, stKInputIntInfo.pstIntValueList, bytess.Count);

                    // Counts are sent first. If this call fails, no coordinates are sent.
                    nRet = ServerSDKAPI.IMVS_SetInputInt(CVmObjectBase.mhandle, ModuleID, ref stKInputIntInfo);

                    // Frees the count block and the list block before checking the result.
                    for (int i = 0; i < stKInputIntInfo.nNum; i++)
                    {
                        if (IntPtr.Zero != astKInInt[i].pIntValue)
                        {
                            Marshal.FreeHGlobal(astKInInt[i].pIntValue);
                            astKInInt[i].pIntValue = IntPtr.Zero;
                        }
                    }
                    if (IntPtr.Zero != stKInputIntInfo.pstIntValueList)
                    {
                        Marshal.FreeHGlobal(stKInputIntInfo.pstIntValueList);
                        stKInputIntInfo.pstIntValueList = IntPtr.Zero;
                    }
                    if (nRet != MV_OK)
                    {
                        throw new VmException(nRet);
                    }
                    #endregion 

                    #region float
                    //设置模块输入参数 
                    ImvsSdkDefine.IMVS_INPUT_FLOAT_LIST_INFO KInputIntInfo = new ImvsSdkDefine.IMVS_INPUT_FLOAT_LIST_INFO();
                    // Two float inputs, X and Y, each hold every vertex of every polygon back to
                    // back.
                    KInputIntInfo.nNum = 2;
                    ImvsSdkDefine.IMVS_INPUT_FLOAT_INFO[] astKIn = new ImvsSdkDefine.IMVS_INPUT_FLOAT_INFO[KInputIntInfo.nNum];

                    // Sized by the vertex total, not the polygon count, so a receiver splits them
                    // using the counts sent above.
                    float[] fStartX = new float[nVertextAddition];
                    float[] fStartY = new float[nVertextAddition];

                    int pNum = 0;
                    int nOffset = 0;
                    // nOffset is the start of the current polygon in the flat arrays. With sizes 3
                    // and 4, the second polygon's vertices land at indices 3 to 6.
                    for (int i = 0; i < stPolygon.Count; i++)
                    {
                        for (int j = 0; j < stPolygon[i].VertexPoints.Length; j++)
                        {
                            pNum = nOffset + j;
                            fStartX[pNum] = stPolygon[i].VertexPoints[j].X;
                            fStartY[pNum] = stPolygon[i].VertexPoints[j].Y;
                        }
                        nOffset += stPolygon[i].VertexPoints.Length;
                    }

                    List<float[]> fAll = new List<float[]>();
                    fAll.Add(fStartX);
                    fAll.Add(fStartY);

                    List<byte> btsF = new List<byte>();
                    for (int i = 0; i < KInputIntInfo.nNum; i++)
                    {
                        // sName[i+1] skips the count name in slot 0, so i = 0 keys X and i = 1
                        // keys Y.
                        astKIn[i].strParamName = StringUtil.UTF8GetFixLenBytes(sName[i+1], 128);
                        astKIn[i].nValueNum = nVertextAddition;
                        // Each block holds nVertextAddition floats, for example 7 * 4 = 28 bytes.
                        astKIn[i].pFloatValue = Marshal.AllocHGlobal(Marshal.SizeOf(typeof(float)) * astKIn[i].nValueNum);
                        btsF = new List<byte>();
                        foreach (var key in fAll[i])
                        {
                            btsF.AddRange(DataTransf.FloatToByte(key));
                        }
                        Marshal.Copy(btsF.ToArray(), 0, astKIn[i].pFloatValue, btsF.Count);
                    }

                    // The two float structs are packed into one list block.
                    KInputIntInfo.pstFloatValueList = Marshal.AllocHGlobal(KInputIntInfo.nNum * Marshal.SizeOf(typeof(ImvsSdkDefine.IMVS_INPUT_FLOAT_INFO)));
                    btsF = new List<byte>();
                    foreach (var key in astKIn)
                    {
                        btsF.AddRange(DataTransf.Structure2Bytes(key));
                    }
                    Marshal.Copy(btsF.ToArray(), 0, KInputIntInfo.pstFloatValueList, btsF.Count);

                    // Coordinates are sent after the counts. A failure here does not undo the
                    // counts already set.
                    nRet = ServerSDKAPI.IMVS_SetInputFloat(CVmObjectBase.mhandle, ModuleID, ref KInputIntInfo);

                    // Frees both coordinate blocks and the list block before the return code is
                    // checked.
                    for (int i = 0; i < KInputIntInfo.nNum; i++)
                    {
                        if (IntPtr.Zero != astKIn[i].pFloatValue)
                        {
                            Marshal.FreeHGlobal(astKIn[i].pFloatValue);
                            astKIn[i].pFloatValue = IntPtr.Zero;
                        }
                    }
                    if (IntPtr.Zero != KInputIntInfo.pstFloatValueList)
                    {
                        Marshal.FreeHGlobal(KInputIntInfo.pstFloatValueList);
                        KInputIntInfo.pstFloatValueList = IntPtr.Zero;
                    }
                    if (nRet != MV_OK)
                    {
                        throw new VmException(nRet);
                    }
                    #endregion
                    
                }
                else
                {
                    // Raised when no entry carries the adjusted name.
                    throw new VmException(MV_ERR_NOTMATCH);
                }
        }

        /// <summary>
        /// 设置模块输入标定的2D判位信息(X-Y坐标/旋转角)3.0
        /// </summary>
        public void SetInputPosture(string strParamName, List<Posture> stPosture)
        {
            // A null list is rejected. An empty list sends three inputs with nValueNum 0.
            if (string.IsNullOrEmpty(strParamName) || stPosture == null)
            {
                throw new VmException(MV_ERR_PARAMS);
            }

            string mszParamName = ReName(ModuleID, strParamName);
            int nRet = MV_EC_UNKOWNERR;
            IntPtr pModuleIoInfo = IntPtr.Zero;
            ImvsSdkDefine.IMVS_MODULE_IO_INFO_LIST stIoInfoList = new ImvsSdkDefine.IMVS_MODULE_IO_INFO_LIST();
            bool isSetSuccessful;
            int nSetCnt;
            string[] KInputName;

            nRet = ServerSDKAPI.IMVS_GetModuInputIOInfo(CVmObjectBase.mhandle, ModuleID, ref pModuleIoInfo);//获取模块输入IO
            if (MV_OK != nRet)
            {
                throw new VmException(nRet);
            }
            if (IntPtr.Zero == pModuleIoInfo)
            {
                throw new VmException(MV_ERR_NODATA);
            }

            ExternalCallHelper.PtrToStructureWithoutFree(pModuleIoInfo, ref stIoInfoList);

            isSetSuccessful = false;
            // Three float leaves are expected, to be filled in the order stPoint X, stPoint Y, R.
            nSetCnt = 3;
            KInputName = new string[nSetCnt];

            //模块IO链表
            for (int nInfoCnt = 0; nInfoCnt < stIoInfoList.nNum; nInfoCnt++)
            {
                ImvsSdkDefine.IMVS_MODULE_IO_INFO IoInfo = (ImvsSdkDefine.IMVS_MODULE_IO_INFO)Marshal.PtrToStructure(stIoInfoList.pstModuIoInfo + nInfoCnt * Marshal.SizeOf(typeof(ImvsSdkDefine.IMVS_MODULE_IO_INFO)), typeof(ImvsSdkDefine.IMVS_MODULE_IO_INFO));
                string structName = Encoding.UTF8.GetString(IoInfo.szParamName, 0, IoInfo.szParamName.Length).TrimEnd('\0');

                if (mszParamName == structName)
                {
                    // The matched entry must be typed POSTURE.
                    if ("POSTURE" != Encoding.Default.GetString(IoInfo.szParamType).TrimEnd('\0'))
                    {
                        throw new VmException(MV_ERR_WRONGJSON);
                    }

                    // k spans the POINT leaves and the plain float fields in description order.
                    int k = 0;
                    //模块数据链表
                    for (int j = 0; j < IoInfo.nNum; j++)
                    {
                        ImvsSdkDefine.IMVS_MODULE_IO_INFO ComIoInfo = (ImvsSdkDefine.IMVS_MODULE_IO_INFO)Marshal.PtrToStructure(IoInfo.pstCombInfo + j * Marshal.SizeOf(typeof(ImvsSdkDefine.IMVS_MODULE_IO_INFO)), typeof(ImvsSdkDefine.IMVS_MODULE_IO_INFO));
                        // Composites must be POINT with float leaves, and plain fields must be
                        // float. Other data types are skipped.
                        if (2 == ComIoInfo.nDataType)
                        {
                            //point
                            if ("POINT" != Encoding.Default.GetString(ComIoInfo.szParamType).TrimEnd('\0'))
                            {
                                throw new VmException(MV_ERR_WRONGJSON);
                            }
                            ImvsSdkDefine.IMVS_MODULE_IO_INFO stPointInfo;
                            for (int m = 0; m < ComIoInfo.nNum; m++)
                            {
                                stPointInfo = (ImvsSdkDefine.IMVS_MODULE_IO_INFO)Marshal.PtrToStructure(ComIoInfo.pstCombInfo + m * Marshal.SizeOf(typeof(ImvsSdkDefine.IMVS_MODULE_IO_INFO)), typeof(ImvsSdkDefine.IMVS_MODULE_IO_INFO));
                                if ("float" != Encoding.Default.GetString(stPointInfo.szParamType).TrimEnd('\0')) { throw new VmException(MV_ERR_WRONGJSON); }
                                KInputName[k++] = Encoding.Default.GetString(stPointInfo.szParamName).TrimEnd('\0');
                            }

                        }
                        else if (1 == ComIoInfo.nDataType)
                        {
                            if ("float" != Encoding.Default.GetString(ComIoInfo.szParamType).TrimEnd('\0'))
                            {
                                throw new VmException(MV_ERR_WRONGJSON);
                            }
                            KInputName[k++] = Encoding.Default.GetString(ComIoInfo.szParamName).TrimEnd('\0');
                        }

                    }
                    isSetSuccessful = true;
                    break;
                }
            }

            if (isSetSuccessful)
            {
                //设置模块输入参数 
                ImvsSdkDefine.IMVS_INPUT_FLOAT_LIST_INFO stKInputFloatInfo = new ImvsSdkDefine.IMVS_INPUT_FLOAT_LIST_INFO();
                stKInputFloatInfo.nNum = nSetCnt;
                ImvsSdkDefine.IMVS_INPUT_FLOAT_INFO[] astKIn = new ImvsSdkDefine.IMVS_INPUT_FLOAT_INFO[stKInputFloatInfo.nNum];

                // Three parallel arrays take each posture's point and R value at the same index.
                float[] fAcqX = new float[stPosture.Count];
                float[] fAcqY = new float[stPosture.Count];
                float[] fAcqR = new float[stPosture.Count];

                for (int i = 0; i < stPosture.Count; i++)
                {
                    fAcqX[i] = stPosture[i].stPoint.X;
                    fAcqY[i] = stPosture[i].stPoint.Y;
                    fAcqR[i] = stPosture[i].R;
                }

                // The order of fAll (X, Y, R) must match the order in which the leaf names were
                // collected.
                List<float[]> fAll = new List<float[]>();
                fAll.Add(fAcqX);
                fAll.Add(fAcqY);
                fAll.Add(fAcqR);

                // One block per field with one float per posture. Five postures give three blocks
                // of 20 bytes.
                for (int i = 0; i < stKInputFloatInfo.nNum; i++)
                {
                    string sKInputName = KInputName[i];
                    astKIn[i].strParamName = StringUtil.UTF8GetFixLenBytes(sKInputName, 128);
                    astKIn[i].nValueNum = stPosture.Count;
                    astKIn[i].pFloatValue = Marshal.AllocHGlobal(Marshal.SizeOf(typeof(float)) * astKIn[i].nValueNum);
                    List<byte> btsF = new List<byte>();
                    foreach (var key in fAll[i])
                    {
                        btsF.AddRange(DataTransf.FloatToByte(key));
                    }
                    Marshal.Copy(btsF.ToArray(), 0, astKIn[i].pFloatValue, btsF.Count);
                }

                // The three structs are packed back to back into the list block.
                stKInputFloatInfo.pstFloatValueList = Marshal.AllocHGlobal(stKInputFloatInfo.nNum * Marshal.SizeOf(typeof(ImvsSdkDefine.IMVS_INPUT_FLOAT_INFO)));
                List<byte> bytess = new List<byte>();
                foreach (var key in astKIn)
                {
                    bytess.AddRange(DataTransf.Structure2Bytes(key));
                }
                Marshal.Copy(bytess.ToArray(), 0, stKInputFloatInfo.pstFloatValueList, bytess.Count);

                // Sets all posture fields in one call.
                nRet = ServerSDKAPI.IMVS_SetInputFloat(CVmObjectBase.mhandle, ModuleID, ref stKInputFloatInfo);

                // Frees the value blocks and then the list block, whatever the call returned.
                for (int i = 0; i < stKInputFloatInfo.nNum; i++)
                {
                    if (IntPtr.Zero != astKIn[i].pFloatValue)
                    {
                        Marshal.FreeHGlobal(astKIn[i].pFloatValue);
                        astKIn[i].pFloatValue = IntPtr.Zero;
                    }
                }
                if (IntPtr.Zero != stKInputFloatInfo.pstFloatValueList)
                {
                    Marshal.FreeHGlobal(stKInputFloatInfo.pstFloatValueList);
                    stKInputFloatInfo.pstFloatValueList = IntPtr.Zero;
                }
                if (MV_OK != nRet)
                {
                    throw new VmException(nRet);
                }
            }
            else
            {
                // Raised when the scan found no entry with the adjusted name.
                throw new VmException(MV_ERR_NOTMATCH);
            }
        }

        /// <summary>
        /// Wraps the name in percent signs when the module ID is in 10000–10999, 21000–21999 or
        /// 101000–105999, all bounds inclusive, and returns it unchanged otherwise. Because
        /// &amp;&amp; binds tighter than ||, the condition is the union of these three ranges. For
        /// example, ID 21005 turns Width into %Width%, while ID 22000 leaves it as Width.
        /// </summary>
        private string ReName(uint ModuID, string strName)
        {
            if (ModuID >= 21000 && ModuID <= 21999 || ModuID >= 101000 && ModuID <= 105999 || ModuID >= 10000 && ModuID <= 10999)
            {
                strName = "%" + strName + "%";
                return strName;
            }
            return strName;
        }
    }
}
