/// <summary>
/// The sides of an enemy that hit, relative to its facing.
/// </summary>
public enum HitDir { Up, Down, Left, Right }
