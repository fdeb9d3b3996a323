namespace LorsaRa.Common.XML
{
    /// <summary>
    /// How a value is stored by <see cref="ISerializationData"/>. Values may be combined.
    /// </summary>
    [Flags]
    public enum SerializationType
    {
        /// <summary>The writer decides: simple values by value, objects by reference.</summary>
        NotDefined = 0,
        /// <summary>A simple value stored as an attribute of the owner's element.</summary>
        Attribute = 1,
        /// <summary>Stored as its own element.</summary>
        Element = 2,
        /// <summary>Stored as an element even where an attribute would do.</summary>
        ElementOnlyAlways = 4,
        /// <summary>Stored by value: a full copy is written even if the object was written before.</summary>
        Value = 8,
        /// <summary>Stored by reference: an object written before is stored as a reference to it.</summary>
        Reference = 16,
        /// <summary>The value of a property, stored by value.</summary>
        ValueProperty = 32,
        /// <summary>Only simple values are expected.</summary>
        SimpleTypes = 64,
        /// <summary>The declared type is stored, not the runtime type.</summary>
        StaticType = 128,
        /// <summary>The value must be present when read back.</summary>
        Required = 256,
        /// <summary>Formatted with the invariant culture.</summary>
        Invariant = 512,
        /// <summary>Stored in full, with its type.</summary>
        Full = 1024,
        /// <summary>Stored as the inner value of the element.</summary>
        InnerValue = 2048,
        /// <summary>A definition shared by several owners; stored by reference.</summary>
        Definition = 4096,
        /// <summary>A value the activator passes to the constructor.</summary>
        Constructor = 8192,
    }
}
