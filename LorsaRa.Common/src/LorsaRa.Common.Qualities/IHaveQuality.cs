namespace LorsaRa.Common.Qualities
{
    /// <summary>
    /// Something that carries the unit its value is given in.
    /// </summary>
    public interface IHaveQuality
    {
        /// <summary>The unit of the value.</summary>
        IQuality Quality { get; }
    }

    /// <summary>
    /// Something whose unit can be changed; setting <see cref="Quality"/> converts the value.
    /// </summary>
    public interface IHaveQualityWritable : IHaveQuality
    {
        /// <summary>The unit of the value; a new unit converts the value into it.</summary>
        new IQuality Quality { get; set; }
    }
}
