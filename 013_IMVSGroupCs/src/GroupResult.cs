/*
 * Reads a group module's named outputs by forwarding each getter to a DynamicOutput. The
 * DynamicOutput is built from the VmModule given to the three-argument constructor. Without it,
 * the int, float, string, image and byte-array getters return new empty objects, and every other
 * getter returns null. ModuStatus starts at 0 in each constructor.
 */
using System.Collections.Generic;
using VM.PlatformSDKCS;
using VM.Core;

namespace IMVSGroupCs
{
    public class GroupResult : CModuleResultBase
    {
        DynamicOutput dynamicOutput;
        uint m_nModuleId;
        /// <summary>
        /// Each constructor starts this at 0; it can only be changed from inside this assembly.
        /// </summary>
        public int ModuStatus { get; internal set; }
        VmModule moduTool;
        /// <summary>
        /// Leaves the module id at 0 and dynamicOutput null, so every getter falls back to its
        /// empty or null result.
        /// </summary>
        public GroupResult()
        {
            m_nModuleId = 0;
            ModuStatus = 0;
            moduTool = null;
        }

        public GroupResult(uint nModuId)
        {
            m_nModuleId = nModuId;
            ModuStatus = 0;
            moduTool = null;
        }

        /// <summary>
        /// The only constructor that creates dynamicOutput; it is built from ModuTool, not from
        /// nModuId.
        /// </summary>
        public GroupResult(uint nModuId, VmModule ModuTool)
        {
            m_nModuleId = nModuId;
            ModuStatus = 0;
            moduTool = ModuTool;
            dynamicOutput = new DynamicOutput(ModuTool);
        }

        /// <summary>
        /// Returns a fresh empty IntDataArray rather than null when there is no dynamicOutput; the
        /// next four getters follow the same rule.
        /// </summary>
        public IntDataArray GetOutputInt(string strParam)
        {
            if (dynamicOutput == null)
            {
                return new IntDataArray();
            }

            return dynamicOutput.GetOutputInt(strParam);
        }

        public FloatDataArray GetOutputFloat(string strParam)
        {
            if (dynamicOutput == null)
            {
                return new FloatDataArray();
            }

            return dynamicOutput.GetOutputFloat(strParam);
        }

        public StringDataArray GetOutputString(string strParam)
        {
            if (dynamicOutput == null)
            {
                return new StringDataArray();
            }

            return dynamicOutput.GetOutputString(strParam);
        }

        public ByteArrayData GetOutputImage(string strParam)
        {
            if (dynamicOutput == null)
            {
                return new ByteArrayData();
            }

            return dynamicOutput.GetOutputImage(strParam);
        }

        /// <summary>
        /// Unlike the getters above, this one and all the getters after it return null when there
        /// is no dynamicOutput, so callers must check for null.
        /// </summary>
        public MatchOutline GetOutputPointset(string strParam)
        {
            if (dynamicOutput != null)
                return dynamicOutput.GetOutputPointset(strParam);
            return null;
        }

        /// <summary>
        /// Falls back to a new StringData, and is the last getter that returns an empty object
        /// instead of null.
        /// </summary>
        public StringData GetOutputByteArray(string strParam)
        {
            if (dynamicOutput == null)
            {
                return new StringData();
            }

            return dynamicOutput.GetOutputByteArray(strParam);
        }

        public ImageBaseData_V2 GetOutputImageV2(string strParam)
        {
            if (dynamicOutput != null)
                return dynamicOutput.GetOutputImageV2(strParam);
            return null;
        }

        public List<PointF> GetOutputPointArray(string strParam)
        {
            if (dynamicOutput != null)
                return dynamicOutput.GetOutputPointArray(strParam);
            return null;
        }

        public List<Line> GetOutputLineArray(string strParam)
        {
            if (dynamicOutput != null)
                return dynamicOutput.GetOutputLineArray(strParam);
            return null;
        }

        public List<Circle> GetOutputCircleArray(string strParam)
        {
            if (dynamicOutput != null)
                return dynamicOutput.GetOutputCircleArray(strParam);
            return null;
        }

        /// <summary>
        /// Maps to DynamicOutput's GetOutputRectBoxArray; the public name here differs from the one
        /// it calls.
        /// </summary>
        public List<RectBox> GetOutputBoxArray(string strParam)
        {
            if (dynamicOutput != null)
                return dynamicOutput.GetOutputRectBoxArray(strParam);
            return null;
        }

        public List<RectF> GetOutputRectArray(string strParam)
        {
            if (dynamicOutput != null)
                return dynamicOutput.GetOutputRectFArray(strParam);
            return null;
        }

        public List<Fixture> GetOutputFixtureArray(string strParam)
        {
            if (dynamicOutput != null)
                return dynamicOutput.GetOutputFixtureArray(strParam);
            return null;
        }

        public List<Annulus> GetOutputAnnulusArray(string strParam)
        {
            if (dynamicOutput != null)
                return dynamicOutput.GetOutputAnnulusArray(strParam);
            return null;
        }

        public List<ClassInfo> GetOutputClassInfoArray(string strParam)
        {
            if (dynamicOutput != null)
                return dynamicOutput.GetOutputClassInfoArray(strParam);
            return null;
        }

        public PixelImage GetOutputPixelImage(string strParam)
        {
            if (dynamicOutput != null)
                return dynamicOutput.GetOutputPixelImage(strParam);
            return null;
        }

        /// <summary>
        /// Forwards to GetOutputIoPostureArray under a shorter public name.
        /// </summary>
        public List<Posture> GetOutputPostureArray(string strParam)
        {
            if (dynamicOutput != null)
                return dynamicOutput.GetOutputIoPostureArray(strParam);
            return null;
        }

        public List<Polygon> GetOutputPolygonArray(string strParam)
        {
            if (dynamicOutput != null)
                return dynamicOutput.GetOutputPolygonArray(strParam);
            return null;
        }

        /// <summary>
        /// Lists the name info of every output DynamicOutput knows, or returns null when this
        /// result was built without a module.
        /// </summary>
        public List<VM.Core.VmDynamicIODefine.IoNameInfo> GetAllOutputNameInfo()
        {
            if (dynamicOutput != null)
                return dynamicOutput.GetAllOutputNameInfo();
            return null;
        }
    }
}
