namespace Dalmevan
{
    public static class ActionExtensions
    {
        public static void Raise(this System.Action action)
        {
            if (null != action) { action(); }
        }
    }
}
