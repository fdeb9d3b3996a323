using System.Reflection;
using System.Runtime.Serialization;

namespace welveVia
{
    /// <summary>
    /// The geometry of a coil pack: a copy of its catalogue row XML_GEOMETRY, found with its plant
    /// and tube type (see Geometries).
    /// </summary>
    [DataContract()]
    internal class Geometry : XML_GEOMETRY
    {
        internal Geometry()
        {
        }

        /// <summary>
        /// Copy of another geometry; a null one gives an empty geometry.
        /// </summary>
        internal Geometry(Geometry g)
        {
            CopyFrom(g);
        }

        internal Geometry(XML_GEOMETRY g, XML_T_PLANT p, XML_TIPO_TUBO tb)
        {
            CopyFrom(g);
        }

        /// <summary>
        /// Copies every catalogue value of the row.
        /// </summary>
        private void CopyFrom(XML_GEOMETRY g)
        {
            if (g == null)
                return;
            foreach (PropertyInfo property in typeof(XML_GEOMETRY).GetProperties(BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public))
            {
                if (property.CanRead && property.CanWrite)
                    property.SetValue(this, property.GetValue(g));
            }
        }
    }
}
