/*
 * Turns native host-discovery callbacks into .NET events. ManagedHostFinder holds pointers to a
 * native finder and a native callback. Its DiscoveryStarted, DiscoveryCancelled, HostDiscovered
 * and DiscoveryCompleted methods each build the matching EventArgs object and invoke the
 * subscribed delegates. HostDiscovered first copies three native strings from a CHostInformation
 * record into managed strings. Subscriptions go through synchronized add and remove accessors that
 * rebuild the four private delegate fields, and every raise path reads its field into a local
 * before calling it. Disposal ends in Uninitialize whether it is explicit or comes from the
 * finalizer path.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Runtime.ExceptionServices;
using System.Runtime.InteropServices;
namespace HostDiscoveryUtilityCLIWrapper
{
        /// <summary>
        /// Reports whether discovery started. The parameterless constructor leaves IsStarted false.
        /// </summary>
        public class StartDiscoveryEventArgs : EventArgs
        {
           public StartDiscoveryEventArgs ()
           {
       	   	   IsStarted = false;
           }

           /// <summary>
           /// The U1 attributes here and on the accessors below marshal the bool as a single byte
           /// instead of the default four-byte value.
           /// </summary>
           public StartDiscoveryEventArgs ([MarshalAs(UnmanagedType.U1)]bool isStarted)
           {
              IsStarted = isStarted;
           }

	   private bool startdiscovery ;
           public bool IsStarted
           {
              [return: MarshalAs(UnmanagedType.U1)]
              get
              {
                 return startdiscovery;
              }

              [param: MarshalAs(UnmanagedType.U1)]
              set
              {
                 startdiscovery = value;
              }
           }
        }

        /// <summary>
        /// Unlike the start args, this class's parameterless constructor defaults IsCancelled to
        /// true, so a default instance already reports a cancellation.
        /// </summary>
        public class StopDiscoveryEventArgs : EventArgs
        {
           public StopDiscoveryEventArgs ([MarshalAs(UnmanagedType.U1)]bool isCancel)
           {
              IsCancelled = isCancel;
           }

           public StopDiscoveryEventArgs ()
           {
       	   	   IsCancelled = true;
           }

	   private bool stopdiscovery ;
           public bool IsCancelled
           {
              [return: MarshalAs(UnmanagedType.U1)]
              get
              {
                 return stopdiscovery;
              }

              [param: MarshalAs(UnmanagedType.U1)]
              set
              {
                 stopdiscovery = value;
              }
           }
        }

      
        /// <summary>
        /// Holds the three text fields of one discovered host.
        /// </summary>
        public class HostDiscoveredEventArgs : EventArgs
        {
           public HostDiscoveredEventArgs (string hostIP, string friendlyName, string modelName)
           {
              HostIP = hostIP;
              FriendlyName = friendlyName;
              ModelName = modelName;
           }

           /// <summary>
           /// Fills fixed local-machine values. HostDiscovered overwrites all three before the
           /// event is raised.
           /// </summary>
           public HostDiscoveredEventArgs ()
           {
	     HostIP = "LOCALHOST";
	     FriendlyName = "LOCAL-HOST";
	     ModelName = "PC-ATX";
           }

	   private string host ;
           public string HostIP
	   {
	      get { return host; }
	      set { host = value; }
	   }

	   private string friendly ;
           public string FriendlyName
	   {
	      get { return friendly; }
	      set { friendly = value; }
	   }

	   private string model ;
           public string ModelName
	   {
	      get { return model; }
	      set { model = value; }
	   }
        }

        public class DiscoveryCompletedEventArgs : EventArgs
        {
           public DiscoveryCompletedEventArgs ([MarshalAs(UnmanagedType.U1)]bool isCompleted)
           {
                IsCompleted = isCompleted;
           }

           /// <summary>
           /// Defaults IsCompleted to true, the same value DiscoveryCompleted then sets explicitly.
           /// </summary>
           public DiscoveryCompletedEventArgs ()
           {
	     IsCompleted = true;
           }

	   private bool discoverycompleted;
           public bool IsCompleted
           {
              [return: MarshalAs(UnmanagedType.U1)]
              get
              {
                 return discoverycompleted;
              }

              [param: MarshalAs(UnmanagedType.U1)]
              set
              {
                 discoverycompleted = value;
              }
           }
        }
        /// <summary>
        /// There is no parameterless constructor, so every instance is created with a message text,
        /// possibly null.
        /// </summary>
        public class NotificationEventArgs : EventArgs
        {
           public NotificationEventArgs (string messageText)
           {
                MessageText = messageText;
           }

           private string notification ;
           public string MessageText
           {
              get { return notification; }
              set { notification = value; }
           }
        }
	
        public unsafe partial class ManagedHostFinder : IDisposable
        {
           /// <summary>
           /// Copies the native pointers and the filter, so both instances refer to the same native
           /// finder and callback objects. Event subscriptions are not copied, so the new instance
           /// starts with no handlers.
           /// </summary>
           public ManagedHostFinder(ManagedHostFinder managedHostFinder)
           {
              m_pHostFinder = managedHostFinder.m_pHostFinder;
              m_pHostDiscoveryCallback = managedHostFinder.m_pHostDiscoveryCallback;
              m_strFilterText = managedHostFinder.m_strFilterText;

           }

	   /// <summary>
	   /// Starts with null native pointers. The filter keeps the bracketed tag text until
	   /// SetSearchFilter replaces it.
	   /// </summary>
	   public ManagedHostFinder()
	   {
	      m_pHostFinder = null;
	      m_pHostDiscoveryCallback = null;

	      m_strFilterText = "[Signage]";
	   }
	       /// <summary>
	       /// Cleanup and FinalizerCleanup both end in Uninitialize, so the native side is released
	       /// the same way whichever Dispose path is taken.
	       /// </summary>
	       private void Cleanup()
           {
              this.Uninitialize();
           }

	   private void FinalizerCleanup()
           {
              this.Uninitialize();
           }

           /// <summary>
           /// Performs the same copy as the copy constructor but onto an existing instance. The
           /// pointers and filter are overwritten, while this instance's own event subscribers are
           /// kept.
           /// </summary>
           public void op_Assign(ManagedHostFinder managedHostFinder)
           {
              m_pHostFinder = managedHostFinder.m_pHostFinder;
              m_pHostDiscoveryCallback = managedHostFinder.m_pHostDiscoveryCallback;
              m_strFilterText = managedHostFinder.m_strFilterText;
           }

           /// <summary>
           /// Stores the text as given, with no check for null or empty.
           /// </summary>
           public void SetSearchFilter(string FilterText)
           {
              m_strFilterText = FilterText;
           }

           /// <summary>
           /// Raises the start event with IsStarted false, then returns false whether or not a
           /// handler ran. A handler may change e.IsStarted, but the return value does not read it
           /// back.
           /// </summary>
           [return: MarshalAs(UnmanagedType.U1)]
           public bool DiscoveryStarted()
           {
             StartDiscoveryEvent handler;
             StartDiscoveryEventArgs e = new StartDiscoveryEventArgs();
             e.IsStarted = false;
             // Copying the field into a local before the null check keeps a concurrent unsubscribe
             // from clearing it between the check and the call.
             handler = startDiscoveryHandler;
             if (handler != null) {
                handler(this, e);
             }
 
	    return false;
           }

           /// <summary>
           /// Raises the stop event with IsCancelled true. Nothing happens if no one subscribed.
           /// </summary>
           public void DiscoveryCancelled()
           {

              StopDiscoveryEvent handler;
              StopDiscoveryEventArgs e = new StopDiscoveryEventArgs();
              e.IsCancelled= true;
              handler = stopDiscoveryHandler;
              if (handler != null) {
                 handler(this, e);
              }
 
           }

	   /// <summary>
	   /// Builds event args from the native record and raises the host event. HostInformation must
	   /// point at a valid record for the whole call.
	   /// </summary>
	   public unsafe void HostDiscovered( CHostInformation* HostInformation)
           {
              NativeStringData* text;

              char* hostChars, friendlyChars, modelChars;

              HostDiscoveredEventArgs E = new HostDiscoveredEventArgs();
              text = &HostInformation->HostIP;
              // If a field's Capacity is 8 or more, its Pointer points to the characters; otherwise
              // the characters are stored inline in its Buffer.
              if (8u <= text->Capacity) {
                 hostChars = text->Pointer;
              } else {
                 hostChars = text->Buffer;
              }
              // For example, a capacity of 7 selects the inline Buffer and a capacity of 8 selects
              // Pointer. new string(char*) then copies 16-bit characters up to the first null, so
              // the managed string no longer depends on the native record.
              E.HostIP = new string(hostChars);
              text = &HostInformation->FriendlyName;
              if (8u <= text->Capacity) {
                 friendlyChars = text->Pointer;
              } else {
                 friendlyChars = text->Buffer;
              }
              E.FriendlyName = new string(friendlyChars);
              text = &HostInformation->ModelName;
              if (8u <= text->Capacity) {
                 modelChars = text->Pointer;
              } else {
                 modelChars = text->Buffer;
              }
              E.ModelName = new string(modelChars);
              // The args are fully built before the handler is read, so subscribers receive the
              // native values rather than the constructor defaults.
              HostDiscoveredEvent handler;
              handler = hostDiscoveredHandler;

              if (handler != null) {
                   handler(this, E);
              }


           }

           /// <summary>
           /// Raises the completion event with IsCompleted true, or does nothing when no one
           /// subscribed.
           /// </summary>
           public void DiscoveryCompleted()
           {
              DiscoveryCompletedEvent handler;
              DiscoveryCompletedEventArgs e = new DiscoveryCompletedEventArgs();
              e.IsCompleted = true;
              handler = discoveryCompletedHandler;
              if ( handler != null )
              {
                 handler(this,e);
              }
 
           }
	    
           /// <summary>
           /// The Synchronized attribute makes each accessor lock on this instance, so concurrent
           /// subscribes and unsubscribes cannot lose a delegate. Delegate.Remove returns null once
           /// the last handler is gone, which is why the raise paths check for null.
           /// </summary>
           public event StartDiscoveryEvent OnStartDiscoveryEvent
           {
	      [MethodImpl(MethodImplOptions.Synchronized)]
	      add
	      {
	         startDiscoveryHandler = (StartDiscoveryEvent)Delegate.Combine(startDiscoveryHandler, value);
	      }

	      [MethodImpl(MethodImplOptions.Synchronized)]
	      remove
	      {
	         startDiscoveryHandler = (StartDiscoveryEvent)Delegate.Remove(startDiscoveryHandler, value);
	      }
	   }

           /// <summary>
           /// Lets a derived class raise the event with its own sender and args, using the same
           /// local-copy null check as the public methods.
           /// </summary>
           protected void raise_OnStartDiscoveryEvent(object sender, StartDiscoveryEventArgs e)
           {
             StartDiscoveryEvent handler = startDiscoveryHandler;
             if (handler != null) {
                handler(sender, e);
             }
 
	  }

           public event StopDiscoveryEvent OnStopDiscoveryEvent
           {
	      [MethodImpl(MethodImplOptions.Synchronized)]
	      add
	      {
	         stopDiscoveryHandler = (StopDiscoveryEvent)Delegate.Combine(stopDiscoveryHandler, value);
	      }

	      [MethodImpl(MethodImplOptions.Synchronized)]
	      remove
	      {
	         stopDiscoveryHandler = (StopDiscoveryEvent)Delegate.Remove(stopDiscoveryHandler, value);
	      }
	   }

           protected void raise_OnStopDiscoveryEvent(object sender, StopDiscoveryEventArgs e)
           {
             StopDiscoveryEvent handler = stopDiscoveryHandler;
             if (handler != null) {
                handler(sender, e);
             }
 
	  }

           public event HostDiscoveredEvent OnHostDiscoveredEvent
           {
	      [MethodImpl(MethodImplOptions.Synchronized)]
	      add
	      {
	         hostDiscoveredHandler = (HostDiscoveredEvent)Delegate.Combine(hostDiscoveredHandler, value);
	      }

	      [MethodImpl(MethodImplOptions.Synchronized)]
	      remove
	      {
	         hostDiscoveredHandler = (HostDiscoveredEvent)Delegate.Remove(hostDiscoveredHandler, value);
	      }
	   }

           protected void raise_OnHostDiscoveredEvent(object sender, HostDiscoveredEventArgs e)
           {
             HostDiscoveredEvent handler = hostDiscoveredHandler;
             if (handler != null) {
                handler(sender, e);
             }
  
	  }

           public event DiscoveryCompletedEvent OnDiscoveryCompletedEvent
           {
	      [MethodImpl(MethodImplOptions.Synchronized)]
	      add
	      {
	         discoveryCompletedHandler = (DiscoveryCompletedEvent)Delegate.Combine(discoveryCompletedHandler, value);
	      }

	      [MethodImpl(MethodImplOptions.Synchronized)]
	      remove
	      {
	         discoveryCompletedHandler = (DiscoveryCompletedEvent)Delegate.Remove(discoveryCompletedHandler, value);
	      }
	   }

           protected void raise_OnDiscoveryCompletedEvent(object sender, DiscoveryCompletedEventArgs e)
           {
             DiscoveryCompletedEvent handler = discoveryCompletedHandler;
             if (handler != null) {
                handler(sender, e);
             }
  
	  }

          /// <summary>
          /// Both branches reach Uninitialize; the disposing flag only selects which private
          /// wrapper is called.
          /// </summary>
          [HandleProcessCorruptedStateExceptions]
          protected virtual void Dispose([MarshalAs(UnmanagedType.U1)]bool disposing)
          {
             if (disposing)
             {
                this.Cleanup();
             }
             else
             {
                this.FinalizerCleanup();
             }
          }

          /// <summary>
          /// After the explicit release, the runtime is told not to run a finalizer for this
          /// object.
          /// </summary>
          public void Dispose()
          {
             this.Dispose(true);
             GC.SuppressFinalize(this);
          }

          /// <summary>
          /// Native finder pointer. The copy constructor and op_Assign share it between instances
          /// rather than duplicating what it points to.
          /// </summary>
          private unsafe IHostFinder * m_pHostFinder;
 
          private unsafe IHostDiscoveryCallback * m_pHostDiscoveryCallback;

          /// <summary>
          /// Filter text, set by the constructor or by SetSearchFilter.
          /// </summary>
          private string m_strFilterText;

          /// <summary>
          /// Backing delegates for the four events. Each is null while it has no subscribers.
          /// </summary>
          private StartDiscoveryEvent startDiscoveryHandler;

          private StopDiscoveryEvent stopDiscoveryHandler;

          private HostDiscoveredEvent hostDiscoveredHandler;

          private DiscoveryCompletedEvent discoveryCompletedHandler;

  }

}
