/*
 * Holds one catalogue row as a data contract, where every property is a plain auto-property and
 * most element names come straight from the property names. Three properties use a C# name that
 * differs from their element name. A copy constructor clones a row member by member, and a
 * parameterless one serves code that builds rows directly.
 */
using System.Runtime.Serialization;

namespace welveVia
{
    /// <summary>
    /// One refrigerant distributor of the catalogue T_DISTRIBUZIONI. A [DataMember] name is its element name in the
    /// catalogue XML.
    /// </summary>
    [DataContract()]
    internal class XML_T_DISTRIBUZIONE
    {
        [DataMember]
        internal int ID { get; set; }
        [DataMember]
        internal int IDPLANT { get; set; }
        [DataMember]
        internal string BODY { get; set; }
        [DataMember]
        internal string CAPILLARY { get; set; }
        [DataMember]
        internal string DM_AT_DIST { get; set; }
        [DataMember]
        internal double DM_DMX_DIST { get; set; }
        [DataMember]
        internal double DM_D_AT_DIST { get; set; }
        [DataMember]
        internal double DM_D_DIST { get; set; }
        [DataMember]
        internal double DM_L_DIST { get; set; }
        [DataMember]
        internal double DM_L_JT_DIST { get; set; }
        [DataMember]
        internal double KG_DIST { get; set; }
        /// <summary>
        /// The Name argument keeps the elements called NV, OP_66 and OP_67 in the XML, so the C#
        /// names NetValue, Op66Code and Op67Code can change without affecting catalogue files.
        /// Removing Name would make the element names follow the C# names instead.
        /// </summary>
        [DataMember(Name = "NV")]
        internal double NetValue { get; set; }
        [DataMember(Name = "OP_66")]
        internal int Op66Code { get; set; }
        [DataMember(Name = "OP_67")]
        internal int Op67Code { get; set; }
        [DataMember]
        internal double DM_DMAX_PK { get; set; }

        /// <summary>
        /// The data-contract serializer does not call constructors when it reads a row, so this
        /// constructor runs only for rows created in code. Initialization placed here would not
        /// apply to loaded rows.
        /// </summary>
        internal XML_T_DISTRIBUZIONE()
        {
        }

        /// <summary>
        /// Copy of another row; a null row gives an empty one.
        /// </summary>
        internal XML_T_DISTRIBUZIONE(XML_T_DISTRIBUZIONE source)
        {
            // Each member is copied by assignment, and strings are immutable, so sharing them
            // leaves the copy independent of the source. A property added to the class stays at
            // its default in copies unless a line for it is added here.
            if (source != null)
            {
                ID = source.ID;
                IDPLANT = source.IDPLANT;
                BODY = source.BODY;
                CAPILLARY = source.CAPILLARY;
                DM_AT_DIST = source.DM_AT_DIST;
                DM_DMX_DIST = source.DM_DMX_DIST;
                DM_D_AT_DIST = source.DM_D_AT_DIST;
                DM_D_DIST = source.DM_D_DIST;
                DM_L_DIST = source.DM_L_DIST;
                DM_L_JT_DIST = source.DM_L_JT_DIST;
                KG_DIST = source.KG_DIST;
                NetValue = source.NetValue;
                Op66Code = source.Op66Code;
                Op67Code = source.Op67Code;
                DM_DMAX_PK = source.DM_DMAX_PK;
            }
        }
    }
}
