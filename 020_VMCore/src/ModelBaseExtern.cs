/*
 * Extension for ModelBase that writes a backing field and raises OnPropertyChanged only when
 * object.Equals reports a different value. It returns whether the value changed.
 */
using System;

namespace VM.Core
{
    public static class ModelBaseExtern
    {
        /// <summary>
        /// 设置模型属性
        /// </summary>
        public static bool SetProperty<T>(this ModelBase modelBasem, ref T storage, T value, [System.Runtime.CompilerServices.CallerMemberName] string propertyName = null)
        {
            //判空处理
            if (object.Equals(storage, value)) return false;
            storage = value;
            // When no name is passed, the compiler fills propertyName with the calling member's
            // name.
            modelBasem.OnPropertyChanged(propertyName);
            return true;
        }
    }
}
