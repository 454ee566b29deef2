/*
 * Logs a shutdown reason and only then raises a static flag that polling loops check to stop.
 */
using MyLog;
using System.Threading.Tasks;

namespace WCF
{
    public class Exit
    {
        public static bool exit_now; //завершает цикл WaitProcCheck.Start

        public static async Task KillallAsyc(string reason, bool kill, string method)
        {
            await AddLog.InsertAsync(reason, method);
            exit_now = true;
        }
    }
}
