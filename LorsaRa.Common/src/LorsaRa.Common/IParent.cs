namespace LorsaRa.Common
{
    /// <summary>An object that hangs below a parent in a tree.</summary>
    public interface IParent<T>
    {
        /// <summary>The parent; null for a root.</summary>
        T Parent { get; }
    }

    public static partial class Helper
    {
        /// <summary>
        /// The first of <paramref name="item"/> and its ancestors, walked up through
        /// <see cref="IParent{T}.Parent"/>, that <paramref name="predicate"/> accepts; null when none does.
        /// </summary>
        public static IParent<T> FindParent<T>(this IParent<T> item, Func<IParent<T>, bool> predicate)
        {
            for (IParent<T> current = item; current != null; current = current.Parent as IParent<T>)
            {
                if (predicate(current))
                {
                    return current;
                }
            }
            return null;
        }
    }
}
