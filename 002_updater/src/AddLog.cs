/*
 * Appends a timestamped message, prefixed with the executing assembly's name, to a per-day log
 * file on a background task, and swallows every failure so logging never interrupts callers.
 */
using System;
using System.Threading.Tasks;

namespace updater
{
    internal class AddLog
    {
        public static async Task InsertAsync(string mesedg) //старый метод записи в лог файл
        {
            string sMonth, sDay;
            try
            {
                string time_in_log = DateTime.Now.ToString();
                sDay = DateTime.Now.Day.ToString();
                sMonth = DateTime.Now.Month.ToString();

                mesedg = time_in_log+": "+System.Reflection.Assembly.GetExecutingAssembly().GetName().Name +" " + mesedg + " \n\r";
                
                // The relative name puts the file in the working directory, and the unpadded month
                // and day give names such as log-5-3.log for 3 May.
                await  Task.Run(() => //говорим, что метод асинхронный
                    //дописываем в файл, указываем кодировку UTF8
                    System.IO.File.AppendAllText("log-"+sMonth+"-"+sDay+".log",mesedg,System.Text.Encoding.UTF8 )
                );
            }
            catch
            {
            }
        }
    }
}
