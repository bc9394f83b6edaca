/*
 * Declares the handler signatures for the discovery lifecycle events, each taking a sender and an
 * EventArgs subclass that carries that event's data.
 */
namespace HostDiscoveryUtilityCLIWrapper {
  public delegate void DiscoveryCompletedEvent(object sender, DiscoveryCompletedEventArgs e);


  public delegate void NotificationEvent(object sender, NotificationEventArgs e);


  public delegate void HostDiscoveredEvent(object sender, HostDiscoveredEventArgs e);


  public delegate void StartDiscoveryEvent(object sender, StartDiscoveryEventArgs e);


  public delegate void StopDiscoveryEvent(object sender, StopDiscoveryEventArgs e);

} //namespace

// eof
