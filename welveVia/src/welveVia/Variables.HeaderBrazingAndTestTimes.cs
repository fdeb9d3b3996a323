/*
 * Holds a flat set of double values as properties on the partial Variables class, each carrying a
 * DataMember attribute that fixes the key it is stored under when the class is handled as a data
 * contract. Most properties use a PascalCase C# name with an explicit upper-case,
 * underscore-separated Name, so code and stored data spell the same value differently. A few
 * properties leave Name unset, so their C# name is itself the key. No property here has logic,
 * validation or a default other than 0 for double.
 */
using Newtonsoft.Json;
using System.Runtime.Serialization;

namespace welveVia {
    internal partial class Variables {

        /// <summary>
        /// The Name string, not the C# property name, is the key in stored data, so renaming THdPm6
        /// is local to code while changing "T_HD_PM6" stops older data from loading into it. For
        /// example, input with "T_HD_PM6": 12.5 sets THdPm6 to 12.5.
        /// </summary>
        [DataMember(Name = "T_HD_PM6")] internal double THdPm6 { get; set; }
        [DataMember(Name = "T_HD_PM7")] internal double THdPm7 { get; set; }
        [DataMember(Name = "T_HD_PM8")] internal double THdPm8 { get; set; }
        /// <summary>
        /// Every value is a double, so a whole number such as 3 in the input reads as 3.0, and a
        /// key absent from the input leaves its property at 0.
        /// </summary>
        [DataMember(Name = "K_HD_OP_04")] internal double KHdOp04 { get; set; }
        [DataMember(Name = "K_HD_OP_05")] internal double KHdOp05 { get; set; }
        [DataMember(Name = "K_HD_OP_06")] internal double KHdOp06 { get; set; }
        /// <summary>
        /// Keys are matched by name, never by position or by numeric suffix, so the LV and PM pairs
        /// below can be reordered or regrouped without affecting how data maps onto them.
        /// </summary>
        [DataMember(Name = "T_HD_LV11")] internal double THdLv11 { get; set; }
        [DataMember(Name = "T_HD_PM11")] internal double THdPm11 { get; set; }
        [DataMember(Name = "T_HD_LV12")] internal double THdLv12 { get; set; }
        [DataMember(Name = "T_HD_PM12")] internal double THdPm12 { get; set; }
        [DataMember(Name = "T_HD_LV13")] internal double THdLv13 { get; set; }
        [DataMember(Name = "T_HD_PM13")] internal double THdPm13 { get; set; }
        /// <summary>
        /// These two keys share a prefix with later TM_ keys but differ in the middle segment, so
        /// each maps to its own property and no value is shared between them.
        /// </summary>
        [DataMember(Name = "TM_H2_PM")] internal double TmH2Pm { get; set; }
        [DataMember(Name = "TM_H2_LV")] internal double TmH2Lv { get; set; }
        /// <summary>
        /// Continues the K_HD_OP numbering from KHdOp04 to KHdOp06 above; each key is still matched
        /// on its own, so the split across two groups has no effect on loading.
        /// </summary>
        [DataMember(Name = "K_HD_OP_07")] internal double KHdOp07 { get; set; }
        [DataMember(Name = "K_HD_OP_08")] internal double KHdOp08 { get; set; }
        [DataMember(Name = "K_HD_OP_09")] internal double KHdOp09 { get; set; }
        [DataMember(Name = "K_HD_OP_10")] internal double KHdOp10 { get; set; }
        /// <summary>
        /// In the run of ten LV values and the matching run of ten PM values below, each property
        /// follows a single pattern: the suffix in the key matches the suffix in the C# name.
        /// </summary>
        [DataMember(Name = "T_HD_LV21")] internal double THdLv21 { get; set; }
        [DataMember(Name = "T_HD_LV22")] internal double THdLv22 { get; set; }
        [DataMember(Name = "T_HD_LV23")] internal double THdLv23 { get; set; }
        [DataMember(Name = "T_HD_LV24")] internal double THdLv24 { get; set; }
        [DataMember(Name = "T_HD_LV25")] internal double THdLv25 { get; set; }
        [DataMember(Name = "T_HD_LV26")] internal double THdLv26 { get; set; }
        [DataMember(Name = "T_HD_LV27")] internal double THdLv27 { get; set; }
        [DataMember(Name = "T_HD_LV28")] internal double THdLv28 { get; set; }
        [DataMember(Name = "T_HD_LV29")] internal double THdLv29 { get; set; }
        [DataMember(Name = "T_HD_LV30")] internal double THdLv30 { get; set; }
        [DataMember(Name = "T_HD_LV31")] internal double THdLv31 { get; set; }
        [DataMember(Name = "T_HD_LV32")] internal double THdLv32 { get; set; }
        /// <summary>
        /// Because DataMember IsRequired is not set, missing any of these keys does not make
        /// loading fail; the property simply stays 0, which callers cannot tell apart from a stored
        /// 0.
        /// </summary>
        [DataMember(Name = "T_HD_PM21")] internal double THdPm21 { get; set; }
        [DataMember(Name = "T_HD_PM22")] internal double THdPm22 { get; set; }
        [DataMember(Name = "T_HD_PM23")] internal double THdPm23 { get; set; }
        [DataMember(Name = "T_HD_PM24")] internal double THdPm24 { get; set; }
        [DataMember(Name = "T_HD_PM25")] internal double THdPm25 { get; set; }
        [DataMember(Name = "T_HD_PM26")] internal double THdPm26 { get; set; }
        [DataMember(Name = "T_HD_PM27")] internal double THdPm27 { get; set; }
        [DataMember(Name = "T_HD_PM28")] internal double THdPm28 { get; set; }
        [DataMember(Name = "T_HD_PM29")] internal double THdPm29 { get; set; }
        [DataMember(Name = "T_HD_PM30")] internal double THdPm30 { get; set; }
        [DataMember(Name = "T_HD_PM31")] internal double THdPm31 { get; set; }
        [DataMember(Name = "T_HD_PM32")] internal double THdPm32 { get; set; }
        /// <summary>
        /// TM_ and TU_ keys come in pairs that differ by one letter, so a typo in either Name would
        /// silently route data to the wrong property rather than raise an error.
        /// </summary>
        [DataMember(Name = "TM_H3_PM")] internal double TmH3Pm { get; set; }
        [DataMember(Name = "TM_H3_LV")] internal double TmH3Lv { get; set; }
        [DataMember(Name = "TM_VH_LV")] internal double TmVhLv { get; set; }
        [DataMember(Name = "TU_VH_LV")] internal double TuVhLv { get; set; }
        [DataMember(Name = "TM_VH_PM")] internal double TmVhPm { get; set; }
        [DataMember(Name = "TU_VH_PM")] internal double TuVhPm { get; set; }
        /// <summary>
        /// Only the suffixes listed here exist as keys for this group; input keys with other
        /// suffixes match no property here.
        /// </summary>
        [DataMember(Name = "T_VH_LV1")] internal double TVhLv1 { get; set; }
        [DataMember(Name = "T_VH_LV2")] internal double TVhLv2 { get; set; }
        [DataMember(Name = "T_VH_LV3")] internal double TVhLv3 { get; set; }
        [DataMember(Name = "T_VH_LV6")] internal double TVhLv6 { get; set; }
        [DataMember(Name = "T_VH_LV7")] internal double TVhLv7 { get; set; }
        /// <summary>
        /// Two more HD values, whose keys end in BZ and SD instead of a number.
        /// </summary>
        [DataMember(Name = "MA_HD_BZ")] internal double MaHdBz { get; set; }
        [DataMember(Name = "MA_HD_SD")] internal double MaHdSd { get; set; }
        /// <summary>
        /// DataMember without Name makes the key exactly "K_HAND4", so renaming this property to
        /// PascalCase would also change its key and break existing data.
        /// </summary>
        [DataMember] internal double K_HAND4 { get; set; }
        /// <summary>
        /// Same TU_/TM_ pairing for PM and LV as above, here with a BZ middle segment.
        /// </summary>
        [DataMember(Name = "TU_BZ_PM")] internal double TuBzPm { get; set; }
        [DataMember(Name = "TM_BZ_PM")] internal double TmBzPm { get; set; }
        [DataMember(Name = "TU_BZ_LV")] internal double TuBzLv { get; set; }
        [DataMember(Name = "TM_BZ_LV")] internal double TmBzLv { get; set; }
        /// <summary>
        /// Eleven numbered BZ LV values with unbroken suffixes from 1 to 11.
        /// </summary>
        [DataMember(Name = "T_BZ_LV1")] internal double TBzLv1 { get; set; }
        [DataMember(Name = "T_BZ_LV2")] internal double TBzLv2 { get; set; }
        [DataMember(Name = "T_BZ_LV3")] internal double TBzLv3 { get; set; }
        [DataMember(Name = "T_BZ_LV4")] internal double TBzLv4 { get; set; }
        [DataMember(Name = "T_BZ_LV5")] internal double TBzLv5 { get; set; }
        [DataMember(Name = "T_BZ_LV6")] internal double TBzLv6 { get; set; }
        [DataMember(Name = "T_BZ_LV7")] internal double TBzLv7 { get; set; }
        [DataMember(Name = "T_BZ_LV8")] internal double TBzLv8 { get; set; }
        [DataMember(Name = "T_BZ_LV9")] internal double TBzLv9 { get; set; }
        [DataMember(Name = "T_BZ_LV10")] internal double TBzLv10 { get; set; }
        [DataMember(Name = "T_BZ_LV11")] internal double TBzLv11 { get; set; }
        /// <summary>
        /// SEZ_ and VOL_ keys share their trailing codes (TB, CO), but each key is its own
        /// property, so setting one never affects the other.
        /// </summary>
        [DataMember(Name = "SEZ_TB")] internal double SezTb { get; set; }
        [DataMember(Name = "SEZ_CO")] internal double SezCo { get; set; }
        [DataMember(Name = "VOL_TB")] internal double VolTb { get; set; }
        [DataMember(Name = "VOL_RB")] internal double VolRb { get; set; }
        [DataMember(Name = "VOL_NI")] internal double VolNi { get; set; }
        [DataMember(Name = "VOL_CO")] internal double VolCo { get; set; }
        [DataMember(Name = "VOL_MA")] internal double VolMa { get; set; }
        /// <summary>
        /// These four keys come straight from the property names because Name is omitted; the
        /// unnumbered LEAK is a separate value from LEAK1 through LEAK3.
        /// </summary>
        [DataMember] internal double LEAK { get; set; }
        [DataMember] internal double LEAK1 { get; set; }
        [DataMember] internal double LEAK2 { get; set; }
        [DataMember] internal double LEAK3 { get; set; }
        /// <summary>
        /// The three R values use the TE middle segment, as do the TM_/TU_ pairs and the LV values
        /// after them.
        /// </summary>
        [DataMember(Name = "T_TE_R1")] internal double TTeR1 { get; set; }
        [DataMember(Name = "T_TE_R2")] internal double TTeR2 { get; set; }
        [DataMember(Name = "T_TE_R3")] internal double TTeR3 { get; set; }
        /// <summary>
        /// The PM and LV pairs for TE follow the same TM_/TU_ scheme as the VH, BZ, FM and PK
        /// groups.
        /// </summary>
        [DataMember(Name = "TM_TE_PM")] internal double TmTePm { get; set; }
        [DataMember(Name = "TU_TE_PM")] internal double TuTePm { get; set; }
        [DataMember(Name = "TM_TE_LV")] internal double TmTeLv { get; set; }
        [DataMember(Name = "TU_TE_LV")] internal double TuTeLv { get; set; }
        /// <summary>
        /// The suffixes here are not contiguous; each key is still matched only by its full name.
        /// </summary>
        [DataMember(Name = "T_TE_LV1")] internal double TTeLv1 { get; set; }
        [DataMember(Name = "T_TE_LV3")] internal double TTeLv3 { get; set; }
        [DataMember(Name = "T_TE_LV4")] internal double TTeLv4 { get; set; }
        [DataMember(Name = "T_TE_LV5")] internal double TTeLv5 { get; set; }
        [DataMember(Name = "T_TE_LV7")] internal double TTeLv7 { get; set; }
        [DataMember(Name = "T_TE_LV8")] internal double TTeLv8 { get; set; }
        [DataMember(Name = "T_TE_LV9")] internal double TTeLv9 { get; set; }
        /// <summary>
        /// Further HD values, matched by name like the HD keys at the top of the class.
        /// </summary>
        [DataMember(Name = "T_HD_PM3")] internal double THdPm3 { get; set; }
        [DataMember(Name = "T_HD_LV8")] internal double THdLv8 { get; set; }
        /// <summary>
        /// The key is the literal property name "T_FM_COMB", since no Name is given.
        /// </summary>
        [DataMember] internal double T_FM_COMB { get; set; }
        /// <summary>
        /// Four FM pairs in the TU_/TM_ and PM/LV pattern used throughout this class.
        /// </summary>
        [DataMember(Name = "TU_FM_PM")] internal double TuFmPm { get; set; }
        [DataMember(Name = "TM_FM_PM")] internal double TmFmPm { get; set; }
        [DataMember(Name = "TU_FM_LV")] internal double TuFmLv { get; set; }
        [DataMember(Name = "TM_FM_LV")] internal double TmFmLv { get; set; }
        /// <summary>
        /// The FM values repeat TR, PO and AS for suffixes 1 to 4, giving twelve properties in
        /// which the key suffix always matches the C# name suffix.
        /// </summary>
        [DataMember(Name = "T_FM_TR1")] internal double TFmTr1 { get; set; }
        [DataMember(Name = "T_FM_PO1")] internal double TFmPo1 { get; set; }
        [DataMember(Name = "T_FM_AS1")] internal double TFmAs1 { get; set; }
        [DataMember(Name = "T_FM_TR2")] internal double TFmTr2 { get; set; }
        [DataMember(Name = "T_FM_PO2")] internal double TFmPo2 { get; set; }
        [DataMember(Name = "T_FM_AS2")] internal double TFmAs2 { get; set; }
        [DataMember(Name = "T_FM_TR3")] internal double TFmTr3 { get; set; }
        [DataMember(Name = "T_FM_PO3")] internal double TFmPo3 { get; set; }
        [DataMember(Name = "T_FM_AS3")] internal double TFmAs3 { get; set; }
        [DataMember(Name = "T_FM_TR4")] internal double TFmTr4 { get; set; }
        [DataMember(Name = "T_FM_PO4")] internal double TFmPo4 { get; set; }
        [DataMember(Name = "T_FM_AS4")] internal double TFmAs4 { get; set; }
        /// <summary>
        /// The PK group starts with the K_PK key and is followed by TU_PK_PM, TM_PK_PM and
        /// TU_PK_LV, each loaded by its own name and left at 0 when absent from the input.
        /// </summary>
        [DataMember(Name = "K_PK")] internal double KPk { get; set; }
        [DataMember(Name = "TU_PK_PM")] internal double TuPkPm { get; set; }
        [DataMember(Name = "TM_PK_PM")] internal double TmPkPm { get; set; }
        [DataMember(Name = "TU_PK_LV")] internal double TuPkLv { get; set; }
    }
}
