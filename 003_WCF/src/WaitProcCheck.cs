/*
 * Polls a process every 300 ms for a thread that is waiting with reason Suspended, and calls
 * Exit.KillallAsyc once more than three polls in a row find one. Start loops until Exit.exit_now
 * is set. WaitSuspended logs each hit and any failure, and counts a failure as not suspended.
 */
using MyLog;
using System;
using System.Diagnostics;
using System.Threading.Tasks;

namespace WCF
{
    public class WaitProcCheck
    {
        /// <summary>
        /// This counter is static, so it is shared by every concurrent Start call.
        /// </summary>
        static int waitSuspendedRaz;
        public static async Task Start(int procID, string name)
        {
            do
            {
                await Task.Delay(300);               
                if (await WaitSuspended(procID, name))
                {
                    waitSuspendedRaz++;
                    // Suspended polls raise the count to 1, 2, 3 and then 4, and only the fourth
                    // triggers the kill. One clear poll in between resets it.
                    if (waitSuspendedRaz > 3)
                        await Exit.KillallAsyc("WaitProc suspended", false, "Start");
                }
                else
                {
                    waitSuspendedRaz = 0;
                }
            } while (!Exit.exit_now);                      
        }

        public static async Task<bool> WaitSuspended(int procID, string name)
        {
            bool result = false;
            try
            {
                using Process process = Process.GetProcessById(procID);
                ProcessThreadCollection collection = process.Threads;
                foreach (ProcessThread thread in collection)
                {
                    // Only the first suspended thread is logged, because of the break below.
                    if (thread.ThreadState.ToString().Equals("Wait"))
                    {
                        if (thread.WaitReason.ToString().Equals("Suspended"))
                        {
                            await AddLog.InsertAsync(name + "-" + thread.WaitReason.ToString(), "WaitSuspended");
                            result = true;
                            break;
                        }
                    }
                }
            }
            catch (Exception e)
            {
                // An error here, such as a process id that no longer exists, returns false. That
                // resets the counter in Start.
                await AddLog.InsertAsync("WaitSuspended" + e.Message, "WaitSuspended");
                result = false;
            }
            return result;
        }
    }
}
