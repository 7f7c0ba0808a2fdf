/*
 * Blocks the caller for a given number of milliseconds. It runs Thread.Sleep through a delegate's
 * BeginInvoke and then waits on EndInvoke.
 */
using System;
using System.Threading;


namespace DaldaNex.BaseClass
{
    public class MyDelay
    {
        delegate void AsyncMethodCaller(int time);

        /// <summary>
        /// 延时
        /// </summary>
        /// <param name="time"></param>
        public void Delay(int time)
        {
            AsyncMethodCaller caller = new AsyncMethodCaller(AsyncDelay);
            IAsyncResult asResult = caller.BeginInvoke(time, null, null);
            // EndInvoke blocks until AsyncDelay returns, so the calling thread waits the full
            // time.
            caller.EndInvoke(asResult);
        }
        private void AsyncDelay(int time)
        {
            System.Threading.Thread.Sleep(time);
        }
        /// <summary>
        /// Creates a fresh instance on each call; MyDelay holds no state.
        /// </summary>
        public static void Waiting(int time)
        {
            MyDelay delay = new MyDelay();
            delay.Delay(time);
        }
    }
}
