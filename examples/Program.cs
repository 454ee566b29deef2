/*
 * Console demo that prints several localized texts under Russian and then English, the machine
 * identifiers a new User collects, and whether the current process counts as suspended.
 */
using System;
using System.Diagnostics;
using System.Globalization;
using LanguagesLibrary.Properties.Langs;
using WCF;

foreach (var culture in new[] { "ru", "en" })
{
    Lang.Culture = new CultureInfo(culture);
    Console.WriteLine($"{culture}: {Lang.language} / {Lang.login} / {Lang.save} / {Lang.close} / {Lang.error_no_connect}");
}

var user = new User("login", "password", "token", Adress.adressList, 0);
Console.WriteLine($"Mac: {user.Mac}");
Console.WriteLine($"Sn_proc: {user.Sn_proc}");
Console.WriteLine($"wmic: {user.wmic}");

var self = Process.GetCurrentProcess();
Console.WriteLine($"WaitSuspended({self.Id}): {await WaitProcCheck.WaitSuspended(self.Id, self.ProcessName)}");
