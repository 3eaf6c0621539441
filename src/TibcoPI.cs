/*
 * Static helpers for an OSIsoft AF integration: they drop cached connections from two server
 * tables, probe whether an AF server is usable, build and read AF values either as plain strings
 * or as UTF-8 byte blobs, and convert to and from Base64 without encoding an already-encoded
 * string twice. The two tables share one named mutex, so removals are serialized even across
 * processes that open the same mutex name.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Threading;

using OSIsoft.AF;
using OSIsoft.AF.Asset;
using OSIsoft.AF.Data;
using OSIsoft.AF.Time;
using OSIsoft.AF.UnitsOfMeasure;

internal class TibcoPI
{
    /// <summary>
    /// Named, so every process on the machine that opens this name gets the same mutex; it is
    /// created unowned.
    /// </summary>
    public static Mutex afMutex = new Mutex(false, "Tibco.PI.AF");

    /// <summary>
    /// Private so the class cannot be instantiated; every member is static.
    /// </summary>
    private TibcoPI()
    {
    }

    private static Hashtable Servers = new Hashtable();
    private static Hashtable AFServers = new Hashtable();
    /// <summary>
    /// Guards both Servers and AFServers; the finally blocks below release it even if a removal
    /// throws.
    /// </summary>
    private static Mutex mutex = new Mutex(false, "Tibco.PI.PIHelper");

    public static void removeCon(string ServerID)
    {
        // A null ID returns at once without taking the mutex.
        if (null == ServerID)
            return;

        try
        {
            mutex.WaitOne();
            Servers.Remove(ServerID);
        }
        finally
        {
            mutex.ReleaseMutex();
        }
    }

    public static void removeAFCon(string ServerID)
    {
        if (null == ServerID)
            return;

        try
        {
            mutex.WaitOne();
            AFServers.Remove(ServerID);
        }
        finally
        {
            mutex.ReleaseMutex();
        }
    }

    public static bool isAFConnected(PISystem piServer)
    {
        bool isConnected = false;

        if (piServer != null)
        {
            piServer.Refresh();
            isConnected = true;

            try
            {
                isConnected = piServer.ConnectionInfo.IsConnected;

                AFDatabase afDB = null;
                try
                {
                    afDB = piServer.Databases.DefaultDatabase;
                }
                catch (Exception)
                {
                    isConnected = false;
                }

                // The result depends only on whether the default database could be read; the
                // IsConnected value read above is overwritten here.
                isConnected = afDB != null;
            }
            catch (Exception)
            {
                isConnected = false;
            }
        }

        return isConnected;
    }

    public static AFValue newAFValue(string value, AFTime timeStamp, int isBlob)
    {
        // Zero stores the text as is; any other value stores its UTF-8 bytes as a blob.
        if (isBlob == 0)
        {
            return new AFValue(value, timeStamp);
        }
        else
        {
            return new AFValue(System.Text.Encoding.UTF8.GetBytes(value), timeStamp);
        }
    }

    public static string getBlobValueStr(AFValue value)
    {
        try
        {
            // If Value is not a byte array, or is null, the exception is caught and null is
            // returned.
            return System.Text.Encoding.UTF8.GetString((byte[])value.Value);
        }
        catch (Exception)
        {
            return null;
        }
    }

    /// <summary>
    /// Round-trips the input to detect existing Base64: "YWJj" decodes to "abc" and re-encodes to
    /// "YWJj", so it is returned unchanged, while "abc" fails to decode, comes back as "abc", and
    /// is encoded to "YWJj".
    /// </summary>
    public static string EncodeBase64(string source)
    {
        string decode = s_EncodeBase64(s_DecodeBase64(source));
        if (source.Equals(decode))
        {
            return decode;
        }
        return s_EncodeBase64(source);
    }

    public static string s_EncodeBase64(string source)
    {
        byte[] bytes = System.Text.Encoding.UTF8.GetBytes(source);

        string dest = null;
        try
        {
            dest = System.Convert.ToBase64String(bytes);
        }
        catch (Exception)
        {
            dest = source;
        }

        return dest;
    }

    public static string s_DecodeBase64(string result)
    {
        string dest = null;

        try
        {
            byte[] buffer = Convert.FromBase64String(result);
            dest = System.Text.Encoding.UTF8.GetString(buffer);
        }
        catch (Exception)
        {
            // Input that is not valid Base64 is returned unchanged, which the round-trip check
            // above relies on.
            dest = result;
        }

        return dest;
    }
}
