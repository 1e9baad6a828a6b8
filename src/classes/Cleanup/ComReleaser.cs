/*
 * Wraps exactly one COM object and calls Marshal.FinalReleaseComObject on it in Dispose, which
 * drops every reference count at once.
 */
using System;
using System.Runtime.InteropServices;

namespace DD.classes.Cleanup
{
    class ComReleaser<T> : IDisposable where T : class
    {
        public ComReleaser(T obj)
        {
            if (obj == null) throw new ArgumentNullException("obj");
            // Non-COM objects are rejected because FinalReleaseComObject throws for them.
            if (!Marshal.IsComObject(obj))
                throw new ArgumentOutOfRangeException("obj");
            Item = obj;
        }

        public T Item { get; private set; }

        public void Dispose()
        {
            if (Item != null)
            {
                Marshal.FinalReleaseComObject(Item);
                // Nulling Item makes a second Dispose call do nothing.
                Item = null;
            }
        }
    }
}
