namespace TheGoochGarage
{
    /// <summary>
    /// The player's in-game phone. Story only holds a field of this type; nothing of it is used yet.
    /// </summary>
    public class InGamePhone
    {
    }
}
