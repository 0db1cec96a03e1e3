namespace Quarara
{
    /// <summary>
    /// A pawn with a body; derived characters extend Awake.
    /// </summary>
    public class Character : Pawn
    {
        protected virtual void Awake()
        {
        }
    }
}
