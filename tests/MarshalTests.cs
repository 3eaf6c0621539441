/*
 * Checks the native string helpers: marshal_context reading 8-bit strings, UnicodeStringBuffer
 * handing out a UTF-16 copy, and a context's disposal walking its clean-up list in order.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using msclr.interop;
using Xunit;

public unsafe class MarshalTests
{
    [Fact]
    public void ConvertFromNativeReadsAn8BitString()
    {
        // Freed by hand at the end, once the context is done with it.
        IntPtr native = Marshal.StringToHGlobalAnsi("tag-01");
        sbyte* from = (sbyte*)native;
        using (marshal_context context = new marshal_context())
        {
            Assert.Equal("tag-01", context.ConvertFromNative(&from));
            // A null pointer must give null rather than fail.
            from = null;
            Assert.Null(context.ConvertFromNative(&from));
        }
        Marshal.FreeHGlobal(native);
    }

    [Fact]
    public void UnicodeStringBufferHandsOutANativeUtf16Copy()
    {
        char* to = null;
        // The é is non-ASCII, so only a true UTF-16 copy reads back equal; it is read inside the
        // using block.
        using (new UnicodeStringBuffer(&to, "wé"))
        {
            Assert.Equal("wé", new string(to));
        }
    }

    [Fact]
    public void DisposingAContextDisposesEachDisposableInOrder()
    {
        List<string> disposed = new List<string>();
        marshal_context context = new marshal_context();
        context._clean_up_list.AddLast(new Recorder("first", disposed));
        // An entry that is not IDisposable must be passed over without failing.
        context._clean_up_list.AddLast("not disposable");
        context._clean_up_list.AddLast(new Recorder("second", disposed));
        context.Dispose();
        Assert.Equal(new[] { "first", "second" }, disposed);
    }

    private class Recorder : IDisposable
    {
        private readonly string _name;
        private readonly List<string> _disposed;

        public Recorder(string name, List<string> disposed)
        {
            _name = name;
            _disposed = disposed;
        }

        public void Dispose()
        {
            _disposed.Add(_name);
        }
    }
}
