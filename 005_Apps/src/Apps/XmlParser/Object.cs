/*
 * Collects one value per feature of a display item for each execution count, builds shapes or
 * image data from them once every feature has reported, and hands the result to one static
 * background thread that raises OnValueChanged. InitVmIOs must run first: it sizes ValueStore,
 * fills the name and slot lookup tables and pre-fills fixed-value slots. FeatureNotifyValueChanged
 * then stores incoming values and, when all slots are filled, calls NotifyValueChanged, which
 * builds the payload through FillValue and queues it into a static buffer under a lock on the
 * thread object. The refresher swaps that buffer with a second one, dispatches each queued item,
 * and counts dispatches per execution-count bucket so GetDataSendFinishState can compare them with
 * the queued counts per procedure. The remaining methods adjust SubscribeCount on mapped modules
 * and walk VmIO parent chains to find mapped IOs.
 */
using Apps.XmlParser;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using VM.Core;
using VMControls.Interface;
using Apps.Data;
using Apps.Data.ShapeDefine;
using Apps.Log;
using Dorderix.Util;
using Rect = Apps.Data.ShapeDefine.Rect;
using Circle = Apps.Data.ShapeDefine.Circle;
using Line = Apps.Data.ShapeDefine.Line;
using Polygon = Apps.Data.ShapeDefine.Polygon;
using VM.PlatformSDKCS;
using System.Threading;

namespace Apps.XmlParser
{
    public class Object : ObjectBase, VMControls.Interface.IVmFullPath
    {
        /// <summary>
        /// Set once in the static constructor to the first loaded assembly whose full name starts
        /// with "Apps.Data", or null when there is none.
        /// </summary>
        static Assembly appsDataAssembly;
        /// <summary>
        /// FeaturesDic is keyed by feature-name hash codes, so these precomputed hashes let the
        /// image path find the "Image" and "PixelInfoValue" features without rehashing the names.
        /// </summary>
        static int ImageStrCode;
        static int PixelInfoValueStrCode;

        /// <summary>
        /// Besides draining the queue, this thread object is the lock shared by every producer in
        /// NotifyValueChanged and by the buffer swap in the refresher loop.
        /// </summary>
        static Thread refreshParamthread = null;
        /// <summary>
        /// Number of payloads waiting in forReceiveStore; producers change it under the lock, and
        /// the refresher first reads it without the lock.
        /// </summary>
        static int dataNumForReceiveStore = 0;
        /// <summary>
        /// Number of payloads the refresher is currently dispatching from forSendStore.
        /// </summary>
        static int dataNumForSendStore = 0;
        /// <summary>
        /// Capacity of each queue buffer and also the number of execution-count buckets; a count
        /// maps to its bucket modulo 1000, so counts 5, 1005 and 2005 all share bucket 5.
        /// </summary>
        static int maxStoreLen = 1000;
        /// <summary>
        /// The two backing arrays that forReceiveStore and forSendStore swap between, so producers
        /// can fill one while the refresher drains the other.
        /// </summary>
        static object[] dataStore = new object[maxStoreLen];
        static object[] dataStore2 = new object[maxStoreLen];
        /// <summary>
        /// Per-bucket tallies of payloads queued (received) and payloads dispatched (sent),
        /// compared by GetDataSendFinishState.
        /// </summary>
        static int[] numStoreForReceived = new int[maxStoreLen];
        static int[] numStoreForSent = new int[maxStoreLen];
        /// <summary>
        /// 发送执行次数
        /// </summary>
        internal uint? ExecuteCount = null;
        /// <summary>
        /// Producers always write into forReceiveStore; the refresher only reads forSendStore; the
        /// swap of these two references happens inside the lock.
        /// </summary>
        static object[] forReceiveStore;
        static object[] forSendStore;

        /// <summary>
        /// Per procedure ID, the execution count of the most recently dispatched payload; entries
        /// are added only in InitVmIOs, and the refresher updates only keys that already exist.
        /// </summary>
        static System.Collections.Concurrent.ConcurrentDictionary<uint, uint> procedureSendExecuteCount = new System.Collections.Concurrent.ConcurrentDictionary<uint, uint>();

        static Object()
        {
            // Each string hash is computed once, here, and compared within the same process.
            appsDataAssembly = ActivatorWrap.AssemblyTable.Values.OfType<Assembly>().FirstOrDefault(p => p.FullName.StartsWith("Apps.Data"));
            ImageStrCode = ("Image").GetHashCode();
            PixelInfoValueStrCode = "PixelInfoValue".GetHashCode();
            forReceiveStore = dataStore;
            forSendStore = dataStore2;

            // Endless polling loop: swap buffers when anything is queued, dispatch outside the
            // lock, then sleep.
            refreshParamthread = new Thread(new ThreadStart(() =>
            {
                while (true)
                {
                    // This read is unlocked; if it sees zero while a producer is mid-enqueue, the
                    // item is simply picked up on a later pass.
                    if (dataNumForReceiveStore > 0)
                    {
                        // The current send buffer was emptied slot by slot on the previous pass,
                        // so it can serve as the new receive buffer.
                        var t = forSendStore;
                        // Swapping under the producers' lock guarantees no producer writes into
                        // the buffer about to be drained, and the receive count is reset together
                        // with the swap.
                        lock (refreshParamthread)
                        {
                            forSendStore = forReceiveStore;
                            dataNumForSendStore = dataNumForReceiveStore;
                            dataNumForReceiveStore = 0;
                            forReceiveStore = t;
                        }
                        // Dispatch runs outside the lock so producers can keep enqueueing into the
                        // other buffer while OnValueChanged handlers run.
                        for (int i = 0; i < dataNumForSendStore; i++)
                        {
                            var o = forSendStore[i] as Tuple<Object, VMControls.Interface.RenderDataEventArgs>;
                            o.Item1.OnValueChanged(o.Item2);

                            int num = 0;
                            int numForExeCount = 0;
                            numForExeCount = (int)o.Item2.ExecuteCount;
                            // Same modulo bucket as the producer side, so a payload queued for
                            // count 1003 and its dispatch both touch bucket 3.
                            Math.DivRem(numForExeCount, maxStoreLen, out num);
                            numStoreForSent[num]++;

                            // Clearing the slot releases the payload and leaves the buffer empty
                            // for when it becomes the receive buffer again.
                            forSendStore[i] = null;
                            // Only procedures registered by InitVmIOs are tracked, so the
                            // refresher never adds keys.
                            if (procedureSendExecuteCount.ContainsKey(o.Item1.ownerProID))
                            {
                                procedureSendExecuteCount[o.Item1.ownerProID] = o.Item2.ExecuteCount;
                            }
                        }
                        dataNumForSendStore = 0;
                    }
                    // Three-millisecond poll interval between checks of the receive count.
                    Thread.Sleep(3);
                }
            }))
            {
                // A background thread does not keep the process alive, and below-normal priority
                // keeps it behind foreground work.
                IsBackground = true,
                Priority = ThreadPriority.BelowNormal,
            };
            refreshParamthread.Start();
        }


        /// <summary>
        /// 数据是否发送完毕
        /// </summary>
        /// <param name="proID"></param>
        /// <param name="executeCount"></param>
        /// <returns></returns>
        public static bool GetDataSendFinishState(uint proID, uint executeCount)
        {
            // Returns true while payloads for executeCount are still pending and false once they
            // are done. Done means the bucket's sent tally equals its received tally, or the
            // procedure has already dispatched a later count. Example: executeCount 2003 uses
            // bucket 3; with received 2, sent 1 and last dispatched 2002, it returns true; after
            // the second dispatch, sent becomes 2, it returns false and both tallies of bucket 3
            // reset to 0.
            int num = 0;
            int numForExeCount = 0;
            numForExeCount = (int)executeCount;
            Math.DivRem(numForExeCount, maxStoreLen, out num);
            uint temp = executeCount;
            // TryGetValue writes the default 0 on a miss, so for an unregistered procedure temp
            // becomes 0 rather than executeCount, and only the tally comparison can finish it.
            procedureSendExecuteCount.TryGetValue(proID, out temp);

            var isOk = numStoreForSent[num] == numStoreForReceived[num] || executeCount < temp;
            if (isOk)
            {
                // Resetting the shared bucket lets a later count that maps to the same bucket,
                // such as 1003 after 3, start from zero.
                numStoreForReceived[num] = 0;
                numStoreForSent[num] = 0;
            }

            return !isOk;
        }



        /// <summary>
        /// Compared against Type exactly as written with the default string equality, unlike the
        /// shape dispatch below, which lowercases the type name first.
        /// </summary>
        string[] StrokeThicknessConfigEnableTypes = { "circle", "point", "rect", "line", "LineAngle", "coordinate", "polygon", "annularsector", "ellipse" };

        /// <summary>
        /// 记录订阅数据变化个数
        /// </summary>
        private int valueStoreSumNum = 0;
        /// <summary>
        /// Largest maxLenth reported in the current round; NotifyValueChanged passes it on as the
        /// number of shapes FillValueList builds.
        /// </summary>
        private int maxValueLenth = 0;
        /// <summary>
        /// Keyed by the hash code of each feature's Name; GetValueByType and the image path look
        /// features up by name through it.
        /// </summary>
        private Dictionary<int, Feature> FeaturesDic = new Dictionary<int, Feature>();
        /// <summary>
        /// Maps a feature's own hash code to its ValueStore slot; slots are numbered in the order
        /// of Features, 0, 1, 2 and so on.
        /// </summary>
        private Dictionary<int, int> FeaturesStoreIndexDic = new Dictionary<int, int>();
        /// <summary>
        /// Count of fixed-value features whose slots are pre-filled; every new collection round
        /// starts counting from this number.
        /// </summary>
        int fixedNum;
        /// <summary>
        /// One slot per feature, in Features order, each normally holding the Array last reported
        /// for that feature.
        /// </summary>
        private object[] ValueStore;
        /// <summary>
        /// Last payload built by FillValue, also sent as RenderDataEventArgs.Value.
        /// </summary>
        public object value;

        public string FullName
        {
            get
            {
                // Owner is turned into text by string concatenation, so for an owner that prints
                // as Module1 and NameA Circle the result is "%Module1%.Circle".
                return "%" + Owner + "%" + "." + NameA;
            }
        }
        string VMControls.Interface.IVmFullPath.FullPath
        {
            get
            {
                // Requires Owner to implement IVmFullPath; the path of this item is the owner's
                // path followed by ".[Display]." and NameA.
                return (Owner as VMControls.Interface.IVmFullPath).FullPath + ".[Display]." + NameA;
            }
        }

        public bool StrokeThicknessConfigEnable
        {
            get
            {
                // A filled shape never offers stroke thickness, whatever its type.
                if (IsFill)
                {
                    return false;
                }
                return StrokeThicknessConfigEnableTypes.Contains(Type);
            }
        }

        /// <summary>
        /// ID of the procedure that owns this item, set by InitVmIOs; it stays 0 until then and is
        /// the key into procedureSendExecuteCount.
        /// </summary>
        uint ownerProID = 0;

        public Object()
        {
            //强制JIT，避免并发 JIT 造成 ContractFC 序列化失败
            this.FeatureNotifyValueChanged(null, null, null);
            // Unlike the other warm-up calls, this one really queues a payload with execution
            // count 0 for the refresher and raises bucket 0's received tally.
            this.NotifyValueChanged(0);
            // With no features registered yet, FillImageValue returns null at once and
            // GetValueByType returns null for a null name.
            this.FillImageValue();
            this.GetValueByType(null, 1, null);
            Apps.Data.ImageData imageData = new Apps.Data.ImageData();
            Apps.Data.ImageData.GetPixelFormatByProtocol(1);
            this.GetShapeValue("circle", 0, null);
            this.SetShapeProperty(0, new DataRecord(), "datarecord");
        }
        public void SubscribeVmIOValueChangedEvent()
        {
            // Each feature installs its own output filter; Object.SetOutputFilter is separate and
            // also rebuilds the lookup tables.
            foreach (Feature feat in FeaturesB)
            {
                feat.SetOutputFilter();
            }
        }
        public void UnSubscribeVmIOValueChangedEvent()
        {
            foreach (Feature feat in FeaturesB)
            {
                feat.RemoveOutputFilter();
            }
        }
        internal void FeatureNotifyValueChanged(FeatureBase vmFeature, uint? executeCount, object value, int maxLenth = 0)
        {
            if (vmFeature != null)
            {
                // When IsValueChangedNull reports true the value is not stored at all.
                if (IsValueChangedNull())
                {
                    return;
                }

                // A new round starts when the count changes, when no count is known yet, or when
                // the tally is 0 because NotifyValueChanged already dispatched the previous round.
                if (ExecuteCount != executeCount
                    || ExecuteCount == null
                    || this.valueStoreSumNum == 0
                    )
                {
                    ExecuteCount = executeCount;
                    // The loop index follows Features order, which is the slot order InitVmIOs
                    // assigned, so i addresses the matching slot.
                    int i = 0;
                    foreach (Feature feat in Features)
                    {
                        if (!feat.isFixedValue)
                        {
                            ValueStore[i] = null;
                        }
                        i++;
                    }
                    this.valueStoreSumNum = fixedNum;
                    this.maxValueLenth = 0;
                }
                // The feature must have been registered by InitVmIOs; an unknown feature throws
                // KeyNotFoundException here.
                int index = FeaturesStoreIndexDic[vmFeature.GetHashCode()];
                // Only the first value in a slot raises the tally, so repeated reports from one
                // feature cannot complete a round early.
                if (this.ValueStore[index] == null)
                {
                    this.valueStoreSumNum++;
                }
                this.ValueStore[index] = value;
                this.maxValueLenth = Math.Max(this.maxValueLenth, maxLenth);
                if (this.valueStoreSumNum == this.ValueStore.Length) //已经所有的数据都接收到，开始逻辑处理
                {
                    this.NotifyValueChanged(this.maxValueLenth);
                }
            }
        }
        public override void SetOutputFilter()
        {
            base.SetOutputFilter();
            // "Show Text" items raise the subscription count of every module their features map
            // to; other items raise it only for the root module of the IO found by GetMappingIO.
            // The owner module is skipped in both cases.
            if (this.NameA == "Show Text")  //Text Overlay
            {
                List<IVmModule> moduleList = GetMappingModules();
                if (moduleList != null)
                {
                    foreach (IVmModule module in moduleList)
                    {
                        if (module == this.Owner)
                        {
                            continue;
                        }
                        module.SubscribeCount++;
                    }
                }
            }
            else
            {
                VmIO vmIO = this.GetMappingIO() as VmIO;
                if (vmIO != null && vmIO.Root is VM.Core.VmModule moduleRoot && moduleRoot != this.Owner)
                {
                    moduleRoot.SubscribeCount++;
                }
            }
            // Rebuilding the tables here means every subscription starts with fresh slots and
            // re-registers the owning procedure.
            this.InitVmIOs();
        }

        public override void RemoveOutputFilter()
        {
            base.RemoveOutputFilter();
            // Mirrors SetOutputFilter over the same module set, and decrements only positive
            // counts, so a count never drops below zero.
            if (this.NameA == "Show Text")
            {
                List<IVmModule> moduleList = GetMappingModules();
                if (moduleList != null)
                {
                    foreach (IVmModule module in moduleList)
                    {
                        if (module == this.Owner)
                        {
                            continue;
                        }
                        if (module.SubscribeCount > 0)
                        {
                            module.SubscribeCount--;
                        }
                    }
                }
            }
            else
            {
                VmIO vmIO = this.GetMappingIO() as VmIO;
                if (vmIO != null && vmIO.Root is VM.Core.VmModule moduleRoot && moduleRoot != this.Owner && moduleRoot.SubscribeCount > 0)
                {
                    moduleRoot.SubscribeCount--;
                }
            }
        }
        /// <summary>
        /// Builds the render payload and queues it for the refresher. The capacity check, the
        /// append and the queued count share one lock, so two producers cannot both take the last
        /// slot. When the queue is full, the payload is dropped and no count is recorded. The
        /// collection state is reset either way, so the next feature value starts a new round.
        /// </summary>
        internal void NotifyValueChanged(int maxlenth)
        {
            // The payload is built before taking the lock, so only the enqueue itself is
            // serialised between producers.
            this.value = this.FillValue(maxlenth, null);

            var i = this;
            var j = new VMControls.Interface.RenderDataEventArgs();

            j.Value = this.value;
            j.ValueType = TypeA;
            // A missing execution count is sent and bucketed as 0.
            j.ExecuteCount = ExecuteCount ?? 0;
            j.IsLowQuality = this.IsLowQuality;
            var k = new Tuple<Object, VMControls.Interface.RenderDataEventArgs>(i, j);

            lock (refreshParamthread)
            {
                // When the receive buffer already holds 1000 items, nothing is queued and no
                // received tally is raised.
                if (dataNumForReceiveStore < maxStoreLen)
                {
                    forReceiveStore[dataNumForReceiveStore] = k;
                    dataNumForReceiveStore++;

                    int num = 0;
                    int numForExeCount = 0;
                    numForExeCount = (int)(ExecuteCount ?? 0);
                    Math.DivRem(numForExeCount, maxStoreLen, out num);
                    numStoreForReceived[num]++;
                }
            }

            // Setting the tally to 0 marks the round as dispatched, which
            // FeatureNotifyValueChanged reads as the start of a new round.
            this.valueStoreSumNum = 0;
            this.maxValueLenth = 0;
        }

        public void ClearValueStore()
        {
            this.valueStoreSumNum = 0;
            this.maxValueLenth = 0;
            int i = 0;
            foreach (Feature feat in Features)
            {
                if (!feat.isFixedValue)
                {
                    ValueStore[i] = null;
                    feat.ClearValueStore();
                }
                i++;
            }
        }

        public object FillValue(int maxLenth, Dictionary<string, string> customConfig = null)
        {
            // Image types yield a single ImageData or null; every other type yields a list of
            // shapes built element by element.
            switch (TypeA)
            {
                case "image":
                case "sampleimage":
                case "pixelinfoimage":
                    return FillImageValue();
                default:
                    return FillValueList(TypeA, maxLenth, customConfig);
            }
        }

        private object FillImageValue()
        {
            byte[] data = null;
            string memoryAddress = null;

            int height = 0;
            int width = 0;
            int pixelFormat = 0;

            // With no features registered there is nothing to read, which is the case during
            // construction.
            if (FeaturesDic.Count == 0)
                return null;
            // Once features exist, one named "Image" is required; a missing one throws
            // KeyNotFoundException.
            Feature f = FeaturesDic[ImageStrCode];
            object v = null;
            Array vArray = ValueStore[FeaturesStoreIndexDic[f.GetHashCode()]] as Array;
            // Only the first element of the image feature's array is used.
            if (vArray != null && vArray.Length > 0)
            {
                v = vArray.GetValue(0);
            }
            // A chunk either points to memory through an address or carries its bytes, and only
            // one of the two is filled in; an ImageData value is passed through unchanged;
            // anything else gives null.
            if (v is ImvsSdkDefine.IMVS_MODULE_CHUNK_VALUE_EX_Data chunkImage)
            {
                if (chunkImage.IsMemory)
                {
                    memoryAddress = chunkImage.MemoryAddress;
                }
                else
                {
                    data = chunkImage.GetData();
                }
            }
            else if (v is ImageData imageData)
            {
                return imageData;
            }
            else
            {
                return null;
            }
            height = (int)GetValueByType("Height", 0, typeof(int));
            width = (int)GetValueByType("Width", 0, typeof(int));
            pixelFormat = (int)GetValueByType("PixelFormat", 0, typeof(int));
            // An image with zero height or width, or with neither bytes nor an address, gives null
            // instead of an empty ImageData.
            if (height == 0 || width == 0 || (data == null && memoryAddress == null)) return null;
            Apps.Data.ImageData im = new Apps.Data.ImageData();
            // The extra settings are optional; any exception is swallowed and the image is still
            // returned without the remaining extras.
            try
            {
                im.NeedConvertColor = (int)GetValueByType("NeedConvertColor", 0, typeof(int)) == 1;
                im.PixelInfoLabel = (string)GetValueByType("PixelInfoLabel", 0, typeof(string));
                this.FeaturesDic.TryGetValue(PixelInfoValueStrCode, out f);
                if (f != null)
                {
                    int index = this.FeaturesStoreIndexDic[f.GetHashCode()];
                    var valueArray = ValueStore[index] as Array;

                    int length = valueArray?.Length ?? 0;
                    // The number of pairs comes from the PixelInfoValue array; when PixelInfo is
                    // shorter, GetValueByType falls back to its element 0 for the missing indexes.
                    for (int i = 0; i < length; i++)
                    {
                        im.PixelExtraInfo.Add((string)GetValueByType("PixelInfoValue", i, typeof(string)), (string)GetValueByType("PixelInfo", i, typeof(string)));
                    }
                }
            }
            catch
            {

            }
            im.ImageBuffer = data;
            im.MemoryAddress = memoryAddress;
            im.Width = width;
            im.Height = height;
            // The raw protocol pixel-format number is mapped through
            // Apps.Data.ImageData.GetPixelFormatByProtocol.
            im.PixelFormat = Apps.Data.ImageData.GetPixelFormatByProtocol((uint)pixelFormat);
            return im;
        }
        public void InitVmIOs()
        {
            // Clearing first lets repeated calls from SetOutputFilter re-register every feature
            // without duplicate keys.
            DeinitVmIOs();
            this.Features.ToList().ForEach(p => p.InitVmIOs());
            FeaturesDic.Clear();
            this.ValueStore = new object[Features.Count];
            fixedNum = 0;
            int i = 0;
            fixedNum = 0;
            foreach (Feature feat in Features)
            {
                // Two features whose names share a hash code make Add throw ArgumentException.
                this.FeaturesDic.Add(feat.Name.GetHashCode(), feat);
                // The slot index is the table size before the add, so it runs 0, 1, 2 in step with
                // i and with Features order.
                FeaturesStoreIndexDic.Add(feat.GetHashCode(), FeaturesStoreIndexDic.Count);
                if (feat.isFixedValue)
                {
                    // A fixed value is stored as a one-element string array, so GetValueByType
                    // reads it the same way as a reported array.
                    this.ValueStore[i] = new string[] { feat.ValueA };
                    fixedNum++;
                }
                i++;
            }

            //拿ProID
            if (this.Owner is VM.Core.VmModule vmModel)
            {
                // The owning procedure is the owner itself when the owner is a procedure,
                // otherwise the owner's Root; any other root leaves ownerProID unchanged.
                VM.Core.VmProcedure pRoot = (Owner is VM.Core.VmProcedure ? vmModel : vmModel.Root) as VM.Core.VmProcedure;
                if (pRoot != null)
                {
                    ownerProID = pRoot.ID;
                    if (!procedureSendExecuteCount.ContainsKey(pRoot.ID))
                    {
                        procedureSendExecuteCount.TryAdd(pRoot.ID, 0);
                    }
                    // Seeding with the procedure's current count makes GetDataSendFinishState
                    // treat older counts as already finished.
                    procedureSendExecuteCount[pRoot.ID] = pRoot.ExecuteCount;
                }
            }
            // Raised directly with null arguments, not through the refresher queue.
            this.OnValueChanged(null);

        }

        private void DeinitVmIOs()
        {
            this.FeaturesDic.Clear();
            FeaturesStoreIndexDic.Clear();
        }

        private object FillValueList(string typeName, int maxLenth, Dictionary<string, string> customConfig = null)
        {
            if (typeName == null) return null;
            // For text, the number of shapes is the length of the Content array; example: a
            // Content array of 3 strings gives 3 Text shapes even when maxLenth is 5.
            if (typeName == "text" && ValueStore != null) //text需查看内容特征的长度，与原解析通信的长度有出入
            {
                // Without a Content feature, IndexOf(null) gives -1 and maxLenth stays unchanged.
                int index = Features.IndexOf(Features.FirstOrDefault(p => p.Name == "Content"));
                if (index >= 0 && index < ValueStore.Length)
                {
                    maxLenth = (ValueStore.GetValue(index) as Array)?.Length ?? 0;
                }
            }
            List<object> list = new List<object>();
            for (int j = 0; j < maxLenth; j++)
            {
                // Unknown type names give null shapes, so the list then holds maxLenth null
                // entries.
                list.Add(GetShapeValue(typeName, j, customConfig));
            }
            return list;
        }

        private object GetShapeValue(string shapeType, int index, Dictionary<string, string> customConfig = null)
        {
            // The shape is created from the type name, then filled with the common properties,
            // then with the type-specific ones, all read at the same element index.
            Shape s = GetShape(shapeType);
            SetBaseProperty(index, s, customConfig);
            SetShapeProperty(index, s, shapeType);
            return s;

        }

        private void SetShapeProperty(int index, Shape shape, string shapeType)
        {
            if (shape == null) return;
            // Lowercasing lets mixed-case type names such as "LineAngle" match the cases below.
            shapeType = shapeType.ToLower();
            switch (shapeType)
            {
                case "circle":
                    // Each cast with as relies on GetShape having created the matching class for
                    // the same type name.
                    Circle circle = shape as Circle;
                    circle.MajorRadius = (float)GetValueByType("MajorRadius", index, typeof(float));
                    circle.MinorRadius = (float)GetValueByType("MinorRadius", index, typeof(float));
                    break;
                case "annularsector":
                    AnnularSector ann = shape as AnnularSector;
                    ann.OuterRadius = (float)GetValueByType("OuterRadius", index, typeof(float));
                    ann.InnerRadius = (float)GetValueByType("InnerRadius", index, typeof(float));
                    ann.StartAngle = (float)GetValueByType("StartAngle", index, typeof(float));
                    ann.AngleRange = (float)GetValueByType("AngleRange", index, typeof(float));
                    break;
                case "text":
                    Apps.Data.ShapeDefine.Text text = shape as Apps.Data.ShapeDefine.Text;
                    text.Content = (string)GetValueByType("Content", index, typeof(string));
                    text.PositionX = (float)GetValueByType("PositionX", index, typeof(float));
                    text.PositionY = (float)GetValueByType("PositionY", index, typeof(float));
                    text.FontSize = (int)GetValueByType("FontSize", index, typeof(int));
                    text.Width = (float)GetValueByType("Width", index, typeof(float));
                    text.Height = (float)GetValueByType("Height", index, typeof(float));
                    break;
                case "datarecord":
                    DataRecord dr = shape as DataRecord;
                    dr.Content = (string)GetValueByType("Content", index, typeof(string));
                    break;
                case "datalist":
                    DataList dist = shape as DataList;
                    dist.Colume = (object[])GetValueByType("Colume", index, typeof(object[]));
                    break;
                case "rect":
                    Rect rect = shape as Rect;
                    rect.Width = (float)GetValueByType("Width", index, typeof(float));
                    rect.Height = (float)GetValueByType("Height", index, typeof(float));
                    rect.Angle = (float)GetValueByType("Angle", index, typeof(float));
                    rect.SkewAngleX = (float)GetValueByType("SkewAngleX", index, typeof(float));
                    break;
                case "simplerect":
                    SimpleRect simrect = shape as SimpleRect;
                    simrect.Width = (float)GetValueByType("Width", index, typeof(float));
                    simrect.Height = (float)GetValueByType("Height", index, typeof(float));
                    simrect.Angle = (float)GetValueByType("Angle", index, typeof(float));

                    break;
                case "line":
                    Line line = shape as Line;
                    line.StartLineX = (float)GetValueByType("StartLineX", index, typeof(float));
                    line.StartLineY = (float)GetValueByType("StartLineY", index, typeof(float));
                    line.EndLineX = (float)GetValueByType("EndLineX", index, typeof(float));
                    line.EndLineY = (float)GetValueByType("EndLineY", index, typeof(float));
                    line.IsThroughLine = (bool)GetValueByType("IsThroughLine", index, typeof(bool));
                    break;
                // Types with an empty case get only the base properties set in SetBaseProperty.
                case "point":
                    break;
                case "outlinepoint":
                    Outlinepoint outp = shape as Outlinepoint;
                    outp.OutLineInfo = (ImvsSdkDefine.IMVS_MODULE_CHUNK_VALUE_EX_Data)GetValueByType("OutLineInfo", index, typeof(ImvsSdkDefine.IMVS_MODULE_CHUNK_VALUE_EX_Data));
                    break;
                case "coordinate":
                    Coordinate coor = shape as Coordinate;
                    coor.CoorDXVecX = (float)GetValueByType("CoorDXVecX", index, typeof(float));
                    coor.CoorDXVecY = (float)GetValueByType("CoorDXVecY", index, typeof(float));
                    coor.CoorDYVecX = (float)GetValueByType("CoorDYVecX", index, typeof(float));
                    coor.CoorDYVecY = (float)GetValueByType("CoorDYVecY", index, typeof(float));
                    break;
                case "micropoint":
                    break;
                case "pointset":
                    break;
                case "polygon":
                    Polygon pol = shape as Polygon;
                    pol.PointNum = (int)GetValueByType("PointNum", index, typeof(int));
                    pol.PointXArray = (Array)GetValueByType("PointXArray", index, typeof(Array));
                    pol.PointYArray = (Array)GetValueByType("PointYArray", index, typeof(Array));
                    break;
                case "polyline":
                    break;
                case "datachart":
                    Datachart datac = shape as Datachart;
                    datac.VerticalAxis = (float)GetValueByType("VerticalAxis", index, typeof(float));
                    break;
                case "hsilist":
                    HsiList hsil = shape as HsiList;
                    hsil.ModelHData = (float)GetValueByType("ModelHData", index, typeof(float));
                    hsil.ModelSData = (float)GetValueByType("ModelSData", index, typeof(float));
                    hsil.ModelIData = (float)GetValueByType("ModelIData", index, typeof(float));
                    hsil.SampleHData = (float)GetValueByType("SampleHData", index, typeof(float));
                    hsil.SampleSData = (float)GetValueByType("SampleSData", index, typeof(float));
                    hsil.SampleIData = (float)GetValueByType("SampleIData", index, typeof(float));
                    break;
                case "path":
                    break;
                case "arc":
                    Apps.Data.ShapeDefine.Arc arc = shape as Apps.Data.ShapeDefine.Arc;
                    arc.MajorRadius = (float)GetValueByType("MajorRadius", index, typeof(float));
                    arc.MinorRadius = (float)GetValueByType("MinorRadius", index, typeof(float));
                    arc.Angle = (float)GetValueByType("Angle", index, typeof(float));
                    arc.StartAngle = (float)GetValueByType("StartAngle", index, typeof(float));
                    arc.EndAngle = (float)GetValueByType("EndAngle", index, typeof(float));
                    break;
                case "imagetitle":
                    ImageTitle imgt = shape as ImageTitle;
                    imgt.Content = (string)GetValueByType("Content", index, typeof(string));
                    break;
                case "lineangle":
                    LineAngle la = shape as LineAngle;
                    la.StartLine1X = (float)GetValueByType("StartLine1X", index, typeof(float));
                    la.StartLine1Y = (float)GetValueByType("StartLine1Y", index, typeof(float));
                    la.EndLine1X = (float)GetValueByType("EndLine1X", index, typeof(float));
                    la.EndLine1Y = (float)GetValueByType("EndLine1Y", index, typeof(float));
                    la.IntersectionX = (float)GetValueByType("IntersectionX", index, typeof(float));
                    la.IntersectionY = (float)GetValueByType("IntersectionY", index, typeof(float));
                    la.StartLine2X = (float)GetValueByType("StartLine2X", index, typeof(float));
                    la.StartLine2Y = (float)GetValueByType("StartLine2Y", index, typeof(float));
                    la.EndLine2X = (float)GetValueByType("EndLine2X", index, typeof(float));
                    la.EndLine2Y = (float)GetValueByType("EndLine2Y", index, typeof(float));
                    la.Angle = (float)GetValueByType("Angle", index, typeof(float));
                    break;
                case "ellipse":
                    Ellipse ell = shape as Ellipse;
                    ell.MajorRadius = (float)GetValueByType("MajorRadius", index, typeof(float));
                    ell.MinorRadius = (float)GetValueByType("MinorRadius", index, typeof(float));
                    ell.Angle = (float)GetValueByType("Angle", index, typeof(float));
                    break;

            }

        }
        static private Shape GetShape(string shapeType)
        {
            // Lowercased so the same names as SetShapeProperty match; any other name returns null,
            // which both property setters then ignore.
            shapeType = shapeType.ToLower();
            switch (shapeType)
            {
                case "circle":
                    return new Circle();
                case "annularsector":
                    return new AnnularSector();
                case "text":
                    return new Apps.Data.ShapeDefine.Text();
                case "datarecord":
                    return new DataRecord();
                case "datalist":
                    return new DataList();
                case "rect":
                    return new Rect();
                case "simplerect":
                    return new SimpleRect();
                case "line":
                    return new Line();
                case "point":
                    return new Apps.Data.ShapeDefine.Point();
                case "outlinepoint":
                    return new Outlinepoint();
                case "coordinate":
                    return new Coordinate();
                case "micropoint":
                    return new MicroPoint();
                case "pointset":
                    return new PointSet();
                case "polygon":
                    return new Polygon();
                case "polyline":
                    return new Polyline();
                case "datachart":
                    return new Datachart();
                case "hsilist":
                    return new HsiList();
                case "path":
                    return new Path();
                case "arc":
                    return new Apps.Data.ShapeDefine.Arc();
                case "imagetitle":
                    return new ImageTitle();
                case "lineangle":
                    return new LineAngle();
                case "ellipse":
                    return new Ellipse();
                default:
                    return null;
            }

        }
        private object GetShapeValue(Type shapeType, int index, Dictionary<string, string> customConfig = null)
        {


            // Fills every public instance field declared directly on the type from the feature of
            // the same name at the given index; inherited fields are left untouched.
            object shape = ActivatorWrap.CreateInstance(shapeType);
            SetBaseProperty(index, shape as Shape, customConfig);
            foreach (FieldInfo fi in shape?.GetType().GetFields(BindingFlags.Public | BindingFlags.Instance | BindingFlags.DeclaredOnly))
            {
                string name = fi.Name;
                Type t = fi.FieldType;

                fi.SetValue(shape, GetValueByType(fi.Name, index, fi.FieldType));

            }
            return shape;
        }


        private void SetBaseProperty(int index, Shape shape, Dictionary<string, string> customConfig = null)
        {
            if (shape == null) return;

            // Each property is read at the same element index; when a feature array holds a single
            // value, that value applies to every shape.
            shape.Tips = (string)GetValueByType("Tips", index, typeof(string));
            shape.CenterX = (float)GetValueByType("CenterX", index, typeof(float));
            shape.CenterY = (float)GetValueByType("CenterY", index, typeof(float));

            shape.HighLightIndex = GetStringFromStruct(GetValueByType("HighLightIndex", index, typeof(string)));
            // Opacity and stroke thickness come from this item's own settings, not from feature
            // values.
            shape.Opacity = opacityA;
            shape.FillColor = (string)GetValueByType("FillColor", index, typeof(string));
            shape.StrokeThickness = StrokeThickness;
            if (shape is Outlinepoint)
            {
                // Outline points carry both colours and choose between them themselves.
                shape.Color = okcolor;
                var outLinePoint = shape as Outlinepoint;
                outLinePoint.NgColorA = ngcolor;
            }
            else
            {
                // A Status value of 0 selects ngcolor and any other value selects okcolor; a
                // missing Status gives its default value, 0, and so ngcolor. Filled shapes copy
                // that colour into FillColor.
                shape.Color = (int)GetValueByType("Status", index, typeof(int)) == 0 ? ngcolor : okcolor;
                if (IsFill)
                {
                    shape.FillColor = shape.Color;
                }
            }
        }

        /// <summary>
        /// 把自定义的属性值替换原属性值
        /// </summary>
        /// <param name="customConfig"></param>
        /// <param name="propertyName"></param>
        /// <returns></returns>
        private object SetCustomPropertyValueByName(Dictionary<string, string> customConfig, string propertyName)
        {
            // Looks up a public property by name on the runtime type; a name with no such property
            // throws ArgumentException.
            PropertyInfo pi = base.GetType().GetProperties().FirstOrDefault(p => p.Name == propertyName);
            if (pi != null)
            {
                if (customConfig != null && customConfig.Keys.Contains(propertyName))
                {
                    TypeConverter tc = TypeDescriptor.GetConverter(pi.PropertyType);
                    if (tc.CanConvertFrom(typeof(string)))
                    {
                        // Invariant-culture conversion means "0.5" becomes 0.5 for a float
                        // property whatever the current culture; when the type cannot convert from
                        // string, the current property value is returned instead.
                        object obj = tc.ConvertFromInvariantString(customConfig[propertyName]);
                        return obj;
                    }
                }
                return pi.GetValue(this);
            }
            else
            {
                throw new ArgumentException("SetCustomPropertyValueByName");
            }

        }


        //辅助方法，返回对应Feature值

        /// <summary>
        /// 返回可根据转换器转换的值
        /// </summary>
        /// <param name="featureName"></param>
        /// <param name="index"></param>
        /// <param name="type"></param>
        /// <returns></returns>
        private object GetValueByType(string featureName, int index, Type type)
        {
            // Resolves a feature by name to its slot and returns one element converted to the
            // requested type. Example: with Width holding one value, index 3 falls back to element
            // 0. Features of type "Array" return the whole stored array. A missing feature, null
            // element or exception gives GetDefaultValue(type), and exceptions are also logged.
            if (featureName == null) return null;
            try
            {
                if (FeaturesDic.TryGetValue(featureName.GetHashCode(), out Feature f))
                {
                    int i = FeaturesStoreIndexDic[f.GetHashCode()];
                    Array ilist = ValueStore[i] as Array;
                    if (f.Type == "Array")
                    {
                        return ilist;
                    }
                    int length = ilist?.Length ?? 0;
                    index = index < length ? index : 0;

                    object o = ilist?.GetValue(index);
                    // String structs are unwrapped to their text before the type comparison, so
                    // they can be converted like plain strings.
                    if (o is ImvsSdkDefine.IMVS_MODULE_STRING_VALUE_EX str)
                    {
                        o = str.strValue;
                    }

                    if (o != null)
                    {
                        // Only an exact type match skips conversion; a double read as float goes
                        // through ConvertValue.
                        if (o.GetType() != type)
                            return ConvertValue(o, type);
                        return o;
                    }
                }
                return GetDefaultValue(type);
            }
            catch (Exception ex)
            {
                var error = string.Format("异常信息：{0}", ex.Message);
                Apps.Log.LogHelper.Error(error);
                error = string.Format("堆栈信息：{0}", ex.StackTrace);
                Apps.Log.LogHelper.Error(error);
                return GetDefaultValue(type);
            }

        }
        #region  得到结果内容
        public object GetRecordContent(ImvsSdkDefine.IMVS_MODULE_RESULT_INFO_LIST_EX_Data result)   //返回结果窗体的结果存入contri
        {
            // Any status other than succeeded or stopped yields a localised text with status 0,
            // the error code and its error info, instead of content.
            if (result.nStatus != (uint)VmTaskStatus.SUCCEEDED
                && result.nStatus != (uint)VmTaskStatus.STOPPED)
            {
                return string.Format("{0}:0 ", Localization.AppLocalizationService.GetLang("ModuStatus")) +
                string.Format("{0}:{1:X000} ", Localization.AppLocalizationService.GetLang("ErrorCode"), result.nErrorCode) +
                string.Format("{0}:{1}", Localization.AppLocalizationService.GetLang("ErrorInfo"), ErrorCode.ErrorCodeInfo.GetErrorInfo((int)result.nErrorCode));
            }
            Feature feature = FeaturesB.FirstOrDefault(p => p.NameA == "Content") as Feature;
            if (feature != null && feature.MappingArray != null)
            {
                int length = feature.MappingArray.Length;
                var v = new object[length];
                for (int i = 0; i < length; i++)
                {
                    // The name check on the next step discards the default value FirstOrDefault
                    // yields when no result item has the mapped name.
                    ImvsSdkDefine.IMVS_MODULE_RESULT_INFO_EX_Data vi = result.pInfo.FirstOrDefault(p => p.strParamName == feature.MappingArray[i]);
                    if (vi.strParamName == feature.MappingArray[i])
                    {
                        v[i] = ModuleManager.GetValueFromServer(vi);
                    }
                }
                // At least one mapped value must be found; otherwise the result is a single empty
                // string.
                if (v.Count(p => p != null) > 0)
                {
                    return feature.GetValue(v);
                }
            }
            return new string[] { "" };
        }

        #endregion


        public List<VM.Core.VmIO> GetAllTopMappingIO()
        {
            List<VM.Core.VmIO> ios = new List<VM.Core.VmIO>();
            foreach (var p in FeaturesB)
            {
                ios.AddRange(p.vmIOs);
            }
            ios = ios.Distinct().ToList();

            bool replaced = true;
            while (replaced)
            {
                replaced = false;
                // Each pass replaces one IO whose parent is also listed, then rescans from the
                // start until no replacement happens.
                for (int i = 0; i < ios.Count; i++)
                {
                    if (ios.Any(p => ios[i].Parent == p))
                    {
                        ios[i] = ios[i].Parent as VM.Core.VmIO;
                        replaced = true;
                        break;
                    }
                }
            }
            ios = ios.Distinct().ToList();

            while (true)
            {
                bool isDone = false;
                ios = ios.Distinct().ToList();
                var m = ios.GroupBy(p => p.Parent);
                m.ToList().ForEach(p =>
                {
                    if (p.Key is VM.Core.VmIO parent)
                    {
                        // A parent replaces its children only when every one of its children is in
                        // the list; the loop repeats until no group collapses.
                        if (parent.Children.Count == p.Count())
                        {
                            foreach (var chd in p)
                            {
                                ios[ios.IndexOf(chd)] = parent;
                            }
                            isDone = true;
                        }
                    }
                });
                if (!isDone)
                {
                    break;
                }
            }
            ios = ios.Distinct().ToList();
            return ios;
        }

        public VMControls.Interface.IVmIO GetDirectMappingIO()
        {
            List<IVmIO> ios = new List<IVmIO>();
            foreach (var p in FeaturesB)
            {
                if (p.MappingArray == null)
                {
                    continue;
                }
                if (p.MappingArray.Length == 1)
                {
                    VM.Core.VmIO io = p.GetOutputFilter(Owner, p.MappingArray[0]);
                    string type = null;
                    switch (Type)
                    {
                        case "pixelinfoimage":
                            type = "PIXELIMAGE";
                            break;
                        case "image":
                            type = "IMAGE";
                            break;
                        default:
                            break;
                    }
                    VMControls.Interface.IVmIO parent;
                    if (io != null && (parent = GetParentIOByType(io, type)) != null && !ios.Contains(parent))
                    {
                        ios.Add(parent);
                    }
                }
            }
            return ios.Count > 0 ? GetTopItem(ios) : null;
        }

        /// <summary>
        /// 获取指定的IO：Label，IMAGE
        /// </summary>
        /// <param name="io">VmIO</param>
        /// <param name="type">Label，IMAGE</param>
        /// <returns></returns>
        private IVmIO GetParentIOByType(IVmIO io, string type = null)
        {
            // The walk always moves up at least one level when a parent exists; without a matching
            // ancestor it ends at the topmost IVmIO.
            if (io == null)
            {
                return null;
            }
            while (io.Parent is IVmIO)
            {
                io = io.Parent as IVmIO;
                if (type != null && io.TypeName == type)
                {
                    break;
                }
            }
            return io;
        }
        private IVmIO GetTopItem(List<IVmIO> ios)
        {
            // Single forward pass: topIO moves to an item only when that item is the current
            // topIO's parent at the moment it is visited.
            IVmIO topIO = ios[0];
            if (ios.Count > 1)
            {
                for (int i = 1; i < ios.Count; i++)
                {
                    if (topIO.Parent == ios[i])
                    {
                        topIO = ios[i];
                    }
                }
            }
            return topIO;

        }

        public IVmIO GetMappingIO()
        {
            List<IVmIO> ios = new List<IVmIO>();
            foreach (var p in FeaturesB)
            {
                if (p.MappingArray == null)
                {
                    continue;
                }
                if (p.MappingArray.Length == 1)
                {
                    VM.Core.VmIO io = p.GetOutputFilter(Owner, p.MappingArray[0]);
                    if (io != null && io.IsOutput == false && io.RelateIO != null)
                    {
                        io = io.RelateIO;
                    }
                    IVmIO parent;
                    if (io != null && (parent = io.Parent as IVmIO) != null && !ios.Contains(parent))
                    {
                        ios.Add(parent);
                    }
                }
            }
            return ios.Count > 0 ? GetTopItem(ios) : null;
        }


        //返回所有mapping的Module
        private List<VMControls.Interface.IVmModule> GetMappingModules()
        {

            // Each distinct mapped IO contributes its Root, and duplicate roots are removed.
            List<VM.Core.VmIO> ios = new List<VM.Core.VmIO>();
            foreach (var p in FeaturesB)
            {
                ios.AddRange(p.vmIOs);

            }
            ios = ios.Distinct().ToList();

            var modules = ios.Select<VM.Core.VmIO, VMControls.Interface.IVmModule>(p => p.Root).Distinct().ToList();
            return modules;
        }

        /// <summary>
        /// 根据名字返回Feature
        /// </summary>
        /// <param name="name"></param>
        /// <returns></returns>
        public Feature GetFeatureByName(string name)
        {
            try
            {
                if (Features != null && Features.Count > 0)
                {
                    return Features.FirstOrDefault(P => P.Name.Equals(name)) as Feature;
                }
            }
            catch { }
            return null;
        }

        public override string ToString()
        {
            // Returns the same text as FullName.
            return FullName;
        }
    }

}
