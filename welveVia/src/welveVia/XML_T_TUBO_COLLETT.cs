/*
 * Holds one header tube row of a catalogue as a data contract that a DataContractSerializer reads
 * from and writes to XML. Many properties carry readable names in code and map to the catalogue's
 * element names through DataMember Name. The rest keep the element name as the property name.
 * Elements are ordered alphabetically by their XML names, not by the C# names or the declaration
 * order. A copy constructor lets callers clone a row field by field.
 */
using System.Runtime.Serialization;

namespace welveVia
{
    /// <summary>
    /// One header (collector) tube of the catalogue T_TUBI_COLLETT. A [DataMember] name is its element name in the
    /// catalogue XML.
    /// </summary>
    [DataContract()]
    internal class XML_T_TUBO_COLLETT
    {
        /// <summary>
        /// Where Name is given, the property can be renamed in code without changing the XML. The
        /// string in Name decides both the element and its position in the sorted order. Here the
        /// property Id is read and written as the element ID.
        /// </summary>
        [DataMember(Name = "ID")]
        internal int Id { get; set; }
        [DataMember]
        internal string PN_TU_COL { get; set; }
        [DataMember]
        internal string COIL_USE { get; set; }
        /// <summary>
        /// NominalDiameter, AfterDiameter, FilterAttachMaterial and HeaderSizeRef have no Name, so
        /// their elements carry these mixed-case names. Names are matched case-sensitively, so an
        /// element spelled NOMINALDIAMETER is not matched and the property stays 0.
        /// </summary>
        [DataMember]
        internal double NominalDiameter { get; set; }
        [DataMember(Name = "DE_FIL_CO")]
        internal string FilmCode { get; set; }
        [DataMember(Name = "OP_HDR_SZ_ID")]
        internal int HeaderSizeId { get; set; }
        [DataMember(Name = "OP_08")]
        internal int OperationCode08 { get; set; }
        [DataMember(Name = "M_HD_MTL")]
        internal string HeadMaterial { get; set; }
        /// <summary>
        /// CoilDiameter is stored under the element DM_DIA_C, the same element name the DM_DIA_C
        /// property of XML_T_PRESSA uses.
        /// </summary>
        [DataMember(Name = "DM_DIA_C")]
        internal double CoilDiameter { get; set; }
        [DataMember]
        internal double SP_COLL { get; set; }
        [DataMember]
        internal double KG_ML_COL { get; set; }
        [DataMember]
        internal double OP_PRESS { get; set; }
        [DataMember]
        internal string DESCRIZIONE { get; set; }
        [DataMember(Name = "DM_X_SV_AF")]
        internal double ValveAfterDiameter { get; set; }
        /// <summary>
        /// Because elements sort by ordinal name and AfterDiameter is the only name starting with
        /// A, it is the first element of every written row. A catalogue that places it elsewhere
        /// loses its value on reading.
        /// </summary>
        [DataMember]
        internal double AfterDiameter { get; set; }
        [DataMember(Name = "PN_ATT_FIL")]
        internal string FilterAttachCode { get; set; }
        [DataMember]
        internal string FilterAttachMaterial { get; set; }
        [DataMember(Name = "PN_MAN_FF")]
        internal string FlangeCode { get; set; }
        [DataMember(Name = "PN_FL_16")]
        internal string Flange16Code { get; set; }
        [DataMember]
        internal string PN_VICT { get; set; }
        [DataMember]
        internal string PN_DISC { get; set; }
        [DataMember]
        internal string MA_SP_FORM { get; set; }
        [DataMember(Name = "T_HD_LV_BB")]
        internal double HeadLevelThickness { get; set; }
        [DataMember(Name = "T_HD_PM_BB")]
        internal double HeadPmThickness { get; set; }
        [DataMember]
        internal double DM_SV_FORM { get; set; }
        [DataMember(Name = "MA_45_JT")]
        internal string Joint45Material { get; set; }
        [DataMember]
        internal double GR_LEGA { get; set; }
        [DataMember(Name = "MA_CO_SCA")]
        internal double ScaleCoefficient { get; set; }
        [DataMember]
        internal double DM_GAP_3P { get; set; }
        [DataMember(Name = "DM_MN_FO_BB")]
        internal double MinForeBound { get; set; }
        [DataMember(Name = "DM_MN_NP_BB")]
        internal double MinNextBound { get; set; }
        [DataMember(Name = "DDM_NI_BB")]
        internal double NiBound { get; set; }
        /// <summary>
        /// M005, M006 and M007 map to Note005, Note006 and Note007 in turn. As strings, they are
        /// null when the element is missing.
        /// </summary>
        [DataMember(Name = "M005")]
        internal string Note005 { get; set; }
        [DataMember(Name = "M006")]
        internal string Note006 { get; set; }
        [DataMember(Name = "M007")]
        internal string Note007 { get; set; }
        [DataMember(Name = "OP_32")]
        internal int OperationCode32 { get; set; }
        [DataMember(Name = "OP_66")]
        internal int OperationCode66 { get; set; }
        [DataMember]
        internal string DESCR_OD { get; set; }
        [DataMember]
        internal string TB_USE { get; set; }
        [DataMember]
        internal int HeaderSizeRef { get; set; }
        [DataMember]
        internal int IDPLANT { get; set; }

        /// <summary>
        /// Used to build new rows in code. A DataContractSerializer creates deserialized rows
        /// without running it, so defaults set here would not reach them.
        /// </summary>
        internal XML_T_TUBO_COLLETT()
        {
        }

        /// <summary>
        /// Copy of another row; a null row gives an empty one.
        /// </summary>
        internal XML_T_TUBO_COLLETT(XML_T_TUBO_COLLETT source)
        {
            // With a null source every property keeps its default: the six ints are 0, every
            // double is 0.0 and every string is null.
            if (source != null)
            {
                // The copy is field by field and shares nothing mutable, because each member is an
                // int, a double or an immutable string. A property added to the class must also be
                // added to this list, or its copies will hold the default.
                Id = source.Id;
                PN_TU_COL = source.PN_TU_COL;
                COIL_USE = source.COIL_USE;
                NominalDiameter = source.NominalDiameter;
                FilmCode = source.FilmCode;
                HeaderSizeId = source.HeaderSizeId;
                OperationCode08 = source.OperationCode08;
                HeadMaterial = source.HeadMaterial;
                CoilDiameter = source.CoilDiameter;
                SP_COLL = source.SP_COLL;
                KG_ML_COL = source.KG_ML_COL;
                OP_PRESS = source.OP_PRESS;
                DESCRIZIONE = source.DESCRIZIONE;
                ValveAfterDiameter = source.ValveAfterDiameter;
                AfterDiameter = source.AfterDiameter;
                FilterAttachCode = source.FilterAttachCode;
                FilterAttachMaterial = source.FilterAttachMaterial;
                FlangeCode = source.FlangeCode;
                Flange16Code = source.Flange16Code;
                PN_VICT = source.PN_VICT;
                PN_DISC = source.PN_DISC;
                MA_SP_FORM = source.MA_SP_FORM;
                HeadLevelThickness = source.HeadLevelThickness;
                HeadPmThickness = source.HeadPmThickness;
                DM_SV_FORM = source.DM_SV_FORM;
                Joint45Material = source.Joint45Material;
                GR_LEGA = source.GR_LEGA;
                ScaleCoefficient = source.ScaleCoefficient;
                DM_GAP_3P = source.DM_GAP_3P;
                MinForeBound = source.MinForeBound;
                MinNextBound = source.MinNextBound;
                NiBound = source.NiBound;
                Note005 = source.Note005;
                Note006 = source.Note006;
                Note007 = source.Note007;
                OperationCode32 = source.OperationCode32;
                OperationCode66 = source.OperationCode66;
                DESCR_OD = source.DESCR_OD;
                TB_USE = source.TB_USE;
                HeaderSizeRef = source.HeaderSizeRef;
                IDPLANT = source.IDPLANT;
            }
        }
    }
}
