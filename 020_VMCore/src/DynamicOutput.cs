/*
 * Reads the output values of one vision module and converts them from SDK result structures into
 * this library's own data types. Two lookup paths exist. The GetOutput* methods query the server
 * SDK's module manager for the module's latest result list, scan it for an entry whose type and
 * name both match, and copy its values; a missing result yields an empty container, while a
 * missing entry is logged and thrown. The V2-region methods instead ask the wrapped VmModule for a
 * typed IO value by its "%name%" key and map each element to a geometry or image type.
 * GetAllOutputNameInfo lists the visible dynamic outputs that those calls can query.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Apps.ErrorCode;
using VM.PlatformSDKCS;
using Apps.Log;
using System.Runtime.InteropServices;
using System.Windows;
using System.Text.RegularExpressions;
using static VM.PlatformSDKCS.ImvsSdkDefine;

namespace VM.Core
{
    /// <summary>
    /// Holds no result data itself: every getter queries the module again on each call, so two
    /// calls can see different results if the module has run in between.
    /// </summary>
    public class DynamicOutput
    {
        /// <summary>
        /// Captured once in the constructor from ModuTool.ID and used as the key for every
        /// QueryModuleOneResult call.
        /// </summary>
        private uint m_nModuleId;

        /// <summary>
        /// The module whose typed IO getters and Outputs collection the V2-region methods and
        /// GetAllOutputNameInfo read.
        /// </summary>
        private VmModule moduTool;

        public DynamicOutput(VmModule ModuTool)
        {
            // A null module is rejected at construction so no later getter has to check moduTool
            // or m_nModuleId.
            if (ModuTool == null)
            {
                // The error code is a fixed value passed to VmException; no other state is touched
                // before the throw.
                throw new VmException(-536870911);
            }
            this.m_nModuleId = ModuTool.ID;
            this.moduTool = ModuTool;
        }

        #region  GetOutput

        /// <summary>
        /// Returns a copy of the int values of the output named strParam (without its surrounding
        /// '%'). If the module has no result at all, an empty IntDataArray is returned with no log.
        /// If a result exists but no INT entry carries that name, the miss is logged and a
        /// VmException is thrown, so callers must handle both outcomes.
        /// </summary>
        public IntDataArray GetOutputInt(string strParam)
        {
            IntDataArray astRes = new IntDataArray();
            //Get all data
            Nullable<ImvsSdkDefine.IMVS_MODULE_RESULT_INFO_LIST_EX> stModuleData =
                ServerSDKManager.serverSDKManager.mModuleManager.QueryModuleOneResult(m_nModuleId, true);
            // A module with no result is not treated as an error here; the caller receives the
            // default IntDataArray whose count and array are left unset.
            if (false == stModuleData.HasValue)
                return astRes;

            // Entries are read from the PreProData output, not from the raw result list returned
            // by QueryModuleOneResult.
            ImvsSdkDefine.IMVS_MODULE_RESULT_INFO_LIST_EX_Data stData =
                ServerSDKManager.serverSDKManager.mModuleManager.PreProData(stModuleData.Value);

            bool bFind = false;
            
            // Linear scan that stops at the first entry matching both type and name; a later entry
            // with the same name is never reached.
            for (int i = 0; i < stData.nResultNum; i++)
            {
                // The type check comes first, so an output named strParam that holds floats or
                // strings is skipped and the call ends in the not-found exception.
                if (stData.pInfo[i].nParamType == (int)ImvsSdkDefine.IMVS_MODULE_BASE_DATA_TYPE.IMVS_MODULE_BASE_DATA_TYPE_INT)
                {
                    // Result names can carry a leading and trailing '%', while callers pass the
                    // bare name; for example "%Count%" becomes "Count" and is then compared
                    // case-sensitively with strParam.
                    string strIOName = DeleteSpecifyChar(stData.pInfo[i].strParamName, "%");
                    //compare
                    if (strParam == strIOName)
                    {
                        //malloc && convert 
                        astRes.nValueNum = stData.pInfo[i].nValueNum;
                        // A fresh array is filled element by element, so the caller's array does
                        // not share storage with the SDK result; with nValueNum 0 the array is
                        // empty but the entry still counts as found.
                        astRes.pIntVal = new int[astRes.nValueNum];
                        for (int j = 0; j < astRes.nValueNum; j++)
                        {
                            astRes.pIntVal[j] = stData.pInfo[i].pIntValue[j];
                        }
                        bFind = true;
                        break;
                    }
                }
            }

            // Reached only after a full scan with no match, or when nResultNum is zero or less.
            if (!bFind)
            {
                LogHelper.Error("Cannot Find IO Name " + strParam.ToString());
                throw new VmException("Cannot Find IO " + strParam.ToString() + " From Name");
            }
            return astRes;
        }

        /// <summary>
        /// Same flow as GetOutputInt but for FLOAT entries, copying pFloatValue into a new float
        /// array; no result gives an empty FloatDataArray, a missing name logs and throws.
        /// </summary>
        public FloatDataArray GetOutputFloat(string strParam)
        {
            FloatDataArray astRes = new FloatDataArray();
            //Get all data
            Nullable<ImvsSdkDefine.IMVS_MODULE_RESULT_INFO_LIST_EX> stModuleData =
                ServerSDKManager.serverSDKManager.mModuleManager.QueryModuleOneResult(m_nModuleId, true);
            if (false == stModuleData.HasValue)
                return astRes;

            ImvsSdkDefine.IMVS_MODULE_RESULT_INFO_LIST_EX_Data stData =
                ServerSDKManager.serverSDKManager.mModuleManager.PreProData(stModuleData.Value);

            bool bFind = false;
            // Both type and name must match; the first match wins and ends the loop.
            for (int i = 0; i < stData.nResultNum; i++)
            {
                if (stData.pInfo[i].nParamType == (int)ImvsSdkDefine.IMVS_MODULE_BASE_DATA_TYPE.IMVS_MODULE_BASE_DATA_TYPE_FLOAT)
                {
                    string strIOName = DeleteSpecifyChar(stData.pInfo[i].strParamName, "%");
                    //compare
                    if (strParam == strIOName)
                    {
                        //malloc && convert 
                        astRes.nValueNum = stData.pInfo[i].nValueNum;
                        astRes.pFloatVal = new float[astRes.nValueNum];
                        for (int j = 0; j < astRes.nValueNum; j++)
                        {
                            astRes.pFloatVal[j] = stData.pInfo[i].pFloatValue[j];
                        }
                        bFind = true;
                        break;

                    }
                }
            }

            if (!bFind)
            {
                LogHelper.Error("Cannot Find IO Name " + strParam.ToString());
                throw new VmException("Cannot Find IO " + strParam.ToString() + " From Name");
            }
            return astRes;
        }

        /// <summary>
        /// Same flow as GetOutputInt for STRING entries; each element's strValue is copied into a
        /// new StringData array of nValueNum slots.
        /// </summary>
        public StringDataArray GetOutputString(string strParam)
        {
            StringDataArray astRes = new StringDataArray();
            //Get all data
            Nullable<ImvsSdkDefine.IMVS_MODULE_RESULT_INFO_LIST_EX> stModuleData =
                ServerSDKManager.serverSDKManager.mModuleManager.QueryModuleOneResult(m_nModuleId, true);
            if (false == stModuleData.HasValue)
                return astRes;

            ImvsSdkDefine.IMVS_MODULE_RESULT_INFO_LIST_EX_Data stData =
                ServerSDKManager.serverSDKManager.mModuleManager.PreProData(stModuleData.Value);

            bool bFind = false;
            
            for (int i = 0; i < stData.nResultNum; i++)
            {
                if (stData.pInfo[i].nParamType == (int)ImvsSdkDefine.IMVS_MODULE_BASE_DATA_TYPE.IMVS_MODULE_BASE_DATA_TYPE_STRING)
                {
                    string strIOName = DeleteSpecifyChar(stData.pInfo[i].strParamName, "%");
                    //compare
                    if (strParam == strIOName)
                    {
                        //malloc && convert 
                        astRes.nValueNum = stData.pInfo[i].nValueNum;
                        // Slots are created with the array and then only strValue is assigned in
                        // each, in index order.
                        astRes.astStringVal = new StringData[astRes.nValueNum];
                        for (int j = 0; j < astRes.nValueNum; j++)
                        {
                            astRes.astStringVal[j].strValue = stData.pInfo[i].pStringValue[j].strValue;
                        }
                        bFind = true;
                        break;
                    }
                }
            }

            if (!bFind)
            {
                LogHelper.Error("Cannot Find IO Name " + strParam.ToString());
                throw new VmException("Cannot Find IO " + strParam.ToString() + " From Name");
            }
            return astRes;
        }

        /// <summary>
        /// Unlike the other GetOutput* methods, a module with no result is not returned as empty:
        /// bFind stays false and the call logs and throws. Only the first value of a matching
        /// BYTEARRAY entry is read, returned as a StringData.
        /// </summary>
        public StringData GetOutputByteArray(string strParam)
        {
            StringData astRes = new StringData();
            //Get all data
            Nullable<ImvsSdkDefine.IMVS_MODULE_RESULT_INFO_LIST_EX> stModuleData =
                ServerSDKManager.serverSDKManager.mModuleManager.QueryModuleOneResult(m_nModuleId, true);
            // Set before the HasValue test so the not-found branch below also covers the no-result
            // case.
            bool bFind = false;
            if (stModuleData.HasValue)
            {
                ImvsSdkDefine.IMVS_MODULE_RESULT_INFO_LIST_EX_Data stData = ServerSDKManager.serverSDKManager.mModuleManager.PreProData(stModuleData.Value);
                for (int i = 0; i < stData.nResultNum; i++)
                {
                    if (stData.pInfo[i].nParamType == (int)ImvsSdkDefine.IMVS_MODULE_BASE_DATA_TYPE.IMVS_MODULE_BASE_DATA_TYPE_BYTEARRAY)
                    {
                        string strIOName = DeleteSpecifyChar(stData.pInfo[i].strParamName, "%");
                        //compare
                        if (strParam == strIOName)
                        {
                            // A matching entry with no values still counts as found and returns a
                            // StringData whose strValue was never set.
                            if (stData.pInfo[i].nValueNum > 0)
                            {
                                astRes.strValue = stData.pInfo[i].pByteValue[0].strValue;
                            }
                            bFind = true;
                            break;
                        }
                    }
                }
            }

            if (!bFind)
            {
                LogHelper.Error("Cannot Find IO Name " + strParam.ToString());
                throw new VmException("Cannot Find IO " + strParam.ToString() + " From Name");
            }
            return astRes;
        }

        /// <summary>
        /// Same lookup as GetOutputInt for IMAGE entries; only the first image value of the match
        /// is used, and its GetData() bytes become pData with nDataLen set to their length.
        /// </summary>
        public ByteArrayData GetOutputImage(string strParam)
        {
            ByteArrayData astRes = new ByteArrayData();
            //Get all data
            Nullable<ImvsSdkDefine.IMVS_MODULE_RESULT_INFO_LIST_EX> stModuleData =
                ServerSDKManager.serverSDKManager.mModuleManager.QueryModuleOneResult(m_nModuleId, true);
            if (false == stModuleData.HasValue)
                return astRes;

            ImvsSdkDefine.IMVS_MODULE_RESULT_INFO_LIST_EX_Data stData =
                ServerSDKManager.serverSDKManager.mModuleManager.PreProData(stModuleData.Value);

            bool bFind = false;
            
            for (int i = 0; i < stData.nResultNum; i++)
            {
                if (stData.pInfo[i].nParamType == (int)ImvsSdkDefine.IMVS_MODULE_BASE_DATA_TYPE.IMVS_MODULE_BASE_DATA_TYPE_IMAGE)
                {
                    string strIOName = DeleteSpecifyChar(stData.pInfo[i].strParamName, "%");
                    //compare
                    if (strParam == strIOName)
                    {
                        // With zero values the entry still counts as found and the returned
                        // ByteArrayData keeps its default length and data.
                        if (stData.pInfo[i].nValueNum > 0)
                        {
                            // nDataLen is taken from the byte length of GetData(), so it always
                            // agrees with pData as assigned two lines below.
                            astRes.nDataLen = (uint)stData.pInfo[i].pImageValue[0].GetData().Length;
                            astRes.pData = new byte[stData.pInfo[i].pImageValue[0].GetData().Length];
                            astRes.pData = stData.pInfo[i].pImageValue[0].GetData();
                        }
                        bFind = true;
                        break;
                    }
                }
            }

            if (!bFind)
            {
                LogHelper.Error("Cannot Find IO Name " + strParam.ToString());
                throw new VmException("Cannot Find IO " + strParam.ToString() + " From Name");
            }
            return astRes;
        }

        /// <summary>
        /// Turns the first chunk value of a matching POINTSET entry into a MatchOutline by reading
        /// the chunk as a run of 16-byte records, each marshalled into one MatchPoint and appended
        /// in order to MatchOutlinePoints. For example, a 48-byte chunk yields three points. No
        /// result returns an empty MatchOutline; a missing name logs and throws.
        /// </summary>
        public MatchOutline GetOutputPointset(string strParam)
        {
            MatchOutline astRes = new MatchOutline();
            //Get all data
            Nullable<ImvsSdkDefine.IMVS_MODULE_RESULT_INFO_LIST_EX> stModuleData =
                ServerSDKManager.serverSDKManager.mModuleManager.QueryModuleOneResult(m_nModuleId, true);
            if (false == stModuleData.HasValue)
                return astRes;

            ImvsSdkDefine.IMVS_MODULE_RESULT_INFO_LIST_EX_Data stData =
                ServerSDKManager.serverSDKManager.mModuleManager.PreProData(stModuleData.Value);

            bool bFind = false;
            
            for (int i = 0; i < stData.nResultNum; i++)
            {
                if (stData.pInfo[i].nParamType == (int)ImvsSdkDefine.IMVS_MODULE_BASE_DATA_TYPE.IMVS_MODULE_BASE_DATA_TYPE_POINTSET)
                {
                    string strIOName = DeleteSpecifyChar(stData.pInfo[i].strParamName, "%");
                    //compare
                    if (strParam == strIOName)
                    {
                        if (stData.pInfo[i].nValueNum > 0)
                        {
                            // Number of 16-byte records in the chunk; for a 64-byte chunk this is
                            // 4.
                            int nCount = stData.pInfo[i].pChunkValue[0].GetData().Length / 16;
                            // One unmanaged 16-byte buffer is reused for every record: each slice
                            // is copied in, read out as a MatchPoint, and then overwritten by the
                            // next slice.
                            IntPtr ptr = Marshal.AllocHGlobal(16);
                            int flag = 0;
                            //transform data to struct
                            for (int j = 0; j < stData.pInfo[i].pChunkValue[0].GetData().Length; j += 16)
                            {
                                // Copies bytes j to j+15 of the chunk into the buffer; the loop
                                // steps j by 16 so the slices do not overlap.
                                Marshal.Copy(stData.pInfo[i].pChunkValue[0].GetData(), j, ptr, 16);
                                MatchPoint stMatchPoint = (MatchPoint)Marshal.PtrToStructure(ptr, typeof(MatchPoint));
                                astRes.MatchOutlinePoints.Add(stMatchPoint);
                                flag++;
                            }
                            // The buffer is released only after every record has been read, since
                            // PtrToStructure needs it to hold the current slice.
                            Marshal.FreeHGlobal(ptr);
                        }
                        bFind = true;
                        break;
                    }
                }
            }

            if (!bFind)
            {
                LogHelper.Error("Cannot Find IO Name " + strParam.ToString());
                throw new VmException("Cannot Find IO " + strParam.ToString() + " From Name");
            }
            return astRes;
        }

        #endregion

        #region

        /// <summary>
        /// GetOutputImageV2
        /// </summary>
        /// <param name="strParam"></param>
        /// <returns></returns>
        public ImageBaseData_V2 GetOutputImageV2(string strParam)
        {
            // The V2 getters address the module's IO by the name wrapped in '%', the reverse of
            // the stripping done for the GetOutput* methods; "Image" becomes "%Image%". A null
            // answer from the module is passed on as null instead of an exception.
            IVmImageData vmImage = moduTool.GetVmIOImageValue("%" + strParam + "%");
            if (null == vmImage)
            {
                return null;
            }

            // Only RGB24 is kept as RGB24; every other source format is reported as MONO8.
            VMPixelFormat format = ImageFormatEnum.IMAGE_PIXEL_FORMAT_RGB24 == vmImage.ImageFormat ? VMPixelFormat.IMAGE_PIXEL_FORMAT_RGB24 : VMPixelFormat.IMAGE_PIXEL_FORMAT_MONO8;
            ImageBaseData_V2 data = new ImageBaseData_V2(vmImage.Data, (uint)vmImage.DataLenth, vmImage.Width,
                vmImage.Height, format);

            return data;
        }

        /// <summary>
        /// GetOutputPointArray
        /// </summary>
        /// <param name="strParam"></param>
        /// <returns></returns>
        public List<PointF> GetOutputPointArray(string strParam)
        {
            // Returns the module's point output as PointF values; null from the module gives null,
            // and null elements in the array are skipped, so the list can be shorter than vmPoint.
            IVmPoint[] vmPoint = moduTool.GetVmIOPointValue("%" + strParam + "%");
            if (null == vmPoint)
            {
                return null;
            }

            PointF point = new PointF();
            List<PointF> pointlist = new List<PointF>(vmPoint.Length);

            // List capacity is the source length, but only non-null points are added, keeping
            // their original order.
            foreach (IVmPoint pt in vmPoint)
            {
                if (null != pt)
                {
                    point = new PointF(pt.X, pt.Y);
                    pointlist.Add(point);
                }
            }
            return pointlist;
        }

        /// <summary>
        /// GetOutputPolygonArray
        /// </summary>
        /// <param name="strParam"></param>
        /// <returns></returns>
        public List<Polygon> GetOutputPolygonArray(string strParam)
        {
            // Each non-null polygon becomes a Polygon built from a PointF array with one slot per
            // point counted in pon.Num, filled in the order of pon.Points.
            IVmROIPolygon[] vmPolygon = moduTool.GetVmIOROIPolygonValue("%" + strParam + "%");
            if (null == vmPolygon)
            {
                return null;
            }

            Polygon polygon = new Polygon();
            PointF pt = new PointF();
            List<Polygon> polygonlist = new List<Polygon>(vmPolygon.Length);

            foreach (IVmROIPolygon pon in vmPolygon)
            {
                if (null != pon)
                {
                    // The array length comes from pon.Num, while the loop below walks pon.Points,
                    // so the two counts have to agree for every slot to be filled.
                    PointF[] pf = new PointF[pon.Num];
                    int index = 0;
                    foreach (IVmPoint point in pon.Points)
                    {
                        pt = new PointF(point.X, point.Y);
                        pf[index] = pt;
                        index++;
                    }
                    polygon = new Polygon(pf);
                    polygonlist.Add(polygon);
                }
            }
            return polygonlist;
        }

        /// <summary>
        /// GetOutputLineArray
        /// </summary>
        /// <param name="strParam"></param>
        /// <returns></returns>
        public List<Line> GetOutputLineArray(string strParam)
        {
            // Converts each non-null line to a Line carrying its start point, end point and a
            // direction angle computed here from the two points.
            IVmLine[] vmLine = moduTool.GetVmIOLineValue("%" + strParam + "%");
            if (null == vmLine)
            {
                return null;
            }

            PointF pts = new PointF();
            PointF pte = new PointF();
            Line line = new Line();

            List<Line> linelist = new List<Line>(vmLine.Length);

            foreach (IVmLine ln in vmLine)
            {
                if (null != ln)
                {
                    pts = new PointF(ln.StartPoint.X, ln.StartPoint.Y);
                    pte = new PointF(ln.EndPoint.X, ln.EndPoint.Y);
                    // Direction from start to end in degrees, via Atan2 in the range -180 to 180;
                    // start (0,0) to end (1,1) gives 45, and start (0,0) to end (-1,0) gives 180.
                    float Angle = (float)(Math.Atan2(ln.EndPoint.Y - ln.StartPoint.Y, ln.EndPoint.X - ln.StartPoint.X) * 180 / Math.PI);
                    line = new Line(pts, pte, Angle);
                    linelist.Add(line);
                }
            }
            return linelist;
        }

        /// <summary>
        /// GetOutputCircleArray
        /// </summary>
        /// <param name="strParam"></param>
        /// <returns></returns>
        public List<Circle> GetOutputCircleArray(string strParam)
        {
            // Each non-null circle becomes a Circle from its center point and radius; null input
            // yields null and null elements are dropped.
            IVmCircle[] vmCircle = moduTool.GetVmIOCircleValue("%" + strParam + "%");
            if (null == vmCircle)
            {
                return null;
            }

            Circle circle = new Circle();
            PointF pt = new PointF();
            List<Circle> circlelist = new List<Circle>(vmCircle.Length);

            foreach (IVmCircle cl in vmCircle)
            {
                if (null != cl)
                {
                    pt = new PointF(cl.CenterPoint.X, cl.CenterPoint.Y);
                    circle = new Circle(pt, cl.Radius);
                    circlelist.Add(circle);
                }
            }
            return circlelist;
        }

        /// <summary>
        /// GetOutputRectBoxArray
        /// </summary>
        /// <param name="strParam"></param>
        /// <returns></returns>
        public List<RectBox> GetOutputRectBoxArray(string strParam)
        {
            // Maps ROI boxes to RectBox values with center, width, height and angle passed through
            // unchanged; null input yields null.
            IVmROIBox[] vmRoiBox = moduTool.GetVmIORoiBoxValue("%" + strParam + "%");
            if (null == vmRoiBox)
            {
                return null;
            }

            RectBox box = new RectBox();
            PointF pt = new PointF();
            List<RectBox> boxlist = new List<RectBox>(vmRoiBox.Length);

            foreach (IVmROIBox rb in vmRoiBox)
            {
                if (null != rb)
                {
                    pt = new PointF(rb.CenterPoint.X, rb.CenterPoint.Y);
                    box = new RectBox(pt, rb.Width, rb.Height, rb.Angle);
                    boxlist.Add(box);
                }
            }
            return boxlist;
        }

        /// <summary>
        /// GetOutputRectFArray
        /// </summary>
        /// <param name="strParam"></param>
        /// <returns></returns>
        public List<RectF> GetOutputRectFArray(string strParam)
        {
            // Maps rectangles to RectF values from center, width and height; unlike
            // GetOutputRectBoxArray no angle is carried.
            IVmRect[] vmRect = moduTool.GetVmIORectValue("%" + strParam + "%");
            if (null == vmRect)
            {
                return null;
            }

            RectF rect = new RectF();
            PointF pt = new PointF();
            List<RectF> rectlist = new List<RectF>(vmRect.Length);

            foreach (IVmRect rc in vmRect)
            {
                if (null != rc)
                {
                    pt = new PointF(rc.CenterPoint.X, rc.CenterPoint.Y);
                    rect = new RectF(pt, rc.Width, rc.Height);
                    rectlist.Add(rect);
                }
            }
            return rectlist;
        }

        /// <summary>
        /// GetOutputFixtureArray
        /// </summary>
        /// <param name="strParam"></param>
        /// <returns></returns>
        public List<Fixture> GetOutputFixtureArray(string strParam)
        {
            // Each non-null fixture becomes a Fixture that keeps two poses side by side, the
            // FixtureInfo pose and the UnFixtureInfo pose, each as a point, angle and X/Y scale.
            IVmFixture[] vmFixture = moduTool.GetVmIOFixtureValue("%" + strParam + "%");
            if (null == vmFixture)
            {
                return null;
            }

            PointF pfx = new PointF();
            PointF pux = new PointF();
            Fixture fixture = new Fixture();

            List<Fixture> fixturelist = new List<Fixture>(vmFixture.Length);

            foreach (IVmFixture fxt in vmFixture)
            {
                if (null != fxt)
                {
                    // The argument order of the Fixture constructor below is fixed-pose point,
                    // angle, scales, then the unfixed pose in the same order.
                    pfx = new PointF(fxt.FixtureInfo.Point.X, fxt.FixtureInfo.Point.Y);
                    pux = new PointF(fxt.UnFixtureInfo.Point.X, fxt.UnFixtureInfo.Point.Y);
                    fixture = new Fixture(pfx, fxt.FixtureInfo.Angle, fxt.FixtureInfo.ScaleX, fxt.FixtureInfo.ScaleY,
                        pux, fxt.UnFixtureInfo.Angle, fxt.UnFixtureInfo.ScaleX, fxt.UnFixtureInfo.ScaleY);
                    fixturelist.Add(fixture);
                }
            }
            return fixturelist;
        }

        /// <summary>
        /// GetOutputAnnulusArray
        /// </summary>
        /// <param name="strParam"></param>
        /// <returns></returns>
        public List<Annulus> GetOutputAnnulusArray(string strParam)
        {
            // Maps annulus ROIs to Annulus values with center, inner and outer radius, start angle
            // and angle extent passed through unchanged.
            IVmROIAnnulus[] vmAnnulus = moduTool.GetVmIOROIAnnulusValue("%" + strParam + "%");
            if (null == vmAnnulus)
            {
                return null;
            }

            Annulus annulus = new Annulus();
            PointF pt = new PointF();
            List<Annulus> annuluslist = new List<Annulus>(vmAnnulus.Length);

            foreach (IVmROIAnnulus anu in vmAnnulus)
            {
                if (null != anu)
                {
                    pt = new PointF(anu.CenterPoint.X, anu.CenterPoint.Y);
                    annulus = new Annulus(pt, anu.InnerRadius, anu.OuterRadius,
                        anu.StartAngle, anu.AngleExtend);
                    annuluslist.Add(annulus);
                }
            }
            return annuluslist;
        }

        /// <summary>
        /// GetOutputClassInfoArray
        /// </summary>
        /// <param name="strParam"></param>
        /// <returns></returns>
        public List<ClassInfo> GetOutputClassInfoArray(string strParam)
        {
            // Copies each non-null class entry's name and gray value into a ClassInfo; null input
            // yields null.
            IVmClassInfo[] vmClassInfo = moduTool.GetVmIOClassInfoValue("%" + strParam + "%");
            if (null == vmClassInfo)
            {
                return null;
            }

            ClassInfo classInfo = new ClassInfo();
            List<ClassInfo> classInfolist = new List<ClassInfo>(vmClassInfo.Length);

            foreach (IVmClassInfo cl in vmClassInfo)
            {
                if (null != cl)
                {
                    classInfo = new ClassInfo()
                    {
                        Name = cl.ClassName,
                        GrayValue = cl.GrayValue
                    };
                    classInfolist.Add(classInfo);
                }
            }
            return classInfolist;
        }

        /// <summary>
        /// GetOutputPixelImage
        /// </summary>
        /// <param name="strParam"></param>
        /// <returns></returns>
        public PixelImage GetOutputPixelImage(string strParam)
        {
            // Builds a PixelImage from two parts of one module value: the image data, wrapped the
            // same way as in GetOutputImageV2, and its class table, converted as in
            // GetOutputClassInfoArray.
            IVmPixelImageData vmPixelImage = moduTool.GetVmIOPixelImageValue("%" + strParam + "%");
            if (null == vmPixelImage)
            {
                return null;
            }

            PixelImage pixelImage = new PixelImage();
            // As in GetOutputImageV2, any format other than RGB24 is labelled MONO8.
            VMPixelFormat format = ImageFormatEnum.IMAGE_PIXEL_FORMAT_RGB24 == vmPixelImage.ImageData.ImageFormat ?
                VMPixelFormat.IMAGE_PIXEL_FORMAT_RGB24 : VMPixelFormat.IMAGE_PIXEL_FORMAT_MONO8;
            ImageBaseData_V2 imageInfo = new ImageBaseData_V2(vmPixelImage.ImageData.Data, (uint)vmPixelImage.ImageData.DataLenth,
                vmPixelImage.ImageData.Width, vmPixelImage.ImageData.Height, format);

            // vmPixelImage.ClassInfo is read without a null test, unlike the top-level value
            // checked above.
            List<ClassInfo> classInfolist = new List<ClassInfo>(vmPixelImage.ClassInfo.Length);
            foreach (IVmClassInfo cl in vmPixelImage.ClassInfo)
            {
                if (null != cl)
                {
                    ClassInfo classInfo = new ClassInfo()
                    {
                        Name = cl.ClassName,
                        GrayValue = cl.GrayValue
                    };
                    classInfolist.Add(classInfo);
                }
            }

            pixelImage = new PixelImage() { Image = imageInfo, Info = classInfolist };
            return pixelImage;
        }

        /// <summary>
        /// GetOutputIoPostureArray
        /// </summary>
        /// <param name="strParam"></param>
        /// <returns></returns>
        public List<Posture> GetOutputIoPostureArray(string strParam)
        {
            // Maps each non-null posture to a Posture from its point and its R value; null input
            // yields null.
            IVmPosture[] vmPosture = moduTool.GetVmIOPostureValue("%" + strParam + "%");
            if (null == vmPosture)
            {
                return null;
            }

            Posture ipNulData = new Posture();
            PointF pt = new PointF();
            List<Posture> iolist = new List<Posture>(vmPosture.Length);

            foreach (IVmPosture pn in vmPosture)
            {
                if (null != pn)
                {
                    pt = new PointF(pn.Point.X, pn.Point.Y);
                    ipNulData = new Posture(pt, pn.R);
                    iolist.Add(ipNulData);
                }
            }
            return iolist;
        }

        #endregion

        /// <summary>
        /// Get all Output IO Param Name  list
        /// </summary>
        /// <returns></returns>
        public List<VmDynamicIODefine.IoNameInfo> GetAllOutputNameInfo()
        {
            List<VmDynamicIODefine.IoNameInfo> listOutputName = new List<VmDynamicIODefine.IoNameInfo>();

            // Only outputs of type DynamicVmIO are considered; other entries in Outputs are
            // filtered out by OfType before the visibility test.
            foreach (var item in moduTool.Outputs.OfType<DynamicVmIO>())
            {
                if (true == item.Visible)
                {
                    //get type
                    IMVS_MODULE_BASE_DATA_TYPE type = ConvertTypeName(item.TypeName);
                    // A TypeName that ConvertTypeName does not recognise maps to NONE, and that
                    // output is left out of the list rather than reported.
                    if (type == IMVS_MODULE_BASE_DATA_TYPE.IMVS_MODULE_BASE_DATA_TYPE_NONE)
                    {
                        continue;
                    }

                    //add to list
                    VmDynamicIODefine.IoNameInfo NameInfo = default(VmDynamicIODefine.IoNameInfo);
                    // Strips the surrounding '%' so the name matches what the getters above
                    // expect; "%Score%" becomes "Score", and a name without '%' at both ends is
                    // left unchanged.
                    NameInfo.Name = Regex.Replace(item.Name, "%(.+)%", "$1");
                    NameInfo.TypeName = type;
                    listOutputName.Add(NameInfo);
                }
            }

            return listOutputName;
        }


        /// <summary>
        /// Maps an IO type name string to the SDK base data type by exact, case-sensitive match;
        /// anything not listed returns NONE, which GetAllOutputNameInfo uses to skip that output.
        /// </summary>
        private IMVS_MODULE_BASE_DATA_TYPE ConvertTypeName(string typeName)
        {
            switch (typeName)
            {
                case "int": return IMVS_MODULE_BASE_DATA_TYPE.IMVS_MODULE_BASE_DATA_TYPE_INT;
                case "float": return IMVS_MODULE_BASE_DATA_TYPE.IMVS_MODULE_BASE_DATA_TYPE_FLOAT;
                case "string": return IMVS_MODULE_BASE_DATA_TYPE.IMVS_MODULE_BASE_DATA_TYPE_STRING;
                case "byte": return IMVS_MODULE_BASE_DATA_TYPE.IMVS_MODULE_BASE_DATA_TYPE_BYTEARRAY;
                case "IMAGE": return IMVS_MODULE_BASE_DATA_TYPE.IMVS_MODULE_BASE_DATA_TYPE_IMAGE;
                case "PIXELIMAGE": return IMVS_MODULE_BASE_DATA_TYPE.IMVS_MODULE_BASE_DATA_TYPE_PIXELIMAGE;
                // "BOX" and "ROIBOX" both map to RECT, while "RECT" and "Rect" further down map to
                // RECTF; the two rectangle kinds are kept apart here.
                case "BOX":
                case "ROIBOX": return IMVS_MODULE_BASE_DATA_TYPE.IMVS_MODULE_BASE_DATA_TYPE_RECT;
                case "POINT": return IMVS_MODULE_BASE_DATA_TYPE.IMVS_MODULE_BASE_DATA_TYPE_POINT;
                case "LINE": return IMVS_MODULE_BASE_DATA_TYPE.IMVS_MODULE_BASE_DATA_TYPE_LINE;
                case "CIRCLE": return IMVS_MODULE_BASE_DATA_TYPE.IMVS_MODULE_BASE_DATA_TYPE_CIRCLE;
                case "FIXTURE": return IMVS_MODULE_BASE_DATA_TYPE.IMVS_MODULE_BASE_DATA_TYPE_FIXTURE;
                case "ANNULUS":
                case "ROIANNULUS": return IMVS_MODULE_BASE_DATA_TYPE.IMVS_MODULE_BASE_DATA_TYPE_ANNULUS;
                // Both the upper-case and mixed-case spellings are accepted only for this name;
                // every other case label matches a single spelling.
                case "RECT":
                case "Rect": return IMVS_MODULE_BASE_DATA_TYPE.IMVS_MODULE_BASE_DATA_TYPE_RECTF;
                case "CLASSINFO": return IMVS_MODULE_BASE_DATA_TYPE.IMVS_MODULE_BASE_DATA_TYPE_CLASSINFO;
                case "POLYGON":
                case "ROIPOLYGON": return IMVS_MODULE_BASE_DATA_TYPE.IMVS_MODULE_BASE_DATA_TYPE_POLYGON;
                case "POSTURE": return IMVS_MODULE_BASE_DATA_TYPE.IMVS_MODULE_BASE_DATA_TYPE_POSTURE;
                // Covers any type name not listed above, including a differently cased spelling of
                // a listed one.
                default: return IMVS_MODULE_BASE_DATA_TYPE.IMVS_MODULE_BASE_DATA_TYPE_NONE;
            }
        }



        /// <summary>
        /// Removes at most one occurrence of strFlag from the start and one from the end of
        /// strInput; "%%a%%" becomes "%a%". The flag is compared with a one-character substring, so
        /// only a single-character flag can ever match.
        /// </summary>
        private string DeleteSpecifyChar(string strInput, string strFlag)
        {
            string strOutput = strInput;
            // An empty input is returned as is without touching Substring.
            if (strInput.Length > 0)
            {
                string heeadStr = strInput.Substring(0, 1);
                // A one-character input equal to the flag, such as "%", becomes empty here and the
                // tail check below is skipped.
                if (strFlag == heeadStr)
                {
                    strOutput = strInput.Substring(1, strInput.Length - 1);
                }
                // The tail is checked on the already head-stripped string, so "%Name%" becomes
                // "Name%" and then "Name".
                if (strOutput.Length > 0)
                {
                    string tailStr = strOutput.Substring(strOutput.Length - 1, 1);
                    if (strFlag == tailStr)
                    {
                        strOutput = strOutput.Remove(strOutput.Length - 1, 1);
                    }
                }
            }
         
            return strOutput;
        }

    }
}
