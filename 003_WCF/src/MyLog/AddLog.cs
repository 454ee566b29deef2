/*
 * Appends timestamped lines to a per-day log file in the current working directory and ignores any
 * failure; the async form runs the same write on the thread pool.
 */
using System;
using System.Threading.Tasks;

namespace MyLog
{
    public class AddLog
    {
        public static void Insert(string mesedg, string method) //запись в лог файл, исключений не бросает
        {
            try
            {
                string sDay = DateTime.Now.Day.ToString();
                string sMonth = DateTime.Now.Month.ToString();
                // Each line is the local time, the running assembly's name, the method and the
                // message; the file name has an unpadded month and day, e.g. log-3-7.log.
                mesedg = DateTime.Now.ToString() + ": " + System.Reflection.Assembly.GetExecutingAssembly().GetName().Name + " " + method + " " + mesedg + " \n\r";
                //дописываем в файл, указываем кодировку UTF8
                System.IO.File.AppendAllText("log-" + sMonth + "-" + sDay + ".log", mesedg, System.Text.Encoding.UTF8);
            }
            catch
            {
            }
        }

        public static async Task InsertAsync(string mesedg, string method)
        {
            // Awaiting this means the line is written, or the failure dropped, before the caller
            // goes on.
            await Task.Run(() => Insert(mesedg, method));
        }
    }
}
