using System.Runtime.InteropServices;
namespace HostDiscoveryUtilityCLIWrapper
{
        /// <summary>
        /// The native host finder. The wrapper only holds, copies and drops pointers to it.
        /// </summary>
        public struct IHostFinder
        {
        }

        /// <summary>
        /// The native callback through which the finder reaches the wrapper; held by pointer only.
        /// </summary>
        public struct IHostDiscoveryCallback
        {
        }

        /// <summary>
        /// One native wide string of 24 bytes. Its UTF-16 characters and their null stand inline in
        /// Buffer while they fit (up to 7 and the null); once Capacity is 8 or more, Pointer points
        /// to them instead.
        /// </summary>
        [StructLayout(LayoutKind.Explicit, Size = 24)]
        public unsafe struct NativeStringData
        {
           [FieldOffset(0)]
           public fixed char Buffer[8];

           [FieldOffset(0)]
           public char* Pointer;

           [FieldOffset(20)]
           public uint Capacity;
        }

        /// <summary>
        /// The native host record that HostDiscovered reads: three wide strings, 24 bytes apart.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        public struct CHostInformation
        {
           public NativeStringData HostIP;

           public NativeStringData FriendlyName;

           public NativeStringData ModelName;
        }

        public unsafe partial class ManagedHostFinder
        {
           ~ManagedHostFinder()
           {
              this.Dispose(false);
           }

           /// <summary>
           /// Drops both native pointers. Copies may share them, so nothing is freed here, and a
           /// second call finds nothing left to drop.
           /// </summary>
           private void Uninitialize()
           {
              m_pHostFinder = null;
              m_pHostDiscoveryCallback = null;
           }
        }
}
