namespace AAW2Pipeline.Moves
{
    /// <summary>
    /// Body part the move is effecting.
    /// </summary>
    public enum MoveBodyPart
    {
        Head,
        Hands,
        Legs,
        Arms,
        Front,
        Back,
        None
    };
}
