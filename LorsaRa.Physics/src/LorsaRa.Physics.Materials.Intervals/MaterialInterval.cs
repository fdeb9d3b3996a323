/*
 * Describes a set of media as a list of conditions on their properties, all of which must hold.
 * Conditions are kept in the children list of the base class and exposed as Conditions. Its
 * Activator creates an empty instance and restores no conditions itself.
 */
#region Using Directives

using LorsaRa.Common.Collections;
using LorsaRa.Common.Containments;
using LorsaRa.Common.XML;

#endregion

namespace LorsaRa.Physics.Materials.Intervals
{
    /// <summary>
    /// The media whose properties satisfy all of <see cref="ChildrenWritable{T}.Children"/> (e.g.
    /// <see cref="Helper.ToMaterialContainment{T}"/> of temperature and pressure intervals).
    /// </summary>
    public class MaterialInterval : ChildrenWritable<IContainment<DynamicProperties>>, IMaterialInterval
    {
        #region Properties

        public IEnumerable<IContainment<DynamicProperties>> Conditions => Children;

        #endregion

        #region Methods

        public bool Contains(DynamicProperties material)
        {
            // A null medium is never contained; with no conditions every non-null medium is.
            return material != null && Children.All(c => c.Contains(material));
        }

        #endregion

        #region Nested Types

        public new class Activator : ChildrenWritable<IContainment<DynamicProperties>>.Activator
        {
            /// <summary>
            /// Takes nothing from the data.
            /// </summary>
            public override object CreateObject(IDeserializationData data) => new MaterialInterval();
        }

        #endregion
    }
}
