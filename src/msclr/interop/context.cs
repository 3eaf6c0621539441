/*
 * Native-interop marshalling helpers. marshal_context keeps a list of objects and, when disposed,
 * disposes each entry that implements IDisposable. UnmanagedPointerOwner hands its native pointer
 * to Module1.ach on disposal, and UnicodeStringBuffer copies a managed string into unmanaged
 * UTF-16 memory, writes the address to a caller's pointer and frees that memory when disposed.
 */
using System;
using System.Collections.Generic;
using System.Runtime.ExceptionServices;
using System.Runtime.InteropServices;

namespace msclr.interop
{
    internal class context_node_base
    {
        public context_node_base()
        {
        }

        /// <summary>
        /// Static, so one value is shared by every derived class; it starts as true.
        /// </summary>
        public static bool _Needs_Context = true;
    }

    internal class marshal_context : IDisposable
    {
        public unsafe string ConvertFromNative(sbyte** _from)
        {
            return Module1.sw(_from);
        }

        /// <summary>
        /// Entries that do not implement IDisposable stay in the list but are skipped during
        /// cleanup.
        /// </summary>
        internal readonly LinkedList<object> _clean_up_list = new LinkedList<object>();

        public marshal_context()
        {
        }

        private void clean_up()
        {
            LinkedList<object>.Enumerator current = _clean_up_list.GetEnumerator();

            // An empty list makes the first MoveNext false, so nothing is disposed.
            if (current.MoveNext())
            {
                do
                {
                    IDisposable disposable = current.Current as IDisposable;
                    if (disposable != null)
                        disposable.Dispose();
                } while (current.MoveNext());
            }
        }

        protected virtual void Dispose(bool _is_disposing)
        {
            // With false, nothing is released; only the explicit Dispose path runs cleanup.
            if (_is_disposing)
                clean_up();
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        public class ContextToken
        {
            public ContextToken()
            {
            }
        }
    }

    internal class UnmanagedPointerOwner : context_node_base, IDisposable
    {
        private unsafe sbyte* _ptr;

        private unsafe void ReleasePointer()
        {
            Module1.ach(_ptr);
        }

        [HandleProcessCorruptedStateExceptions]
        protected virtual unsafe void Dispose(bool _is_disposing)
        {
            // Both branches pass _ptr to Module1.ach; the false branch reaches it through
            // ReleasePointer.
            if (_is_disposing)
            {
                Module1.ach(_ptr);
            }
            else
            {
                ReleasePointer();
            }
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
    }

    internal class UnicodeStringBuffer : context_node_base, IDisposable
    {
        private IntPtr _ip;

        public unsafe UnicodeStringBuffer(char** _to_object, string _from_object)
        {
            // Allocates a null-terminated UTF-16 copy on the unmanaged heap; a null string gives
            // IntPtr.Zero, so the caller's pointer becomes null. The caller must stop using the
            // pointer once this object is disposed.
            _ip = Marshal.StringToHGlobalUni(_from_object);
            *_to_object = (char*)_ip.ToPointer();
        }

        private void FreeBuffer()
        {
            // IntPtr.Zero means nothing was allocated, as happens for a null source string.
            if (_ip != IntPtr.Zero)
            {
                Marshal.FreeHGlobal(_ip);
            }
        }

        [HandleProcessCorruptedStateExceptions]
        protected virtual void Dispose(bool _is_disposing)
        {
            // Frees the buffer whatever the flag is.
            FreeBuffer();
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
    }
}

namespace msclr
{
    internal struct _detail_class
    {
        /// <summary>
        /// Takes its value from dummy_struct.dummy_string, while _safe_false is null.
        /// </summary>
        public static string _safe_true = dummy_struct.dummy_string;
        public static string _safe_false = null;

        public struct dummy_struct
        {
            public static readonly string dummy_string = "";
        }
    }
}
