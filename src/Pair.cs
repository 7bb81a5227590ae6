namespace telvolia
{
    /// <summary>
    /// A pair of two values, as ExtM.SqDistTo uses it for the two coordinate differences.
    /// </summary>
    public class Pair<TX, TY>
    {
        public TX x;
        public TY y;

        public Pair(TX x, TY y)
        {
            this.x = x;
            this.y = y;
        }
    }
}
