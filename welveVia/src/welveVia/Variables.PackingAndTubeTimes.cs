/*
 * Holds a long flat set of named numbers and two strings as auto-properties of the partial
 * Variables class, with no methods, defaults or checks, so each property simply keeps whatever
 * value is assigned or deserialized. Every property carries [DataMember], which lets a data
 * contract serializer read and write it even though it is internal, when the class is serialized
 * as a data contract. Because the class is partial, each property name here must stay unique
 * across all declarations of Variables.
 */
using welveVia;
using System.Runtime.Serialization;

namespace welveVia
{
    internal partial class Variables
    {
        /// <summary>
        /// No Name is given, so the serialized member name is the property name itself; renaming a
        /// property changes the stored name, and data saved earlier would no longer fill it unless
        /// Name is set to the old name.
        /// </summary>
        [DataMember]
        internal double MA_PG_CM9 { get; set; }

        [DataMember]
        internal double MA_PG_PI9 { get; set; }

        [DataMember]
        internal double SVY_RB { get; set; }

        [DataMember]
        internal double SVX_RB { get; set; }

        [DataMember]
        internal double KG_LAM_RB { get; set; }

        [DataMember]
        internal double MA_PZ_AG10 { get; set; }

        [DataMember]
        internal double MA_PZ_FO10 { get; set; }

        [DataMember]
        internal double MA_PG_LP10 { get; set; }

        [DataMember]
        internal double MA_PG_PT10 { get; set; }

        [DataMember]
        internal double MA_PG_CM10 { get; set; }

        [DataMember]
        internal double MA_PG_PI10 { get; set; }

        [DataMember]
        internal double SVY_DP { get; set; }

        [DataMember]
        internal double SVX_DP { get; set; }

        [DataMember]
        internal double KG_LAM_DP { get; set; }

        [DataMember]
        internal double MA_PZ_AG11 { get; set; }

        [DataMember]
        internal double MA_PZ_FO11 { get; set; }

        [DataMember]
        internal double MA_PG_LP11 { get; set; }

        [DataMember]
        internal double MA_PG_PT11 { get; set; }

        [DataMember]
        internal double MA_PG_CM11 { get; set; }

        [DataMember]
        internal double MA_PG_PI11 { get; set; }

        /// <summary>
        /// No member sets Order, so a data contract serializer writes these members in alphabetical
        /// order by name rather than in declaration order; moving declarations around here does not
        /// change the serialized output.
        /// </summary>
        [DataMember]
        internal double NU_LFT_LUG { get; set; }

        [DataMember]
        internal double DM_LU_PACK { get; set; }

        [DataMember]
        internal double DM_LA_PACK { get; set; }

        [DataMember]
        internal double DM_AL_PACK { get; set; }

        [DataMember]
        internal double NU_MOR { get; set; }

        [DataMember]
        internal double VOL_MOR { get; set; }

        [DataMember]
        internal double NU_TA_BA_L { get; set; }

        [DataMember]
        internal double NU_TA_BA_T { get; set; }

        [DataMember]
        internal double NU_TA_LA_V { get; set; }

        [DataMember]
        internal double NU_TA_LA_O { get; set; }

        [DataMember]
        internal double NU_TA_SU_L { get; set; }

        [DataMember]
        internal double NU_TA_SU_T { get; set; }

        /// <summary>
        /// IsRequired is not set, so when stored data lacks one of these members, deserialization
        /// leaves it at its default value, which is 0 for a double, without raising an error.
        /// </summary>
        [DataMember]
        internal double VOL_TAV { get; set; }

        [DataMember]
        internal double VOL_TAV1 { get; set; }

        [DataMember]
        internal double VOL_TAV2 { get; set; }

        [DataMember]
        internal double VOL_TAV3 { get; set; }

        [DataMember]
        internal double VOL_TAV4 { get; set; }

        [DataMember]
        internal double VOL_TAV5 { get; set; }

        [DataMember]
        internal double VOL_TAV6 { get; set; }

        [DataMember]
        internal double NU_COIL_PACK { get; set; }

        /// <summary>
        /// Strings default to null rather than to an empty string, and with EmitDefaultValue left
        /// at its default, a null is still written out as an explicit null element.
        /// </summary>
        [DataMember]
        internal string PN_TAV { get; set; }

        [DataMember]
        internal string PN_MOR { get; set; }

        /// <summary>
        /// Declared as int, unlike the doubles around it; changing a member's type between int and
        /// double changes the data contract and can make previously saved values fail to load.
        /// </summary>
        [DataMember]
        internal int MA_HD_VE { get; set; }

        [DataMember]
        internal double DM_SU_SA { get; set; }

        [DataMember]
        internal double DM_SU_HD { get; set; }

        [DataMember]
        internal double DM_SU_VE { get; set; }

        [DataMember]
        internal double GR_VE_HD { get; set; }

        [DataMember]
        internal double T_TU_11 { get; set; }

        [DataMember]
        internal double T_TU_12 { get; set; }

        [DataMember]
        internal double T_TU_13 { get; set; }

        [DataMember]
        internal double T_TU_14 { get; set; }

        [DataMember]
        internal double T_TU_15 { get; set; }

        [DataMember]
        internal double T_TU_16 { get; set; }

        [DataMember]
        internal double T_TU_1 { get; set; }

        [DataMember]
        internal double TM_TU_DR { get; set; }

        [DataMember]
        internal double TU_TU_DR { get; set; }

        [DataMember]
        internal double T_TU_21 { get; set; }

        [DataMember]
        internal double T_TU_22 { get; set; }

        [DataMember]
        internal double T_TU_23 { get; set; }

        [DataMember]
        internal double T_TU_24 { get; set; }

        [DataMember]
        internal double T_TU_25 { get; set; }

        [DataMember]
        internal double T_TU_26 { get; set; }

        [DataMember]
        internal double T_TU_2 { get; set; }

        [DataMember]
        internal double TM_HP_ST { get; set; }

        [DataMember]
        internal double TU_HP_ST { get; set; }

        [DataMember]
        internal double T_TU_31 { get; set; }

        [DataMember]
        internal double T_TU_32 { get; set; }

        [DataMember]
        internal double T_TU_33 { get; set; }

        [DataMember]
        internal double T_TU_34 { get; set; }

        [DataMember]
        internal double T_TU_35 { get; set; }

        [DataMember]
        internal double T_TU_36 { get; set; }

        [DataMember]
        internal double T_TU_3 { get; set; }

        [DataMember]
        internal double TM_TU_PM { get; set; }

        [DataMember]
        internal double TU_TU_PM { get; set; }

        [DataMember]
        internal double TM_HP_PT { get; set; }

        [DataMember]
        internal double TU_HP_PT { get; set; }

        [DataMember]
        internal double TM_TU_LV { get; set; }

        [DataMember]
        internal double TU_TU_LV { get; set; }

        [DataMember]
        internal double TM_EX_PM { get; set; }

        [DataMember]
        internal double TU_EX_PM { get; set; }

        /// <summary>
        /// The setters do no validation, so negative, NaN or infinite doubles are stored and
        /// serialized exactly as given.
        /// </summary>
        [DataMember]
        internal double K_HAND { get; set; }

        [DataMember]
        internal double T_EX_LV1 { get; set; }

        [DataMember]
        internal double T_EX_LV2 { get; set; }

        [DataMember]
        internal double T_EX_LV3 { get; set; }

        [DataMember]
        internal double T_EX_LV4 { get; set; }

        [DataMember]
        internal double T_EX_LV5 { get; set; }

        [DataMember]
        internal double T_EX_LV6 { get; set; }

        [DataMember]
        internal double T_EX_LV7 { get; set; }

        [DataMember]
        internal double T_EX_LV8 { get; set; }

        [DataMember]
        internal double T_EX_LV9 { get; set; }

        [DataMember]
        internal double TU_EX_LV { get; set; }

        [DataMember]
        internal double TM_EX_LV { get; set; }

        [DataMember]
        internal double T_PR_RUN { get; set; }

        [DataMember]
        internal double VOL_PA_AL { get; set; }

        [DataMember]
        internal double T_PR_ROT { get; set; }

        [DataMember]
        internal double TM_PR_LV { get; set; }

        [DataMember]
        internal double TU_PR_LV { get; set; }

        [DataMember]
        internal double TM_PR_PM { get; set; }

        [DataMember]
        internal double TU_PR_PM { get; set; }

        [DataMember]
        internal double T_TU_PM { get; set; }

        [DataMember]
        internal double MA_EX_NCT { get; set; }

        [DataMember]
        internal double MA_EX_NCR { get; set; }

        [DataMember]
        internal double MA_EX_NC { get; set; }

        [DataMember]
        internal double DM_L_FIN { get; set; }

        [DataMember]
        internal double MA_MO_JIG { get; set; }

        [DataMember]
        internal double MA_PR_SIDE { get; set; }

        /// <summary>
        /// Like the other int members, this one deserializes to 0 when it is absent from stored
        /// data, so a stored 0 cannot be told apart from a missing value.
        /// </summary>
        [DataMember]
        internal int OP_25 { get; set; }

        [DataMember]
        internal int MA_PR_NU_PA { get; set; }

        [DataMember]
        internal int MA_PR_PPI { get; set; }

        [DataMember]
        internal int MA_PR_NU_IMP { get; set; }

        /// <summary>
        /// Each property is independent, so setting one never updates any related member; code that
        /// needs these values kept consistent has to assign each one itself.
        /// </summary>
        [DataMember]
        internal double T_MO_TR1 { get; set; }

        [DataMember]
        internal double T_MO_PO1 { get; set; }

        [DataMember]
        internal double T_MO_AS1 { get; set; }

        [DataMember]
        internal double T_MO_TR2 { get; set; }

        [DataMember]
        internal double T_MO_PO2 { get; set; }

        [DataMember]
        internal double T_MO_AS2 { get; set; }

        [DataMember]
        internal double T_MO_TR3 { get; set; }

        [DataMember]
        internal double T_MO_PO3 { get; set; }
    }
}
