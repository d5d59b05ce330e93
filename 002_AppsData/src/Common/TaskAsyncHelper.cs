/*
 * Fire-and-forget helpers that run work on the thread pool and then invoke an optional callback
 * after the await, on the caller's captured context.
 */
using System;
using System.Threading.Tasks;

namespace Apps.Data.Common
{
    public static class TaskAsyncHelper
    {
        public static async void RunAsync(Action function, Action callback = null)
        {
            Func<Task> taskFunc = () =>
            {
                return Task.Run(() =>
                {
                    // Only VmException is swallowed, and the callback still runs afterwards; other
                    // exceptions escape the async void method.
                    try
                    {
                        function();
                    }
                    catch (VM.PlatformSDKCS.VmException)
                    {

                    }
                });
            };
            await taskFunc();
            if (callback != null)
                callback();
        }


        public static async void RunAsync<TResult>(Func<TResult> function, Action<TResult> callback)
        {
            Func<Task<TResult>> taskFunc = () =>
           {
               return Task.Run(() =>
               {
                   // Unlike the Action overload, nothing is caught here, so a throwing function
                   // skips the callback.
                   return function();
               });
           };

            //自动执行完毕后
            TResult rlt = await taskFunc();
            //回调
            if (callback != null)
                callback(rlt);
        }


    }
}
