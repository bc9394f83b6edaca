// The library's short example. This machine has no native host finder, so besides the caller's
// part this program plays the native finder: it builds host records as native wide strings and
// makes the finder's calls on the ManagedHostFinder itself.
using System;
using System.Runtime.InteropServices;
namespace HostDiscoveryUtilityCLIWrapper.Example
{
        public static unsafe class Program
        {
           public static void Main()
           {
              // The caller's part.
              ManagedHostFinder finder = new ManagedHostFinder();
              finder.OnStartDiscoveryEvent += (sender, e) => Console.WriteLine("Started: " + e.IsStarted);
              finder.OnHostDiscoveredEvent += (sender, e) =>
                 Console.WriteLine("Host: " + e.HostIP + " | " + e.FriendlyName + " | " + e.ModelName);
              finder.OnDiscoveryCompletedEvent += (sender, e) => Console.WriteLine("Completed: " + e.IsCompleted);
              finder.SetSearchFilter("[Signage]");

              // The native finder's part.
              Console.WriteLine("DiscoveryStarted returned: " + finder.DiscoveryStarted());
              Discover(finder, "192.0.2.10", "Lobby", "[Signage] Player 4K");
              Discover(finder, "127.0.0.1", "Reception wall display", "SP-20");
              finder.DiscoveryCompleted();

              finder.Dispose();
           }

           /// <summary>
           /// Builds one native host record, hands it to the finder as the native finder would, then
           /// frees the characters that were stored apart from the record.
           /// </summary>
           public static void Discover(ManagedHostFinder finder, string hostIP, string friendlyName, string modelName)
           {
              CHostInformation hostInformation = new CHostInformation();
              NativeStringData*[] fields = { &hostInformation.HostIP, &hostInformation.FriendlyName, &hostInformation.ModelName };
              string[] texts = { hostIP, friendlyName, modelName };
              for (int i = 0; i < fields.Length; i++)
              {
                 Store(fields[i], texts[i]);
              }
              finder.HostDiscovered(&hostInformation);
              foreach (NativeStringData* field in fields)
              {
                 if (8u <= field->Capacity)
                 {
                    Marshal.FreeHGlobal((IntPtr)field->Pointer);
                 }
              }
           }

           /// <summary>
           /// Up to 7 characters stand inline, null-terminated; longer text is copied out and pointed to.
           /// </summary>
           private static void Store(NativeStringData* field, string text)
           {
              if (text.Length < 8)
              {
                 for (int i = 0; i < text.Length; i++)
                 {
                    field->Buffer[i] = text[i];
                 }
                 field->Buffer[text.Length] = '\0';
                 field->Capacity = 7;
              }
              else
              {
                 field->Pointer = (char*)Marshal.StringToHGlobalUni(text);
                 field->Capacity = (uint)text.Length;
              }
           }
        }
}
