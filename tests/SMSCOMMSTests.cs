/*
 * Tests drive SMSCOMMS against a Python stub started in a fresh temporary directory with the
 * argument COM8, and check results in console output that the constructor redirects into a
 * StringWriter. Each test starts its own stub, and Dispose kills it and deletes the directory.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Threading;
using SendSMSByATCommand;
using Xunit;

public class SMSCOMMSTests : IDisposable
{
    readonly string Dir = Directory.CreateTempSubdirectory().FullName;
    readonly StringWriter Output = new StringWriter();
    readonly Process Modem;

    public SMSCOMMSTests()
    {
        Modem = Process.Start(new ProcessStartInfo("python3", new[] { AppContext.BaseDirectory + "../../../../stubs/modem.py", "COM8" }) { WorkingDirectory = Dir, RedirectStandardOutput = true });
        // Blocks until the stub writes its first line, so no test begins before that line arrives.
        Modem.StandardOutput.ReadLine();
        Console.SetOut(Output);
    }

    public void Dispose()
    {
        Modem.Kill();
        Modem.WaitForExit();
        // The first test makes Dir the working directory, so the working directory is moved out of
        // Dir before Dir is deleted recursively.
        Directory.SetCurrentDirectory(Path.GetTempPath());
        Directory.Delete(Dir, true);
    }

    string Shown(string text)
    {
        string shown = "";
        // Polls the captured text under the Console.Out lock for up to 10 seconds; on timeout it
        // returns whatever was captured, so the assertions fail showing that text.
        SpinWait.SpinUntil(() => { lock (Console.Out) shown = Output.ToString(); return shown.Contains(text); }, 10000);
        return shown;
    }

    [Fact]
    public void MainSendsTheSMSAndCloses()
    {
        Directory.SetCurrentDirectory(Dir);
        // Runs the program's Main with an empty argument array.
        typeof(SMSCOMMS).Assembly.EntryPoint.Invoke(null, new object[] { new string[0] });
        string shown = Shown("Exit ReadPort");
        Assert.Contains("Test Telit LE910 SMS Function\x1a", shown, StringComparison.Ordinal);
        Assert.Contains("+CMGS: 1", shown);
        Assert.EndsWith("Exit ReadPort" + Environment.NewLine, shown);
    }

    [Fact]
    public void SendSMSCutsTheMessageAndCloseEndsTheReadThread()
    {
        var modem = new SMSCOMMS(Dir + "/COM8");
        modem.Open();
        // A 200-character message, 160 x's then 40 y's, must go out as only the 160 x's followed
        // by Ctrl-Z.
        Assert.True(modem.SendSMS("0912345678", new string('x', 160) + new string('y', 40)));
        Assert.Contains(new string('x', 160) + "\x1a\r\n+CMGS: 1", Shown("+CMGS: 1"), StringComparison.Ordinal);
        modem.Close();
        Assert.False(modem.SendSMS("0912345678", "Closed"));
        Assert.EndsWith("Exit ReadPort" + Environment.NewLine, Shown("Exit ReadPort"));
    }

    [Fact]
    public void SendSMSBeforeOpenSendsNothingAndOpenTwiceSaysSo()
    {
        var modem = new SMSCOMMS(Dir + "/COM8");
        Assert.False(modem.SendSMS("0912345678", "Never"));
        modem.Open();
        modem.Open();
        modem.Close();
        string shown = Shown("Exit ReadPort");
        Assert.Contains("Port is open", shown);
        Assert.DoesNotContain("Never", shown);
    }
}
