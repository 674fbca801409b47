/// <summary>
/// Where one part of IAPManager's server data stands: not fetched (or lost), a call in flight, or
/// in step with the server.
/// </summary>
public enum IAPStatus
{
    Unsynced,
    Pending,
    Synced
}
