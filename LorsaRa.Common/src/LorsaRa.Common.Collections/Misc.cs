using System.Collections.ObjectModel;

namespace LorsaRa.Common.Collections
{
    /// <summary>
    /// Two points that belong together (e.g. the ends of a line).
    /// </summary>
    public class PointTuple<T>
    {
        public PointTuple(T point1, T point2)
        {
            Point1 = point1;
            Point2 = point2;
        }

        public T Point1 { get; }

        public T Point2 { get; }

        public override string ToString() => $"({Point1}; {Point2})";
    }

    /// <summary>
    /// An observable collection with the bulk operations the views need.
    /// </summary>
    public class ObservableCollectionEx<T> : ObservableCollection<T>
    {
        public ObservableCollectionEx()
        {
        }

        public ObservableCollectionEx(IEnumerable<T> items)
            : base(items)
        {
        }

        /// <summary>Adds <paramref name="item"/> unless the collection holds it already.</summary>
        public bool AddNotContained(T item)
        {
            if (Contains(item))
            {
                return false;
            }
            Add(item);
            return true;
        }
    }

    /// <summary>
    /// Offers suggestions of values (e.g. values used before) while one is typed.
    /// </summary>
    public interface ISuggestionsService
    {
        /// <summary>The values to suggest.</summary>
        Task<IEnumerable<object>> GetSuggestions();

        /// <summary>Remembers <paramref name="suggestion"/> as a value to suggest.</summary>
        void AddSuggestion(object suggestion);

        /// <summary>Tells the service a suggestion was chosen (null when the choice was cleared).</summary>
        void OnSuggestionUsed(object suggestion);

        /// <summary>Forgets one suggestion.</summary>
        Task RemoveSuggestion(object suggestion);

        /// <summary>Forgets all suggestions.</summary>
        Task ClearSuggestions();

        /// <summary>Raised when the suggestions must be asked again.</summary>
        event EventHandler OnOutdated;
    }
}
