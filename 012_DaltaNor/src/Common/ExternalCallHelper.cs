/*
 * Moves data between managed arrays or structures and unmanaged memory for native calls, and makes
 * deep copies of object graphs. Each kind of pointer has its own release: blocks from AllocHGlobal
 * go to FreeBytesIntPtr, pinned arrays go to FreeGCHandle, and StructureToPtr results go to
 * Marshal.FreeCoTaskMem. The struct-to-bytes and bytes-to-struct methods pass data through a
 * temporary HGlobal block that their finally clause frees. They rethrow any failure as a plain
 * Exception that carries only the message. The two deep-copy methods work on their own, one by
 * walking fields with reflection and one through binary serialization.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;
using System.Reflection;

namespace DaltaNor.Common
{
    /// <summary>
    /// 一些辅助方法
    /// </summary>
    public static class ExternalCallHelper
    {
        /// <summary>
        /// 获得指针
        /// </summary>
        public static IntPtr Bytes2IntPtr(byte[] bytes, out GCHandle hObject)
        {
            // Pinning stops the garbage collector from moving the array, so the returned address
            // stays valid until the caller passes hObject to FreeGCHandle. No copy is made, so
            // native writes through the pointer land directly in bytes.
            hObject = GCHandle.Alloc(bytes, GCHandleType.Pinned);
            return hObject.AddrOfPinnedObject();
        }

        /// <summary>
        /// 释放 hObject
        /// </summary>
        /// <param name="hObject"></param>
        public static void FreeGCHandle(GCHandle hObject)
        {
            // A handle that was never allocated, such as default(GCHandle), fails this test, so
            // the call does nothing instead of throwing.
            if (hObject.IsAllocated)
            {
                hObject.Free();
            }
        }
#region 方法
        /// <summary>
        /// Process DLL内存分配
        /// </summary>
        /// <param name="source"></param>
        /// <returns></returns>
       public static IntPtr ArrayToIntptr(Byte[] source)
       {
           // A null array maps to IntPtr.Zero so native code can receive a null pointer. Any other
           // array is copied into a new HGlobal block that the caller must release with
           // FreeBytesIntPtr.
           if (null == source)
           {
               return IntPtr.Zero;
           }

           byte[] temp = source;
           IntPtr ptr = Marshal.AllocHGlobal(temp.Length);
           Marshal.Copy(temp, 0, ptr, temp.Length);
           return ptr;
       }
       public static IntPtr Object2IntPtr(object obj)
       {
           GCHandle gch = GCHandle.Alloc(obj, GCHandleType.Pinned);
           IntPtr ptr = gch.AddrOfPinnedObject();
           if (gch.IsAllocated)
           {
               gch.Free();
           }
           return ptr;

       }

       public static byte[] IntPtr2Bytes(IntPtr ptr, int size)
       {
           // Returns null rather than an empty array when the pointer is null or size is 0.
           // Otherwise size bytes are copied, so the block must hold at least that many.
           if (IntPtr.Zero == ptr || size == 0)
           {
               return null;
           }
           byte[] Bytes = new byte[size];
           Marshal.Copy(ptr, Bytes, 0, size);
           return Bytes;
       }
       /// <summary>
       /// Bytes转ptr
       /// </summary>
       /// <param name="bytes"></param>
       /// <returns></returns>
       public static IntPtr Bytes2IntPtr(byte[] bytes)
       {
           // Unlike ArrayToIntptr there is no null check here, so a null array throws at
           // bytes.Length. The block must be released with FreeBytesIntPtr.
           IntPtr ptr = Marshal.AllocHGlobal(bytes.Length);
           Marshal.Copy(bytes, 0, ptr, bytes.Length);
           return ptr;
       }

       /// <summary>
       /// 释放非托管内存分配出来的指针
       /// </summary>
       /// <param name="ptr"></param>
       public static void FreeBytesIntPtr(IntPtr ptr)
       {
           // Only for blocks from AllocHGlobal, such as those returned by ArrayToIntptr,
           // Bytes2IntPtr and StringToPtr. Blocks from StructureToPtr come from the CoTaskMem
           // allocator instead.
           Marshal.FreeHGlobal(ptr);           
       }

       public static T[] IntPtr2Ts<T>(IntPtr ptr, int size)
       {
           // size counts elements, not bytes: for float with size 4, sixteen bytes are read from
           // ptr.
           if (size == 0 || ptr == IntPtr.Zero)
           {
               return null;
           }
           T[] ts = new T[size];
           try
           {
               // Only int, byte and float arrays are filled; for any other T the method returns
               // null without reading memory.
               if (ts is int[])
               {
                   int[] tempts = ts as int[];
                   Marshal.Copy(ptr, tempts, 0, size);
               }
               else if (ts is byte[])
               {
                   byte[] tempts = ts as byte[];
                   Marshal.Copy(ptr, tempts, 0, size);
               }
               else if (ts is float[])
               {
                   float[] tempts = ts as float[];
                   Marshal.Copy(ptr, tempts, 0, size);
               }
               else
               {
                   return null;
               }

               return ts;
           }
           catch
           {
               return ts;
           }
       }

       public static void PtrToStructure<T>(IntPtr ptr, ref T structure)
       {
           // The block is freed with FreeHGlobal right after it is read, so ptr must come from
           // AllocHGlobal and must not be used again. Use PtrToStructureWithoutFree when the
           // caller or native code still owns the block.
           structure = (T)Marshal.PtrToStructure(ptr, typeof(T));
           Marshal.FreeHGlobal(ptr);
       }

       public static void PtrToStructureWithoutFree<T>(IntPtr ptr, ref T structure)
       {
           structure = (T)Marshal.PtrToStructure(ptr, typeof(T));
       }


       public static void StructureToPtr(object structure, ref IntPtr ptr)
       {
           // Any pointer already in ptr is overwritten without being released. The new block is
           // sized by Marshal.SizeOf and belongs to the caller, who frees it with
           // Marshal.FreeCoTaskMem.
           ptr = Marshal.AllocCoTaskMem(Marshal.SizeOf(structure));
           // The block is fresh, so there is no earlier structure in it to destroy.
           Marshal.StructureToPtr(structure, ptr, false);
       }

       /// <summary>
       /// 结构体转对应的指针对像
       /// </summary>
       /// <param name="structure"></param>
       /// <returns></returns>
       public static IntPtr StructureToPtr(object structure)
       {
           // As with the ref overload, the caller owns the returned CoTaskMem block.
           IntPtr ptr = Marshal.AllocCoTaskMem(Marshal.SizeOf(structure));
           Marshal.StructureToPtr(structure, ptr, false);
           return ptr;
       }

       /// <summary>
       /// 指定大小结构体转BYTE数组
       /// </summary>
       /// <param name="structObj">要转换的结构体</param>
       /// <param name="size">结构体大小</param>
       /// <returns>转换后的BYTE数组</returns>
       public static byte[] StructToBytes(object structObj, int size)
       {
           // size must be at least the marshaled size of structObj, because StructureToPtr writes
           // the whole layout into this block; the returned array has exactly size bytes.
           IntPtr structPtr = Marshal.AllocHGlobal(size);
           try
           {
               //将结构体拷到分配好的内存空间
               Marshal.StructureToPtr(structObj, structPtr, false);
               //创建byte数组
               byte[] bytes = new byte[size];
               //复制到byte数组
               Marshal.Copy(structPtr, bytes, 0, size);
               return bytes;
           }
           catch (Exception ex)
           {
               throw new Exception("Error in StructToBytes ! " + ex.Message);
           }
           finally
           {
               Marshal.FreeHGlobal(structPtr);
           }
       }
       /// <summary>
       /// 结构体转字节数组
       /// </summary>
       /// <param name="structObj"></param>
       /// <returns></returns>
       public static byte[] StructToBytes(object structObj)
       {
           //得到结构体的大小
           int size = Marshal.SizeOf(structObj);
           // The block is sized by Marshal.SizeOf, so the array length equals the marshaled
           // layout, including any inline ByValArray fields.
           IntPtr structPtr = Marshal.AllocHGlobal(size);
           try
           {
               //将结构体拷到分配好的内存空间
               Marshal.StructureToPtr(structObj, structPtr, false);
               //创建byte数组
               byte[] bytes = new byte[size];
               //复制到byte数组
               Marshal.Copy(structPtr, bytes, 0, size);
               return bytes;
           }
           catch (Exception ex)
           {
               throw new Exception("Error in StructToBytes ! " + ex.Message);
           }
           finally
           {
               Marshal.FreeHGlobal(structPtr);
           }
       }

       /// <summary>
       /// 多个结构体转BYTE数组
       /// </summary>
       /// <param name="structObjs">要转换的结构体</param>
       /// <returns>转换后的BYTE数组</returns>
       public static byte[] StructsToBytes<T>(IList<T> structObjs)
       {
           //得到结构体的个数
           int num = structObjs.Count;
           //得到结构体的大小
           int size = Marshal.SizeOf(structObjs[0]);
           //创建IntPtr
           IntPtr structPtr = Marshal.AllocHGlobal(size);
           //创建byte数组
           byte[] bytes = new byte[size * num];
           // One scratch block, sized from the first element, is reused for every element, and
           // element i lands at offset i * size. For example, three 8-byte structures give a
           // 24-byte array with the last one at offset 16. An empty list throws at structObjs[0]
           // before the try, so that exception is not wrapped.
           try
           {
               for (int i = 0; i < num; i++)
               {
                   //将结构体拷到分配好的内存空间
                   Marshal.StructureToPtr(structObjs[i], structPtr, false);
                   //复制到byte数组
                   Marshal.Copy(structPtr, bytes, i * size, size);
               }
               //返回byte数组
               return bytes;
           }
           catch (Exception ex)
           {
               throw new Exception("Error in StructToBytes ! " + ex.Message);
           }
           finally
           {
               Marshal.FreeHGlobal(structPtr);
           }

       }
       /// <summary>
       /// 字节数组转结构体
       /// </summary>
       /// <param name="bytes"></param>
       /// <param name="startIndex"></param>
       /// <param name="length"></param>
       /// <returns></returns>
       public static T BytesToStruct<T>(byte[] bytes, int startIndex, int length)
       {
           // A null or empty array gives default(T) instead of an exception. Otherwise length
           // bytes from startIndex are staged, so startIndex + length must stay within bytes, and
           // length should match the marshaled size of T.
           if (bytes == null)
           {
               return default(T);
           }
           if (bytes.Length == 0)
           {
               return default(T);
           }
           //创建IntPtr
           IntPtr structPtr = Marshal.AllocHGlobal(length);
           try
           {
               //将byte数组拷到分配好的内存空间
               Marshal.Copy(bytes, startIndex, structPtr, length);
               //返回结构体
               return (T)Marshal.PtrToStructure(structPtr, typeof(T));
           }
           catch (Exception ex)
           {
               throw new Exception("Error in BytesToStruct ! " + ex.Message);
           }
           finally
           {
               Marshal.FreeHGlobal(structPtr);
           }
       }

       /// <summary>
       /// 字节数组转多结构体
       /// </summary>
       /// <typeparam name="T"></typeparam>
       /// <param name="bytes"></param>
       /// <returns></returns>
       public static List<T> BytesToStructs<T>(byte[] bytes) where T : struct
       {

           // Returns null, not an empty list, for null or empty input.
           if (bytes == null)
           {
               return null;
           }

           if (bytes.Length == 0)
           {
               return null;
           }

           IntPtr structPtr = Marshal.AllocHGlobal(bytes.Length);
           List<T> TList = new List<T>();
           int sizeOfT = Marshal.SizeOf(new T());
           // Only whole structures are read: with 10 bytes and a 4-byte T, two are returned and
           // the last two bytes are ignored.
           int granTeam = bytes.Length / sizeOfT;
           try
           {
               for (int i = 0; i < granTeam; i++)
               {
                   //将byte数组拷到分配好的内存空间
                   Marshal.Copy(bytes, i * sizeOfT, structPtr, sizeOfT);
                   //返回结构体
                   TList.Add((T)Marshal.PtrToStructure(structPtr, typeof(T)));
               }
               return TList;
           }
           catch (Exception ex)
           {
               throw new Exception("Error in BytesToStruct ! " + ex.Message);
           }
           finally
           {
               Marshal.FreeHGlobal(structPtr);
           }
       }

       /// <summary>   
       /// 将非托管内存块封送到新分配的指定类型的托管对象。   
       /// </summary>   
       /// <typeparam name="T">要将非托管内存块封送到的对象的类型。这必须是一个值类型或非 ANSI 类。</typeparam>   
       /// <param name="pt">指向非托管内存块的指针。调用方必须确保此内存块包含一个与 T 兼容的布局。</param>   
       /// <param name="lenth">pt指向结构的个数</param>   
       /// <returns>已封送到新分配的类型为 T 的托管对象中的、包含来自 pt 的数据的对象。这可以是空引用。</returns>   
       public static T[] PtrToStructurs<T>(IntPtr pt, int lenth)
       {
           // lenth elements are read one after another from pt, so the native block must hold
           // lenth * SizeOf(T) bytes; a lenth of 0 gives an empty array.
           T[] value = new T[lenth];//创建泛型结构体数组   
           for (int i = 0; i < lenth; i++)
           {
               // Elements are packed at SizeOf(T) strides: with a 16-byte T, element 2 starts at
               // pt + 32.
               IntPtr point = pt + i * Marshal.SizeOf(typeof(T));//因为对每个结构体来说，它在指针数组中的地址是未知的，需要自己去移动指针   
               value[i] = (T)Marshal.PtrToStructure(point, typeof(T));// 将非托管指针保存的信息复制到定义好的对象里面（value）中，该方法可以处理结构，值类型，引用类型   
           }//循环for,得到整个的结构体数组   
           return value;
       }


       public static IntPtr StringToPtr(string str)
       {
           // The string is converted to ANSI in a new HGlobal block, which the caller releases
           // with FreeBytesIntPtr.
           return Marshal.StringToHGlobalAnsi(str);

       }

       public static T[] IntPtr2Structures<T>(IntPtr pt, int lenth)
       {

           try
           {
               T[] value = new T[lenth];//创建泛型结构体数组   
               for (int i = 0; i < lenth; i++)
               {
                   IntPtr point = IntPtr.Zero;
                   // The address is computed as a 64-bit or 32-bit integer according to
                   // IntPtr.Size, so the offset is added in the process's pointer width. The
                   // elements read are the same as in PtrToStructurs, but failures are rethrown
                   // with this method's name.
                   if (8 == IntPtr.Size)
                   {
                       point = (IntPtr)((Int64)pt + i * Marshal.SizeOf(typeof(T)));//因为对每个结构体来说，它在指针数组中的地址是未知的，需要自己去移动指针   
                   }
                   else
                   {
                       point = (IntPtr)((UInt32)pt + i * Marshal.SizeOf(typeof(T)));//因为对每个结构体来说，它在指针数组中的地址是未知的，需要自己去移动指针   
                   }

                   value[i] = (T)Marshal.PtrToStructure(point, typeof(T));// 将非托管指针保存的信息复制到定义好的对象里面（value）中，该方法可以处理结构，值类型，引用类型   
               }//循环for,得到整个的结构体数组   
               return value;
           }
           catch (Exception ex)
           {
               throw new Exception("Error in IntPtr2Structures: " + ex.Message);
           }
       }


       //根据反射的深拷贝
       public static T DeepCopyByReflection<T>(T obj, ConditionalWeakTable<object, object> copies = null)
       {
           // Nulls, strings and value types are returned unchanged, so reference fields inside a
           // struct are not copied any deeper.
           if (obj == null || obj is string || obj.GetType().IsValueType)
           {
               return obj;
           }
           // Each object is copied once: a back reference gets the copy already made.
           copies = copies ?? new ConditionalWeakTable<object, object>();
           if (copies.TryGetValue(obj, out object made))
           {
               return (T)made;
           }
           // An array has no parameterless constructor: it is cloned and its items copied.
           if (obj is Array array)
           {
               Array arrayCopy = (Array)array.Clone();
               copies.Add(obj, arrayCopy);
               // Only one-dimensional arrays have their items copied. Arrays of higher rank keep
               // the shallow Clone, whose items are shared with the original.
               for (int i = 0; array.Rank == 1 && i < array.Length; i++)
               {
                   arrayCopy.SetValue(DeepCopyByReflection(array.GetValue(i), copies), i);
               }
               return (T)(object)arrayCopy;
           }
           //1. 获取对象类型
           object retval = Activator.CreateInstance(obj.GetType());
           // The copy is registered before its fields are filled, so a field that leads back to
           // obj gets this same copy instead of recursing without end. The type needs a
           // parameterless constructor, or Activator.CreateInstance throws.
           copies.Add(obj, retval);
           //2. 获取成员变量，并建立“键-值”对
           // Only instance fields are copied: static fields belong to the type, and constants
           // (such as List<T>'s default capacity) cannot be set.
           BindingFlags flag = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
           FieldInfo[] fields = obj.GetType().GetFields(flag);
           foreach (FieldInfo field in fields)
           {

               try
               {
                   // Each field value is copied with the same table. Any failure, including one
                   // from a nested object, is rethrown as a plain Exception with this method's
                   // prefix.
                   field.SetValue(retval, DeepCopyByReflection(field.GetValue(obj), copies));
               }
               catch (Exception ex)
               {

                   throw new Exception("Error in DeepCopyByReflection: " + ex.Message);
               }
           }

           return (T)retval;
       }

       //序列化方式实现深拷贝
       public static T DeepCopy<T>(T obj)
       {
           object retval = null;
           try
           {
               //序列化成流
               using (MemoryStream ms = new MemoryStream())
               {
                   BinaryFormatter bf = new BinaryFormatter();
                   // Every object in the graph must be serializable by BinaryFormatter; otherwise
                   // Serialize throws and the error is rethrown with a DeepCopy prefix.
                   bf.Serialize(ms, obj);
                   // Rewinding is needed because Deserialize reads from the current position,
                   // which is at the end of the stream after writing.
                   ms.Seek(0, SeekOrigin.Begin);
                   //反序列化成对象
                   retval = bf.Deserialize(ms);
                   ms.Close();
               }
           }
           catch (Exception ex)
           {
               throw new Exception("Error in DeepCopy: " + ex.Message);
           }
           return (T)retval;
       }
        #endregion
    }
}
