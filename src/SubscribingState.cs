/// <summary>
/// Whether the user subscribes, or that the store has not started yet.
/// </summary>
public enum SubscribingState
{
    NotIAPInitialized,
    Subscribing,
    NotSubscribing
}
