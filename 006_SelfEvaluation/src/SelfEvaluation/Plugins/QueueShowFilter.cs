/// <summary>
/// Chooses whether a queue shows all items or only those requiring action.
/// </summary>
public enum QueueShowFilter {
    All,
    ActionRequired
}
