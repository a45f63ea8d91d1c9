/*
 * Queues an action to run later on the Android main thread and returns immediately.
 */
using System;
namespace LorleTro.Common.Util
{
    using Android.OS;

    public class ConcurrencyUtil
    {
        public static void RunOnMainThread(Action action)
        {
            new Handler(Looper.MainLooper).Post(action);
        }
    }
}
