/// <summary>
/// Tag names that Scenes assigns to spawn points, parking areas and checkpoints.
/// </summary>
public static class TagManager
{
    public const string spawnArea = "spawnArea";
    public const string parkingArea = "parkingArea";
    public const string checkpoint = "checkpoint";
}
