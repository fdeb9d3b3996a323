/*
 * Declares double-valued settings on the partial Variables class. Each is an internal
 * auto-property whose DataMember Name fixes the key a data-contract serializer reads it from and
 * writes it to. The keys follow regular families: a run of PG entries, then five groups tagged PA,
 * PP, HB, RB and DP that share one layout, then TM/TU sets for SM PM and LV, and finally header
 * entries under HD and H1. The members share no state and need no call order. Nothing here checks
 * a range or a unit.
 */
using System.Runtime.Serialization;

namespace welveVia
{
    partial class Variables
    {
        /// <summary>
        /// The PG run holds only LV entries, suffixed 22, 23, 24, 26 and 27. No group in this file
        /// has a suffix 25, so code that steps over these suffixes must use this exact list rather
        /// than a numeric range.
        /// </summary>
        [DataMember(Name = "T_SM_LV_PG22")]
        internal double TSmLvPg22 { get; set; }
        [DataMember(Name = "T_SM_LV_PG23")]
        internal double TSmLvPg23 { get; set; }
        [DataMember(Name = "T_SM_LV_PG24")]
        internal double TSmLvPg24 { get; set; }
        [DataMember(Name = "T_SM_LV_PG26")]
        internal double TSmLvPg26 { get; set; }
        [DataMember(Name = "T_SM_LV_PG27")]
        internal double TSmLvPg27 { get; set; }
        /// <summary>
        /// The PA, PP, HB, RB and DP groups share one layout. Each opens with an MA_SM_QT entry,
        /// then unsuffixed PM and LV entries, then PM/LV pairs for suffixes 1, 2 and 4, and LV-only
        /// entries for 21 to 24, 26 and 27. Adding a suffix to only one group makes it the odd one
        /// out among otherwise identical layouts.
        /// </summary>
        [DataMember(Name = "MA_SM_QT_PA")]
        internal double MaSmQtPa { get; set; }
        /// <summary>
        /// Suffix 3 is absent from these PM/LV pairs, as it is from T_HD_PM further down, so no
        /// member here carries a PM3 or LV3 key.
        /// </summary>
        [DataMember(Name = "T_SM_PM_PA")]
        internal double TSmPmPa { get; set; }
        [DataMember(Name = "T_SM_LV_PA")]
        internal double TSmLvPa { get; set; }
        [DataMember(Name = "T_SM_PM_PA1")]
        internal double TSmPmPa1 { get; set; }
        [DataMember(Name = "T_SM_LV_PA1")]
        internal double TSmLvPa1 { get; set; }
        [DataMember(Name = "T_SM_PM_PA2")]
        internal double TSmPmPa2 { get; set; }
        [DataMember(Name = "T_SM_LV_PA2")]
        internal double TSmLvPa2 { get; set; }
        [DataMember(Name = "T_SM_PM_PA4")]
        internal double TSmPmPa4 { get; set; }
        [DataMember(Name = "T_SM_LV_PA4")]
        internal double TSmLvPa4 { get; set; }
        /// <summary>
        /// From 21 upward the group has only LV keys; no PM counterpart is declared for these
        /// suffixes.
        /// </summary>
        [DataMember(Name = "T_SM_LV_PA21")]
        internal double TSmLvPa21 { get; set; }
        [DataMember(Name = "T_SM_LV_PA22")]
        internal double TSmLvPa22 { get; set; }
        [DataMember(Name = "T_SM_LV_PA23")]
        internal double TSmLvPa23 { get; set; }
        [DataMember(Name = "T_SM_LV_PA24")]
        internal double TSmLvPa24 { get; set; }
        [DataMember(Name = "T_SM_LV_PA26")]
        internal double TSmLvPa26 { get; set; }
        [DataMember(Name = "T_SM_LV_PA27")]
        internal double TSmLvPa27 { get; set; }
        /// <summary>
        /// A data-contract serializer matches the Name strings, not the C# identifiers, against
        /// stored data, and it matches on the exact text, including case. Renaming a property
        /// therefore leaves stored data readable. Editing a Name string stops the old key from
        /// filling the property.
        /// </summary>
        [DataMember(Name = "MA_SM_QT_PP")]
        internal double MaSmQtPp { get; set; }
        [DataMember(Name = "T_SM_PM_PP")]
        internal double TSmPmPp { get; set; }
        [DataMember(Name = "T_SM_LV_PP")]
        internal double TSmLvPp { get; set; }
        [DataMember(Name = "T_SM_PM_PP1")]
        internal double TSmPmPp1 { get; set; }
        [DataMember(Name = "T_SM_LV_PP1")]
        internal double TSmLvPp1 { get; set; }
        [DataMember(Name = "T_SM_PM_PP2")]
        internal double TSmPmPp2 { get; set; }
        [DataMember(Name = "T_SM_LV_PP2")]
        internal double TSmLvPp2 { get; set; }
        [DataMember(Name = "T_SM_PM_PP4")]
        internal double TSmPmPp4 { get; set; }
        [DataMember(Name = "T_SM_LV_PP4")]
        internal double TSmLvPp4 { get; set; }
        [DataMember(Name = "T_SM_LV_PP21")]
        internal double TSmLvPp21 { get; set; }
        [DataMember(Name = "T_SM_LV_PP22")]
        internal double TSmLvPp22 { get; set; }
        [DataMember(Name = "T_SM_LV_PP23")]
        internal double TSmLvPp23 { get; set; }
        [DataMember(Name = "T_SM_LV_PP24")]
        internal double TSmLvPp24 { get; set; }
        [DataMember(Name = "T_SM_LV_PP26")]
        internal double TSmLvPp26 { get; set; }
        [DataMember(Name = "T_SM_LV_PP27")]
        internal double TSmLvPp27 { get; set; }
        /// <summary>
        /// With a data-contract serializer, members that set no Order are written in alphabetical
        /// order of their Name. The grouping in this file therefore does not decide where an entry
        /// appears in the output.
        /// </summary>
        [DataMember(Name = "MA_SM_QT_HB")]
        internal double MaSmQtHb { get; set; }
        [DataMember(Name = "T_SM_PM_HB")]
        internal double TSmPmHb { get; set; }
        [DataMember(Name = "T_SM_LV_HB")]
        internal double TSmLvHb { get; set; }
        [DataMember(Name = "T_SM_PM_HB1")]
        internal double TSmPmHb1 { get; set; }
        [DataMember(Name = "T_SM_LV_HB1")]
        internal double TSmLvHb1 { get; set; }
        [DataMember(Name = "T_SM_PM_HB2")]
        internal double TSmPmHb2 { get; set; }
        [DataMember(Name = "T_SM_LV_HB2")]
        internal double TSmLvHb2 { get; set; }
        [DataMember(Name = "T_SM_PM_HB4")]
        internal double TSmPmHb4 { get; set; }
        [DataMember(Name = "T_SM_LV_HB4")]
        internal double TSmLvHb4 { get; set; }
        [DataMember(Name = "T_SM_LV_HB21")]
        internal double TSmLvHb21 { get; set; }
        [DataMember(Name = "T_SM_LV_HB22")]
        internal double TSmLvHb22 { get; set; }
        [DataMember(Name = "T_SM_LV_HB23")]
        internal double TSmLvHb23 { get; set; }
        [DataMember(Name = "T_SM_LV_HB24")]
        internal double TSmLvHb24 { get; set; }
        [DataMember(Name = "T_SM_LV_HB26")]
        internal double TSmLvHb26 { get; set; }
        [DataMember(Name = "T_SM_LV_HB27")]
        internal double TSmLvHb27 { get; set; }
        /// <summary>
        /// Each value is a double with no initializer, so a value that is never assigned or read in
        /// holds 0.0. Nothing here can tell a key missing from stored data apart from one stored as
        /// zero.
        /// </summary>
        [DataMember(Name = "MA_SM_QT_RB")]
        internal double MaSmQtRb { get; set; }
        [DataMember(Name = "T_SM_PM_RB")]
        internal double TSmPmRb { get; set; }
        [DataMember(Name = "T_SM_LV_RB")]
        internal double TSmLvRb { get; set; }
        [DataMember(Name = "T_SM_PM_RB1")]
        internal double TSmPmRb1 { get; set; }
        [DataMember(Name = "T_SM_LV_RB1")]
        internal double TSmLvRb1 { get; set; }
        [DataMember(Name = "T_SM_PM_RB2")]
        internal double TSmPmRb2 { get; set; }
        [DataMember(Name = "T_SM_LV_RB2")]
        internal double TSmLvRb2 { get; set; }
        [DataMember(Name = "T_SM_PM_RB4")]
        internal double TSmPmRb4 { get; set; }
        [DataMember(Name = "T_SM_LV_RB4")]
        internal double TSmLvRb4 { get; set; }
        [DataMember(Name = "T_SM_LV_RB21")]
        internal double TSmLvRb21 { get; set; }
        [DataMember(Name = "T_SM_LV_RB22")]
        internal double TSmLvRb22 { get; set; }
        [DataMember(Name = "T_SM_LV_RB23")]
        internal double TSmLvRb23 { get; set; }
        [DataMember(Name = "T_SM_LV_RB24")]
        internal double TSmLvRb24 { get; set; }
        [DataMember(Name = "T_SM_LV_RB26")]
        internal double TSmLvRb26 { get; set; }
        [DataMember(Name = "T_SM_LV_RB27")]
        internal double TSmLvRb27 { get; set; }
        /// <summary>
        /// As doubles, these properties also accept NaN and infinities; no setter here rejects
        /// them.
        /// </summary>
        [DataMember(Name = "MA_SM_QT_DP")]
        internal double MaSmQtDp { get; set; }
        [DataMember(Name = "T_SM_PM_DP")]
        internal double TSmPmDp { get; set; }
        [DataMember(Name = "T_SM_LV_DP")]
        internal double TSmLvDp { get; set; }
        [DataMember(Name = "T_SM_PM_DP1")]
        internal double TSmPmDp1 { get; set; }
        [DataMember(Name = "T_SM_LV_DP1")]
        internal double TSmLvDp1 { get; set; }
        [DataMember(Name = "T_SM_PM_DP2")]
        internal double TSmPmDp2 { get; set; }
        [DataMember(Name = "T_SM_LV_DP2")]
        internal double TSmLvDp2 { get; set; }
        [DataMember(Name = "T_SM_PM_DP4")]
        internal double TSmPmDp4 { get; set; }
        [DataMember(Name = "T_SM_LV_DP4")]
        internal double TSmLvDp4 { get; set; }
        [DataMember(Name = "T_SM_LV_DP21")]
        internal double TSmLvDp21 { get; set; }
        [DataMember(Name = "T_SM_LV_DP22")]
        internal double TSmLvDp22 { get; set; }
        [DataMember(Name = "T_SM_LV_DP23")]
        internal double TSmLvDp23 { get; set; }
        [DataMember(Name = "T_SM_LV_DP24")]
        internal double TSmLvDp24 { get; set; }
        [DataMember(Name = "T_SM_LV_DP26")]
        internal double TSmLvDp26 { get; set; }
        [DataMember(Name = "T_SM_LV_DP27")]
        internal double TSmLvDp27 { get; set; }
        /// <summary>
        /// TM_SM and TU_SM come in matching PM and LV sets numbered 1 to 4, plus one unsuffixed
        /// entry for each TM/TU and PM/LV combination further down. That gives twenty members in
        /// all.
        /// </summary>
        [DataMember(Name = "TM_SM_PM1")]
        internal double TmSmPm1 { get; set; }
        [DataMember(Name = "TM_SM_PM2")]
        internal double TmSmPm2 { get; set; }
        [DataMember(Name = "TM_SM_PM3")]
        internal double TmSmPm3 { get; set; }
        [DataMember(Name = "TM_SM_PM4")]
        internal double TmSmPm4 { get; set; }
        [DataMember(Name = "TU_SM_PM1")]
        internal double TuSmPm1 { get; set; }
        [DataMember(Name = "TU_SM_PM2")]
        internal double TuSmPm2 { get; set; }
        [DataMember(Name = "TU_SM_PM3")]
        internal double TuSmPm3 { get; set; }
        [DataMember(Name = "TU_SM_PM4")]
        internal double TuSmPm4 { get; set; }
        [DataMember(Name = "TM_SM_LV1")]
        internal double TmSmLv1 { get; set; }
        [DataMember(Name = "TM_SM_LV2")]
        internal double TmSmLv2 { get; set; }
        [DataMember(Name = "TM_SM_LV3")]
        internal double TmSmLv3 { get; set; }
        [DataMember(Name = "TM_SM_LV4")]
        internal double TmSmLv4 { get; set; }
        [DataMember(Name = "TU_SM_LV1")]
        internal double TuSmLv1 { get; set; }
        [DataMember(Name = "TU_SM_LV2")]
        internal double TuSmLv2 { get; set; }
        [DataMember(Name = "TU_SM_LV3")]
        internal double TuSmLv3 { get; set; }
        [DataMember(Name = "TU_SM_LV4")]
        internal double TuSmLv4 { get; set; }
        /// <summary>
        /// The unsuffixed TM/TU entries are separate values. Nothing here derives them from the
        /// numbered ones, so each must be set on its own.
        /// </summary>
        [DataMember(Name = "TM_SM_PM")]
        internal double TmSmPm { get; set; }
        [DataMember(Name = "TU_SM_PM")]
        internal double TuSmPm { get; set; }
        [DataMember(Name = "TM_SM_LV")]
        internal double TmSmLv { get; set; }
        [DataMember(Name = "TU_SM_LV")]
        internal double TuSmLv { get; set; }
        /// <summary>
        /// TH_FIN_FF and TH_TUB_FF are the only keys here with the TH prefix. They follow neither
        /// the SM nor the HD numbering.
        /// </summary>
        [DataMember(Name = "TH_FIN_FF")]
        internal double ThFinFf { get; set; }
        [DataMember(Name = "TH_TUB_FF")]
        internal double ThTubFf { get; set; }
        /// <summary>
        /// T_HD_LV runs from 1 to 7 without gaps, while T_HD_PM below has only 1, 2, 4 and 5. The
        /// two sets cannot be paired by index: LV3, LV6 and LV7 have no PM partner.
        /// </summary>
        [DataMember(Name = "T_HD_LV1")]
        internal double THdLv1 { get; set; }
        [DataMember(Name = "T_HD_LV2")]
        internal double THdLv2 { get; set; }
        [DataMember(Name = "T_HD_LV3")]
        internal double THdLv3 { get; set; }
        [DataMember(Name = "T_HD_LV4")]
        internal double THdLv4 { get; set; }
        [DataMember(Name = "T_HD_LV5")]
        internal double THdLv5 { get; set; }
        [DataMember(Name = "T_HD_LV6")]
        internal double THdLv6 { get; set; }
        [DataMember(Name = "T_HD_LV7")]
        internal double THdLv7 { get; set; }
        /// <summary>
        /// H1 appears only in this TM pair, one for PM and one for LV, with no numbered members
        /// alongside it.
        /// </summary>
        [DataMember(Name = "TM_H1_PM")]
        internal double TmH1Pm { get; set; }
        [DataMember(Name = "TM_H1_LV")]
        internal double TmH1Lv { get; set; }
        /// <summary>
        /// The K_HD_OP keys use a zero-padded two-digit suffix, which the property names keep as 01
        /// to 03. A lookup built from the unpadded form, such as K_HD_OP_1, would not match any of
        /// them.
        /// </summary>
        [DataMember(Name = "K_HD_OP_01")]
        internal double KHdOp01 { get; set; }
        [DataMember(Name = "K_HD_OP_02")]
        internal double KHdOp02 { get; set; }
        [DataMember(Name = "K_HD_OP_03")]
        internal double KHdOp03 { get; set; }
        /// <summary>
        /// T_HD_PM skips 3, so a loop from 1 to 5 over these keys would reach T_HD_PM3, which has
        /// no member here.
        /// </summary>
        [DataMember(Name = "T_HD_PM1")]
        internal double THdPm1 { get; set; }
        [DataMember(Name = "T_HD_PM2")]
        internal double THdPm2 { get; set; }
        [DataMember(Name = "T_HD_PM4")]
        internal double THdPm4 { get; set; }
        [DataMember(Name = "T_HD_PM5")]
        internal double THdPm5 { get; set; }
    }
}
