/*
 * Declares a block of properties on the partial Variables class, mostly double values plus three
 * strings and one int, each marked [DataMember] so that data contract serialization reads and
 * writes it by its property name. The file has no logic: values enter through the setters, whether
 * set by code or during deserialization, and leave through the getters with no checks. From SVY_SA
 * onward the properties repeat in nine groups, each tying a two-letter suffix to an index from 1
 * to 9.
 */
using System.Runtime.Serialization;


namespace welveVia
{
    internal partial class Variables
    {
        /// <summary>
        /// No DataMember here sets Name, so each element is stored under its property name.
        /// Renaming a property changes that name, and data saved under the old name no longer fills
        /// it. IsRequired is left false, so a stream that lacks an element leaves the property at
        /// its type's default, 0 for a double.
        /// </summary>
        [DataMember]
        internal double NU_COL_TOT { get; set; }


        [DataMember]
        internal double NU_RA_UT { get; set; }


        [DataMember]
        internal double NU_RIQ { get; set; }


        [DataMember]
        internal double NU_SP_TOT { get; set; }
        /// <summary>
        /// No DataMember sets Order, so these members are serialized in alphabetical order of name,
        /// not declaration order. Moving a declaration within the file does not change the output.
        /// </summary>
        [DataMember]
        internal double NU_C1R { get; set; }
        [DataMember]
        internal double NU_MOD_COP { get; set; }
        [DataMember]
        internal double NU_PIA_GZ_CO { get; set; }
        [DataMember]
        internal double DM_SV_COP { get; set; }
        [DataMember]
        internal double DM_XFT_COP { get; set; }
        [DataMember]
        internal double DM_LG_QUA { get; set; }
        /// <summary>
        /// PN_LAM_CO is a string, so when its element is absent it deserializes to null, and
        /// readers must allow for that.
        /// </summary>
        [DataMember]
        internal string PN_LAM_CO { get; set; }
        [DataMember]
        internal double KG_M2_CO { get; set; }
        [DataMember]
        internal double NU_FPG { get; set; }
        [DataMember]
        internal double NU_STR_JT { get; set; }
        [DataMember]
        internal double NU_HDR_BOX { get; set; }
        [DataMember]
        internal double NU_RB_BOX { get; set; }
        [DataMember]
        internal double NU_Z1V { get; set; }
        [DataMember]
        internal double NU_OTH_JT { get; set; }
        /// <summary>
        /// NU_COL is the one int among these members, so its stored value must be a whole number
        /// within int range to be read back. The neighbouring counts are double and accept
        /// fractions.
        /// </summary>
        [DataMember]
        internal int NU_COL { get; set; }
        [DataMember]
        internal double NU_FORM { get; set; }
        [DataMember]
        internal double DM_LG_M2 { get; set; }
        /// <summary>
        /// DM_X_SP_C1 is the only property here with a named backing field, dmXSpC1. The getter and
        /// setter pass the value through unchanged, so a write through either the property or the
        /// field is seen through the other.
        /// </summary>
        [DataMember]
        internal double DM_X_SP_C1
        {
            // Deserialization writes the dmXSpC1 field through this setter.
            get { return dmXSpC1; }
            set { dmXSpC1 = value; }
        }
        [DataMember]
        internal double DM_LG_TU_CO { get; set; }
        [DataMember]
        internal double KG_TU_COL { get; set; }
        [DataMember]
        internal double NU_NIP { get; set; }
        [DataMember]
        internal double NU_NIP_DRT { get; set; }
        [DataMember]
        internal double NU_NIP_CRV { get; set; }
        [DataMember]
        internal double NU_RA_ALI { get; set; }
        [DataMember]
        internal double DM_LG_TU_NI { get; set; }
        [DataMember]
        internal double KG_TU_NIP { get; set; }
        [DataMember]
        internal double NU_AT_FI { get; set; }
        [DataMember]
        internal double KG_ML_NIP { get; set; }
        [DataMember]
        internal double KG_LAM_EPL { get; set; }
        [DataMember]
        internal double KG_LAM_COP { get; set; }
        [DataMember]
        internal double KG_LAM_PGZ { get; set; }
        /// <summary>
        /// PN_LAM_SP and PN_LAM_PG are strings like PN_LAM_CO and have the same null default when
        /// they are missing from the stream.
        /// </summary>
        [DataMember]
        internal string PN_LAM_SP { get; set; }
        [DataMember]
        internal string PN_LAM_PG { get; set; }
        [DataMember]
        internal double KG_M2_LAM_SP { get; set; }
        [DataMember]
        internal double KG_M2_LAM_CO { get; set; }
        [DataMember]
        internal double KG_M2_LAM_PG { get; set; }
        [DataMember]
        internal double DM_ZR_UR { get; set; }
        /// <summary>
        /// Each group has an SVY_ and SVX_ pair, the KG_LAM_ value with the same suffix, and MA_PZ_
        /// and MA_PG_ values carrying the group's index. SA goes with 1 here, then SP 2, SI 3, CS
        /// 4, CI 5, PG 6, PA 7, PP 8 and HB 9.
        /// </summary>
        [DataMember]
        internal double SVY_SA { get; set; }
        [DataMember]
        internal double SVX_SA { get; set; }
        [DataMember]
        internal double KG_LAM_SA { get; set; }
        [DataMember]
        internal double MA_PZ_AG1 { get; set; }
        [DataMember]
        internal double MA_PZ_FO1 { get; set; }
        [DataMember]
        internal double MA_PG_LP1 { get; set; }
        [DataMember]
        internal double MA_PG_PT1 { get; set; }
        [DataMember]
        internal double MA_PG_CM1 { get; set; }
        [DataMember]
        internal double MA_PG_PI1 { get; set; }
        [DataMember]
        internal double SVY_SP { get; set; }
        [DataMember]
        internal double SVX_SP { get; set; }
        [DataMember]
        internal double MA_PZ_AG2 { get; set; }
        [DataMember]
        internal double MA_PZ_FO2 { get; set; }
        [DataMember]
        internal double MA_PG_LP2 { get; set; }
        [DataMember]
        internal double MA_PG_PT2 { get; set; }
        [DataMember]
        internal double MA_PG_CM2 { get; set; }
        [DataMember]
        internal double MA_PG_PI2 { get; set; }
        /// <summary>
        /// KG_LAM_SP sits after the index-2 values rather than beside SVY_SP. Members are
        /// serialized by name, so this placement does not affect the output.
        /// </summary>
        [DataMember]
        internal double KG_LAM_SP { get; set; }
        [DataMember]
        internal double SVY_SI { get; set; }
        [DataMember]
        internal double SVX_SI { get; set; }
        [DataMember]
        internal double KG_LAM_SI { get; set; }
        [DataMember]
        internal double MA_PZ_AG3 { get; set; }
        [DataMember]
        internal double MA_PZ_FO3 { get; set; }
        [DataMember]
        internal double MA_PG_LP3 { get; set; }
        [DataMember]
        internal double MA_PG_PT3 { get; set; }
        [DataMember]
        internal double MA_PG_CM3 { get; set; }
        [DataMember]
        internal double MA_PG_PI3 { get; set; }
        [DataMember]
        internal double SVY_CS { get; set; }
        [DataMember]
        internal double SVX_CS { get; set; }
        [DataMember]
        internal double KG_LAM_CS { get; set; }
        [DataMember]
        internal double MA_PZ_AG4 { get; set; }
        [DataMember]
        internal double MA_PZ_FO4 { get; set; }
        [DataMember]
        internal double MA_PG_LP4 { get; set; }
        [DataMember]
        internal double MA_PG_PT4 { get; set; }
        [DataMember]
        internal double MA_PG_CM4 { get; set; }
        [DataMember]
        internal double MA_PG_PI4 { get; set; }
        [DataMember]
        internal double SVY_CI { get; set; }
        [DataMember]
        internal double SVX_CI { get; set; }
        [DataMember]
        internal double KG_LAM_CI { get; set; }
        [DataMember]
        internal double MA_PZ_AG5 { get; set; }
        [DataMember]
        internal double MA_PZ_FO5 { get; set; }
        [DataMember]
        internal double MA_PG_LP5 { get; set; }
        [DataMember]
        internal double MA_PG_PT5 { get; set; }
        [DataMember]
        internal double MA_PG_CM5 { get; set; }
        [DataMember]
        internal double MA_PG_PI5 { get; set; }
        [DataMember]
        internal double SVY_PG { get; set; }
        [DataMember]
        internal double SVX_PG { get; set; }
        /// <summary>
        /// KG_LAM_PG, KG_M2_LAM_PG and PN_LAM_PG are separate members with separate element names.
        /// Changing one never touches the others.
        /// </summary>
        [DataMember]
        internal double KG_LAM_PG { get; set; }
        [DataMember]
        internal double MA_PZ_AG6 { get; set; }
        [DataMember]
        internal double MA_PZ_FO6 { get; set; }
        [DataMember]
        internal double MA_PG_LP6 { get; set; }
        [DataMember]
        internal double MA_PG_PT6 { get; set; }
        [DataMember]
        internal double MA_PG_CM6 { get; set; }
        [DataMember]
        internal double MA_PG_PI6 { get; set; }
        [DataMember]
        internal double SVY_PA { get; set; }
        [DataMember]
        internal double SVX_PA { get; set; }
        [DataMember]
        internal double KG_LAM_PA { get; set; }
        [DataMember]
        internal double MA_PZ_AG7 { get; set; }
        [DataMember]
        internal double MA_PZ_FO7 { get; set; }
        [DataMember]
        internal double MA_PG_LP7 { get; set; }
        [DataMember]
        internal double MA_PG_PT7 { get; set; }
        [DataMember]
        internal double MA_PG_CM7 { get; set; }
        [DataMember]
        internal double MA_PG_PI7 { get; set; }
        [DataMember]
        internal double SVY_PP { get; set; }
        [DataMember]
        internal double SVX_PP { get; set; }
        [DataMember]
        internal double KG_LAM_PP { get; set; }
        [DataMember]
        internal double MA_PZ_AG8 { get; set; }
        [DataMember]
        internal double MA_PZ_FO8 { get; set; }
        [DataMember]
        internal double MA_PG_LP8 { get; set; }
        [DataMember]
        internal double MA_PG_PT8 { get; set; }
        [DataMember]
        internal double MA_PG_CM8 { get; set; }
        [DataMember]
        internal double MA_PG_PI8 { get; set; }
        /// <summary>
        /// SVY_HB, SVX_HB and KG_LAM_HB make up the last suffix group and pair with the index-9
        /// values that follow.
        /// </summary>
        [DataMember]
        internal double SVY_HB { get; set; }
        [DataMember]
        internal double SVX_HB { get; set; }
        [DataMember]
        internal double KG_LAM_HB { get; set; }
        /// <summary>
        /// As in every earlier group, the index-9 values are plain doubles with no range checks.
        /// </summary>
        [DataMember]
        internal double MA_PZ_AG9 { get; set; }
        [DataMember]
        internal double MA_PZ_FO9 { get; set; }
        [DataMember]
        internal double MA_PG_LP9 { get; set; }
        [DataMember]
        internal double MA_PG_PT9 { get; set; }
    }
}
