using System.Runtime.Serialization;

namespace welveVia
{
    /// <summary>
    /// One circuit split of the catalogue T_SUDD_CIRCUITI. A [DataMember] name is its element name in the
    /// catalogue XML.
    /// </summary>
    [DataContract()]
    internal class XML_T_SUDD_CIRCUITO
    {
        [DataMember]
        internal int ID { get; set; }
        [DataMember]
        internal string SPLIT { get; set; }
        [DataMember]
        internal double SPLIT1 { get; set; }
        [DataMember]
        internal double SPLIT2 { get; set; }
        [DataMember]
        internal double SPLIT3 { get; set; }
        [DataMember]
        internal double SPLIT4 { get; set; }
        [DataMember]
        internal int NC { get; set; }

        internal XML_T_SUDD_CIRCUITO()
        {
        }

        /// <summary>
        /// Copy of another row; a null row gives an empty one.
        /// </summary>
        internal XML_T_SUDD_CIRCUITO(XML_T_SUDD_CIRCUITO source)
        {
            if (source != null)
            {
                ID = source.ID;
                SPLIT = source.SPLIT;
                SPLIT1 = source.SPLIT1;
                SPLIT2 = source.SPLIT2;
                SPLIT3 = source.SPLIT3;
                SPLIT4 = source.SPLIT4;
                NC = source.NC;
            }
        }
    }
}
