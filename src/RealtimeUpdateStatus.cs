/// <summary>
/// A payment's state in a realtime update from the store's server, sent as its number.
/// </summary>
public enum RealtimeUpdateStatus
{
	Initiated,
	Completed,
	Failed,
	Refunded
}
