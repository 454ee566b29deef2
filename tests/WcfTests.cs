/*
 * Tests of the machine identifiers, User and the process watcher, all in one xUnit collection so
 * they run one at a time while writing the same day log. The identifier values are either read
 * from the machine or, where that fails, the fixed fallbacks the tests expect. One check runs the
 * example program in a new network namespace to force the address fallback. The watcher tests
 * cover a live process, an ended one and a loop stopped by the Exit flag.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using RgAuthWcf;
using WCF;
using Xunit;

[Collection("WCF log")] // one log file: its writers take turns
public class AuthDataTests
{
    /// <summary>
    /// Same relative name AddLog builds, so it is found in the test's working directory.
    /// </summary>
    internal static string Log => $"log-{DateTime.Now.Month}-{DateTime.Now.Day}.log";

    [Fact]
    public void IdentifiersFallBackWhereTheyCannotBeRead()
    {
        var mac = AuthData.MacGet();
        Assert.True(mac.Length <= 104);
        // Accepts either the fallback digits or comma-separated 12-digit uppercase hex addresses
        // with an optional trailing comma.
        Assert.Matches("^(0123456789|[0-9A-F]{12}(,[0-9A-F]{12})*,?)$", mac);
        // in a new network namespace only the loopback adapter is left: the host name's IPv4 addresses are taken
        var example = Process.Start(new ProcessStartInfo("unshare") { ArgumentList = { "-n", "dotnet",
            Path.Combine(UpdaterTests.Root, "examples", "bin", UpdaterTests.Configuration, "net10.0", "Example.dll") }, RedirectStandardOutput = true });
        Assert.Contains(example.StandardOutput.ReadToEnd().Split('\n'), l => Regex.IsMatch(l, @"^Mac: \d+\.\d+\.\d+\.\d+(,\d+\.\d+\.\d+\.\d+)*$"));
        Assert.Equal("0123456789", AuthData.IdProc()); // no WMI on Linux: logged, then the fallback
        Assert.Contains(File.ReadLines(Log), l => l.Contains(" IdProc "));
        var wmic = AuthData.GetWMIC();
        Assert.Matches("^[0-9a-f]{32}$", wmic);
        // A second call and the property must give the same 32-digit hash.
        Assert.Equal(wmic, AuthData.GetWMIC());
        Assert.Equal(wmic, AuthData.WMIC);
    }

    [Fact]
    public void UserFillsIdentifiersAndSharesTheAddressList()
    {
        // The last argument is stored as the static ConnectSettings.adress_nomber, and it stays
        // set for any later code.
        var user = new User("login", "password", "token", Adress.adressList, 2);
        Assert.Equal(AuthData.MacGet(), user.Mac);
        Assert.Equal("0123456789", user.Sn_proc);
        Assert.Equal(AuthData.GetWMIC(), user.wmic);
        Assert.Equal(Adress.adressList, ConnectSettings.adressList);
        Assert.Equal(2, ConnectSettings.adress_nomber);
    }
}

[Collection("WCF log")]
public class WaitProcCheckTests
{
    [Fact]
    public async Task WaitSuspendedIsFalseForRunningAndEndedProcesses()
    {
        var self = Process.GetCurrentProcess();
        Assert.False(await WaitProcCheck.WaitSuspended(self.Id, self.ProcessName));

        // true exits at once, so its id no longer names a live process.
        var ended = Process.Start("true");
        ended.WaitForExit();
        Assert.False(await WaitProcCheck.WaitSuspended(ended.Id, "true"));
        Assert.Contains(File.ReadLines(AuthDataTests.Log), l => l.Contains("WaitSuspended") && l.Contains(ended.Id.ToString()));
    }

    [Fact]
    public async Task StartEndsWhenKillallSetsExitNow()
    {
        // The flag is static and may still be set from an earlier run.
        Exit.exit_now = false;
        var self = Process.GetCurrentProcess();
        var watch = WaitProcCheck.Start(self.Id, self.ProcessName);
        await Task.Delay(700);
        // After 700 ms the loop is still polling and does not end on its own.
        Assert.False(watch.IsCompleted);
        await Exit.KillallAsyc("test", false, "test");
        // WhenAny returns the watch task only if it finishes within five seconds of the flag being
        // set.
        Assert.Same(watch, await Task.WhenAny(watch, Task.Delay(5000)));
    }
}
