namespace LorsaRa.Common.Qualities
{
    /// <summary>
    /// A value together with its unit.
    /// </summary>
    public interface IQualifiedValue<T> : IHaveQuality
    {
        /// <summary>The value in <see cref="IHaveQuality.Quality"/>.</summary>
        T Value { get; }

        /// <summary>The value converted into <paramref name="quality"/>.</summary>
        T ConvertTo(IQuality quality);
    }

    /// <summary>
    /// A value with its unit, both of which can be changed.
    /// </summary>
    public interface IQualifiedValueWritable<T> : IQualifiedValue<T>, IHaveQualityWritable
    {
        /// <summary>The value in <see cref="IHaveQuality.Quality"/>.</summary>
        new T Value { get; set; }
    }
}
