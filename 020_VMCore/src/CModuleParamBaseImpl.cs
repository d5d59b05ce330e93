/*
 * Lets callers feed typed inputs into a module and read typed outputs back from it. ProcedureParam
 * forwards each SetInput call, keyed by parameter name, to a DynamicInput built for the module ID.
 * ProcedureResult forwards each GetOutput call to a DynamicOutput built from a VmModule. Whether
 * each helper exists depends on the constructor used, and every method checks its helper before
 * forwarding. An instance with no helper therefore ignores inputs and returns empty or null
 * outputs.
 */
using System.Collections.Generic;
using VM.PlatformSDKCS;
using VM.Core;

namespace VM.Core
{
    //---------------------------------------------------------------------
    public class ProcedureParam : CModuleParamBase
    {
        /// <summary>
        /// Target of every SetInput call. It stays null when the two-argument constructor gets a
        /// null module, and then each setter does nothing.
        /// </summary>
        DynamicInput dynamicInput;
        VmModule moduTool = null;
        
        /// <summary>
        /// This constructor always creates the input helper, so the setters on this instance reach
        /// a DynamicInput for moduleID.
        /// </summary>
        public ProcedureParam(uint moduleID) : base(moduleID)
        {
            dynamicInput = new DynamicInput(moduleID);
            moduTool = null;
        }

        public ProcedureParam(uint moduleID, VmModule ModuTool): base(moduleID)
        {
            // With a null module neither field is set, so dynamicInput stays null and every setter
            // below silently does nothing.
            if (ModuTool != null)
            {
                moduTool = ModuTool;
                dynamicInput = new DynamicInput(moduleID);
            }
        }
        
        /// <summary> 输入图像 </summary>
        public void SetInputImage_V2(string strParamName, ImageBaseData_V2 stImageData)
        {
            // The call is forwarded by name. Because of the null-conditional call, nothing is
            // stored and no error is raised when dynamicInput is null. The other setters differ
            // only in the data type they pass on.
            dynamicInput?.SetInputImage_V2(strParamName, stImageData);
        }

        /// <summary> 输入矩形ROI </summary>
        public void SetInputBox(string strParamName, List<RectBox> stRoiBox)
        {
            dynamicInput?.SetInputBox(strParamName, stRoiBox);
        }

        /// <summary> 输入圆环 </summary>
        public void SetInputAnnulus(string strParamName, List<Annulus> stAnnulus)
        {
            dynamicInput?.SetInputAnnulus(strParamName, stAnnulus);
        }

        /// <summary> 输入圆 </summary>
        public void SetInputCircle(string strParamName, List<Circle> stCircle)
        {
            dynamicInput?.SetInputCircle(strParamName, stCircle);
        }

        /// <summary> 输入直线 </summary>
        public void SetInputLine(string strParamName, List<Line> stLine)
        {
            dynamicInput?.SetInputLine(strParamName, stLine);
        }

        /// <summary> 输入点 </summary>
        public void SetInputPoint(string strParamName, List<PointF> stPointF)
        {
            dynamicInput?.SetInputPoint(strParamName, stPointF);
        }

        /// <summary> 输入位置修正 </summary>
        public void SetInputFixture(string strParamName, Fixture stFixture)
        {
            // Unlike most setters here, this one and the pixel-image setter take a single value
            // rather than a list.
            dynamicInput?.SetInputFixture(strParamName, stFixture);
        }

        /// <summary> 输入矩形 </summary>
        public void SetInputRect(string strParamName, List<RectF> stRectF)
        {
            dynamicInput?.SetInputRect(strParamName, stRectF);
        }

        /// <summary> 输入分类信息 </summary>
        public void SetInputClassInfo(string strParamName, List<ClassInfo> stClassInfo)
        {
            dynamicInput?.SetInputClassInfo(strParamName, stClassInfo);
        }

        /// <summary> 输入像素图 </summary>
        public void SetInputPixelImage(string strParamName, PixelImage stPixelImage)
        {
            dynamicInput?.SetInputPixelImage(strParamName, stPixelImage);
        }

        /// <summary> 输入多边形 </summary>
        public void SetInputPolygon(string strParamName, List<Polygon> stPolygon)
        {
            dynamicInput?.SetInputPolygon(strParamName, stPolygon);
        }

        /// <summary> 输入位姿 </summary>
        public void SetInputPosture(string strParamName, List<Posture> stPosture)
        {
            dynamicInput?.SetInputPosture(strParamName, stPosture);
        }
    }

    //---------------------------------------------------------------------
    public class ProcedureResult : CModuleResultBase
    {
        private uint m_nModuleId;
        VmModule moduTool = null;
        /// <summary>
        /// Only the constructor that takes a VmModule creates this. The other two leave it null, so
        /// their getters return placeholders.
        /// </summary>
        private DynamicOutput dynamicOutput;
        public ProcedureResult()
        {
            m_nModuleId = 0;
            moduTool = null;
        }

        /// <summary>
        /// Only the ID is recorded and no DynamicOutput is created, so every getter returns either
        /// an empty container or null.
        /// </summary>
        public ProcedureResult(uint nModuId)
        {
            m_nModuleId = nModuId;
            moduTool = null;
        }

        public ProcedureResult(uint nModuId, VmModule ModuTool)
        {
            m_nModuleId = nModuId;
            moduTool = ModuTool;
            // The output helper is built from the module object, not from nModuId.
            dynamicOutput = new DynamicOutput(ModuTool);
        }

        public IntDataArray GetOutputInt(string strParam)
        {
            // With no DynamicOutput, this returns a new empty IntDataArray instead of null. The
            // float, string and byte-array getters below do the same.
            return dynamicOutput == null ? new IntDataArray() : dynamicOutput.GetOutputInt(strParam);
        }

        public FloatDataArray GetOutputFloat(string strParam)
        {
            return dynamicOutput == null ? new FloatDataArray() : dynamicOutput.GetOutputFloat(strParam);
        }

        public StringDataArray GetOutputString(string strParam)
        {
            return dynamicOutput == null ? new StringDataArray() : dynamicOutput.GetOutputString(strParam);
        }

        public StringData GetOutputByteArray(string strParam)
        {
            return dynamicOutput == null ? new StringData() : dynamicOutput.GetOutputByteArray(strParam);
        }

        /// <summary>
        /// From here down, getters use the null-conditional operator and return null when
        /// dynamicOutput is null, so callers must check the result.
        /// </summary>
        public ImageBaseData_V2 GetOutputImageV2(string strParam)
        {
            return dynamicOutput?.GetOutputImageV2(strParam);
        }

        public List<PointF> GetOutputPointArray(string strParam)
        {
            return dynamicOutput?.GetOutputPointArray(strParam);
        }

        public List<Line> GetOutputLineArray(string strParam)
        {
            return dynamicOutput?.GetOutputLineArray(strParam);
        }

        public List<Circle> GetOutputCircleArray(string strParam)
        {
            return dynamicOutput?.GetOutputCircleArray(strParam);
        }

        public List<RectBox> GetOutputBoxArray(string strParam)
        {
            // Forwards to GetOutputRectBoxArray. The public name and the DynamicOutput method name
            // differ here, and also for the rect and posture getters.
            return dynamicOutput?.GetOutputRectBoxArray(strParam);
        }

        public List<RectF> GetOutputRectArray(string strParam)
        {
            return dynamicOutput?.GetOutputRectFArray(strParam);
        }

        public List<Fixture> GetOutputFixtureArray(string strParam)
        {
            return dynamicOutput?.GetOutputFixtureArray(strParam);
        }

        public List<Annulus> GetOutputAnnulusArray(string strParam)
        {
            return dynamicOutput?.GetOutputAnnulusArray(strParam);
        }

        public List<ClassInfo> GetOutputClassInfoArray(string strParam)
        {
            return dynamicOutput?.GetOutputClassInfoArray(strParam);
        }

        public PixelImage GetOutputPixelImage(string strParam)
        {
            return dynamicOutput?.GetOutputPixelImage(strParam);
        }

        public List<Posture> GetOutputPostureArray(string strParam)
        {
            // Forwards to GetOutputIoPostureArray on DynamicOutput.
            return dynamicOutput?.GetOutputIoPostureArray(strParam);
        }
        public List<Polygon> GetOutputPolygonArray(string strParam)
        {
            return dynamicOutput?.GetOutputPolygonArray(strParam);
        }

        public List<VmDynamicIODefine.IoNameInfo> GetAllOutputNameInfo()
        {
            // Returns name information for all outputs, or null when no DynamicOutput exists.
            return dynamicOutput?.GetAllOutputNameInfo();
        }
    }
}
