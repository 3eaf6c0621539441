/*
 * Checks TibcoPI's static helpers: removing a server ID from two private tables while leaving the
 * named mutex free, the default-database test in isAFConnected, and the UTF-8 and Base64
 * conversions.
 */
using System.Collections;
using System.Reflection;
using System.Threading;
using OSIsoft.AF;
using OSIsoft.AF.Asset;
using OSIsoft.AF.Time;
using Xunit;

public class TibcoPITests
{
    [Fact]
    public void RemoveConAndRemoveAFConForgetTheIDAndReleaseTheLock()
    {
        // Read by reflection, so renaming the private static fields Servers or AFServers breaks
        // this test.
        Hashtable servers = Table("Servers");
        Hashtable afServers = Table("AFServers");
        servers["PISRV01"] = 1;
        afServers["PISRV01"] = 1;

        TibcoPI.removeCon(null);
        TibcoPI.removeAFCon(null);
        TibcoPI.removeCon("PISRV01");
        Assert.False(servers.ContainsKey("PISRV01"));
        // removeCon touches only Servers; AFServers keeps its entry until removeAFCon.
        Assert.True(afServers.ContainsKey("PISRV01"));
        Assert.True(AnotherThreadTakesTheLock());

        TibcoPI.removeAFCon("PISRV01");
        Assert.False(afServers.ContainsKey("PISRV01"));
        Assert.True(AnotherThreadTakesTheLock());
    }

    private static Hashtable Table(string name)
    {
        return (Hashtable)typeof(TibcoPI).GetField(name, BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
    }

    /// <summary>
    /// Tries from a new thread because a thread that owns a Mutex can take it again, so a
    /// same-thread check could pass while it is still held.
    /// </summary>
    private static bool AnotherThreadTakesTheLock()
    {
        bool taken = false;
        Thread thread = new Thread(() =>
        {
            using (Mutex mutex = new Mutex(false, "Tibco.PI.PIHelper"))
            {
                // A zero timeout fails at once if another thread holds it, and the mutex is
                // released only if taken.
                taken = mutex.WaitOne(0);
                if (taken)
                    mutex.ReleaseMutex();
            }
        });
        thread.Start();
        thread.Join();
        return taken;
    }

    [Fact]
    public void IsAFConnectedNeedsADefaultDatabase()
    {
        Assert.False(TibcoPI.isAFConnected(null));
        PISystem piServer = new PISystem();
        Assert.False(TibcoPI.isAFConnected(piServer));
        piServer.Databases.DefaultDatabase = new AFDatabase();
        Assert.True(TibcoPI.isAFConnected(piServer));
    }

    [Fact]
    public void NewAFValueKeepsTextOrStoresItsUtf8Bytes()
    {
        Assert.Equal("é", TibcoPI.newAFValue("é", new AFTime(), 0).Value);
        // é is U+00E9, whose UTF-8 form is the two bytes C3 A9.
        Assert.Equal(new byte[] { 0xC3, 0xA9 }, TibcoPI.newAFValue("é", new AFTime(), 1).Value);
    }

    [Fact]
    public void GetBlobValueStrReadsUtf8AndGivesNullForText()
    {
        Assert.Equal("é", TibcoPI.getBlobValueStr(TibcoPI.newAFValue("é", new AFTime(), 1)));
        Assert.Null(TibcoPI.getBlobValueStr(TibcoPI.newAFValue("é", new AFTime(), 0)));
    }

    [Fact]
    public void Base64EncodesOnceAndDecodesOnlyBase64()
    {
        Assert.Equal("QUJD", TibcoPI.EncodeBase64("ABC"));
        // QUJD is the Base64 of ABC; input already in Base64 is expected to pass EncodeBase64
        // unchanged, and non-Base64 input to pass s_DecodeBase64 unchanged.
        Assert.Equal("QUJD", TibcoPI.EncodeBase64("QUJD"));
        Assert.Equal("ABC", TibcoPI.s_DecodeBase64("QUJD"));
        Assert.Equal("ABC", TibcoPI.s_DecodeBase64("ABC"));
    }
}
