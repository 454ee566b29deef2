// Stand-in for Update_check3.exe, the main program that the updater starts (not the real one):
// it only writes a line into Update_check3.started beside itself, so that a run can see it started.
using System;
using System.IO;

class Program
{
    static void Main()
    {
        File.AppendAllText(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Update_check3.started"), DateTime.Now + " started\n");
    }
}
