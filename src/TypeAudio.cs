/// <summary>
/// The game's sounds; MainAudio.clips holds one clip for each, in this order.
/// </summary>
public enum TypeAudio
{
    LevelUp, HitBrick, BrickBreak
}
