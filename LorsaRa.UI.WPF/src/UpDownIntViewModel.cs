namespace LorsaRa.UI.WPF
{
    /// <summary>
    /// A built-in up down view model for <see langword="int"/> values.
    /// </summary>
    public class UpDownIntViewModel : UpDownViewModel<int>
    {
        /// <summary>
        /// Constructs a new <see cref="UpDownIntViewModel"/>.
        /// </summary>
        public UpDownIntViewModel () : base("0")
        {
        }

        /// <summary>
        /// Constructs a new <see cref="UpDownIntViewModel"/>.
        /// </summary>
        /// <param name="model">The model.</param>
        public UpDownIntViewModel(int model) : base(model, model.ToString())
        {
        }

        /// <inheritdoc />
        protected override int AddValues(int first, int second)
        {
            // Unchecked int addition wraps around, so stepping up from int.MaxValue gives
            // int.MinValue.
            return first + second;
        }

        /// <inheritdoc />
        protected override int SubtractValues(int first, int second)
        {
            return first - second;
        }

        /// <inheritdoc />
        protected override bool TryParse(string textValue, out int value)
        {
            // On failure the out value is 0, but the caller only uses it when true is returned.
            return int.TryParse(textValue, out value);
        }
    }
}
