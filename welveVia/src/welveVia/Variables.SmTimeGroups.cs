/*
 * Exposes a long run of double-valued settings of Variables as internal properties, each a plain
 * get/set pass-through to a same-named camelCase field with no checks, conversion or side effects.
 * Every property carries [DataMember], so a DataContractSerializer handling this class reads each
 * value through its getter when writing and assigns it through its setter when reading. The
 * members fall into name groups: a T_MO and K_HAND block, then SA, SP, SI, CS, CI and PG blocks
 * that each start with an MA_SM_QT value followed by paired T_SM_PM and T_SM_LV entries. No
 * property reads or writes another's field, so values can be set in any order.
 */
using System.Runtime.Serialization;

namespace welveVia
{
    internal partial class Variables
    {
        /// <summary>
        /// No Name is given to any [DataMember] here, so the serialized element name is the
        /// property name itself; renaming a property such as T_MO_AS3 changes the stored form, and
        /// data saved under the old name no longer binds to it. With Order unset, members are
        /// written alphabetically by name, not in the order declared in this file.
        /// </summary>
        [DataMember]
        internal double T_MO_AS3 { get { return tMoAs3; } set { tMoAs3 = value; } }
        [DataMember]
        internal double T_MO_TR4 { get { return tMoTr4; } set { tMoTr4 = value; } }
        [DataMember]
        internal double T_MO_PO4 { get { return tMoPo4; } set { tMoPo4 = value; } }
        [DataMember]
        internal double T_MO_AS4 { get { return tMoAs4; } set { tMoAs4 = value; } }
        [DataMember]
        internal double T_MO_TR5 { get { return tMoTr5; } set { tMoTr5 = value; } }
        [DataMember]
        internal double T_MO_PO5 { get { return tMoPo5; } set { tMoPo5 = value; } }
        [DataMember]
        internal double T_MO_AS5 { get { return tMoAs5; } set { tMoAs5 = value; } }
        /// <summary>
        /// TU_MO_PM and TM_MO_PM differ only in their prefix, as do TU_MO_LV and TM_MO_LV further
        /// down; each pair still maps to two separate fields, so writing one leaves the other
        /// untouched.
        /// </summary>
        [DataMember]
        internal double TU_MO_PM { get { return tuMoPm; } set { tuMoPm = value; } }
        [DataMember]
        internal double TM_MO_PM { get { return tmMoPm; } set { tmMoPm = value; } }
        /// <summary>
        /// K_HAND1 through K_HAND3 and K_MO are independent values; the setters neither range-check
        /// nor normalise, so negative numbers, zero, NaN or infinities are stored exactly as given,
        /// and any limits must be enforced by whatever assigns them.
        /// </summary>
        [DataMember]
        internal double K_HAND1 { get { return kHand1; } set { kHand1 = value; } }
        [DataMember]
        internal double K_HAND2 { get { return kHand2; } set { kHand2 = value; } }
        [DataMember]
        internal double K_HAND3 { get { return kHand3; } set { kHand3 = value; } }
        [DataMember]
        internal double K_MO { get { return kMo; } set { kMo = value; } }
        [DataMember]
        internal double TU_MO_LV { get { return tuMoLv; } set { tuMoLv = value; } }
        [DataMember]
        internal double TM_MO_LV { get { return tmMoLv; } set { tmMoLv = value; } }
        /// <summary>
        /// The setter is needed as well as the getter: DataContractSerializer rejects a
        /// [DataMember] property without a set accessor, so making any of these read-only breaks
        /// the data contract of the whole type.
        /// </summary>
        [DataMember]
        internal double MA_SM_SH { get { return maSmSh; } set { maSmSh = value; } }
        [DataMember]
        internal double MA_SM_BM { get { return maSmBm; } set { maSmBm = value; } }
        /// <summary>
        /// K_HANDF1 sits among the MA_SM values and K_HANDF2 appears later, between the CS and CI
        /// blocks; where a member is placed in the file has no effect on serialization order or
        /// behaviour.
        /// </summary>
        [DataMember]
        internal double K_HANDF1 { get { return kHandF1; } set { kHandF1 = value; } }
        [DataMember]
        internal double DM_LA_QUA { get { return dmLaQua; } set { dmLaQua = value; } }
        /// <summary>
        /// Starts the SA block: one MA_SM_QT value, then T_SM_PM and T_SM_LV entries without a
        /// suffix and with suffixes 1 to 4, plus a 21 to 27 run that exists only for T_SM_LV. The
        /// SP and SI blocks below repeat this shape.
        /// </summary>
        [DataMember]
        internal double MA_SM_QT_SA { get { return maSmQtSa; } set { maSmQtSa = value; } }
        [DataMember]
        internal double MA_SM_NCT { get { return maSmNct; } set { maSmNct = value; } }
        [DataMember]
        internal double MA_SM_NCR { get { return maSmNcr; } set { maSmNcr = value; } }
        [DataMember]
        internal double MA_SM_NC { get { return maSmNc; } set { maSmNc = value; } }
        [DataMember]
        internal double T_SM_PM_SA1 { get { return tSmPmSa1; } set { tSmPmSa1 = value; } }
        [DataMember]
        internal double T_SM_PM_SA2 { get { return tSmPmSa2; } set { tSmPmSa2 = value; } }
        [DataMember]
        internal double T_SM_LV_SA1 { get { return tSmLvSa1; } set { tSmLvSa1 = value; } }
        [DataMember]
        internal double T_SM_LV_SA2 { get { return tSmLvSa2; } set { tSmLvSa2 = value; } }
        /// <summary>
        /// Each of the 21 to 27 entries is its own field; none of the getters in this run derives
        /// its value from T_SM_LV_SA2 or from a neighbour.
        /// </summary>
        [DataMember]
        internal double T_SM_LV_SA21 { get { return tSmLvSa21; } set { tSmLvSa21 = value; } }
        [DataMember]
        internal double T_SM_LV_SA22 { get { return tSmLvSa22; } set { tSmLvSa22 = value; } }
        [DataMember]
        internal double T_SM_LV_SA23 { get { return tSmLvSa23; } set { tSmLvSa23 = value; } }
        [DataMember]
        internal double T_SM_LV_SA24 { get { return tSmLvSa24; } set { tSmLvSa24 = value; } }
        [DataMember]
        internal double T_SM_LV_SA25 { get { return tSmLvSa25; } set { tSmLvSa25 = value; } }
        [DataMember]
        internal double T_SM_LV_SA26 { get { return tSmLvSa26; } set { tSmLvSa26 = value; } }
        [DataMember]
        internal double T_SM_LV_SA27 { get { return tSmLvSa27; } set { tSmLvSa27 = value; } }
        /// <summary>
        /// The unsuffixed T_SM_PM_SA and T_SM_LV_SA are stored values in their own right, not sums
        /// or aggregates of the numbered entries, since their getters only return their own fields.
        /// </summary>
        [DataMember]
        internal double T_SM_PM_SA { get { return tSmPmSa; } set { tSmPmSa = value; } }
        [DataMember]
        internal double T_SM_LV_SA { get { return tSmLvSa; } set { tSmLvSa = value; } }
        [DataMember]
        internal double T_SM_PM_SA3 { get { return tSmPmSa3; } set { tSmPmSa3 = value; } }
        [DataMember]
        internal double T_SM_LV_SA3 { get { return tSmLvSa3; } set { tSmLvSa3 = value; } }
        [DataMember]
        internal double T_SM_PM_SA4 { get { return tSmPmSa4; } set { tSmPmSa4 = value; } }
        [DataMember]
        internal double T_SM_LV_SA4 { get { return tSmLvSa4; } set { tSmLvSa4 = value; } }
        /// <summary>
        /// Opens the SP block, which mirrors SA member for member with SP in place of SA.
        /// </summary>
        [DataMember]
        internal double MA_SM_QT_SP { get { return maSmQtSp; } set { maSmQtSp = value; } }
        [DataMember]
        internal double T_SM_PM_SP { get { return tSmPmSp; } set { tSmPmSp = value; } }
        [DataMember]
        internal double T_SM_LV_SP { get { return tSmLvSp; } set { tSmLvSp = value; } }
        [DataMember]
        internal double T_SM_PM_SP1 { get { return tSmPmSp1; } set { tSmPmSp1 = value; } }
        [DataMember]
        internal double T_SM_LV_SP1 { get { return tSmLvSp1; } set { tSmLvSp1 = value; } }
        [DataMember]
        internal double T_SM_PM_SP2 { get { return tSmPmSp2; } set { tSmPmSp2 = value; } }
        [DataMember]
        internal double T_SM_LV_SP2 { get { return tSmLvSp2; } set { tSmLvSp2 = value; } }
        [DataMember]
        internal double T_SM_PM_SP3 { get { return tSmPmSp3; } set { tSmPmSp3 = value; } }
        [DataMember]
        internal double T_SM_LV_SP3 { get { return tSmLvSp3; } set { tSmLvSp3 = value; } }
        [DataMember]
        internal double T_SM_PM_SP4 { get { return tSmPmSp4; } set { tSmPmSp4 = value; } }
        [DataMember]
        internal double T_SM_LV_SP4 { get { return tSmLvSp4; } set { tSmLvSp4 = value; } }
        [DataMember]
        internal double T_SM_LV_SP21 { get { return tSmLvSp21; } set { tSmLvSp21 = value; } }
        [DataMember]
        internal double T_SM_LV_SP22 { get { return tSmLvSp22; } set { tSmLvSp22 = value; } }
        [DataMember]
        internal double T_SM_LV_SP23 { get { return tSmLvSp23; } set { tSmLvSp23 = value; } }
        [DataMember]
        internal double T_SM_LV_SP24 { get { return tSmLvSp24; } set { tSmLvSp24 = value; } }
        [DataMember]
        internal double T_SM_LV_SP25 { get { return tSmLvSp25; } set { tSmLvSp25 = value; } }
        [DataMember]
        internal double T_SM_LV_SP26 { get { return tSmLvSp26; } set { tSmLvSp26 = value; } }
        [DataMember]
        internal double T_SM_LV_SP27 { get { return tSmLvSp27; } set { tSmLvSp27 = value; } }
        /// <summary>
        /// Opens the SI block, again the same shape as SA and SP.
        /// </summary>
        [DataMember]
        internal double MA_SM_QT_SI { get { return maSmQtSi; } set { maSmQtSi = value; } }
        [DataMember]
        internal double T_SM_PM_SI { get { return tSmPmSi; } set { tSmPmSi = value; } }
        [DataMember]
        internal double T_SM_LV_SI { get { return tSmLvSi; } set { tSmLvSi = value; } }
        [DataMember]
        internal double T_SM_PM_SI1 { get { return tSmPmSi1; } set { tSmPmSi1 = value; } }
        [DataMember]
        internal double T_SM_LV_SI1 { get { return tSmLvSi1; } set { tSmLvSi1 = value; } }
        [DataMember]
        internal double T_SM_PM_SI2 { get { return tSmPmSi2; } set { tSmPmSi2 = value; } }
        [DataMember]
        internal double T_SM_LV_SI2 { get { return tSmLvSi2; } set { tSmLvSi2 = value; } }
        [DataMember]
        internal double T_SM_PM_SI3 { get { return tSmPmSi3; } set { tSmPmSi3 = value; } }
        [DataMember]
        internal double T_SM_LV_SI3 { get { return tSmLvSi3; } set { tSmLvSi3 = value; } }
        [DataMember]
        internal double T_SM_PM_SI4 { get { return tSmPmSi4; } set { tSmPmSi4 = value; } }
        [DataMember]
        internal double T_SM_LV_SI4 { get { return tSmLvSi4; } set { tSmLvSi4 = value; } }
        [DataMember]
        internal double T_SM_LV_SI21 { get { return tSmLvSi21; } set { tSmLvSi21 = value; } }
        [DataMember]
        internal double T_SM_LV_SI22 { get { return tSmLvSi22; } set { tSmLvSi22 = value; } }
        [DataMember]
        internal double T_SM_LV_SI23 { get { return tSmLvSi23; } set { tSmLvSi23 = value; } }
        [DataMember]
        internal double T_SM_LV_SI24 { get { return tSmLvSi24; } set { tSmLvSi24 = value; } }
        [DataMember]
        internal double T_SM_LV_SI25 { get { return tSmLvSi25; } set { tSmLvSi25 = value; } }
        [DataMember]
        internal double T_SM_LV_SI26 { get { return tSmLvSi26; } set { tSmLvSi26 = value; } }
        [DataMember]
        internal double T_SM_LV_SI27 { get { return tSmLvSi27; } set { tSmLvSi27 = value; } }
        /// <summary>
        /// Opens the CS block. Unlike SA, SP and SI it declares no suffix 3 pair and no
        /// T_SM_LV_CS25, so the blocks do not all share one member set.
        /// </summary>
        [DataMember]
        internal double MA_SM_QT_CS { get { return maSmQtCs; } set { maSmQtCs = value; } }
        [DataMember]
        internal double T_SM_PM_CS { get { return tSmPmCs; } set { tSmPmCs = value; } }
        [DataMember]
        internal double T_SM_LV_CS { get { return tSmLvCs; } set { tSmLvCs = value; } }
        [DataMember]
        internal double T_SM_PM_CS1 { get { return tSmPmCs1; } set { tSmPmCs1 = value; } }
        [DataMember]
        internal double T_SM_LV_CS1 { get { return tSmLvCs1; } set { tSmLvCs1 = value; } }
        [DataMember]
        internal double T_SM_PM_CS2 { get { return tSmPmCs2; } set { tSmPmCs2 = value; } }
        [DataMember]
        internal double T_SM_LV_CS2 { get { return tSmLvCs2; } set { tSmLvCs2 = value; } }
        [DataMember]
        internal double T_SM_PM_CS4 { get { return tSmPmCs4; } set { tSmPmCs4 = value; } }
        [DataMember]
        internal double T_SM_LV_CS4 { get { return tSmLvCs4; } set { tSmLvCs4 = value; } }
        /// <summary>
        /// The CS run of T_SM_LV entries goes 21 to 24, then 26 and 27.
        /// </summary>
        [DataMember]
        internal double T_SM_LV_CS21 { get { return tSmLvCs21; } set { tSmLvCs21 = value; } }
        [DataMember]
        internal double T_SM_LV_CS22 { get { return tSmLvCs22; } set { tSmLvCs22 = value; } }
        [DataMember]
        internal double T_SM_LV_CS23 { get { return tSmLvCs23; } set { tSmLvCs23 = value; } }
        [DataMember]
        internal double T_SM_LV_CS24 { get { return tSmLvCs24; } set { tSmLvCs24 = value; } }
        [DataMember]
        internal double T_SM_LV_CS26 { get { return tSmLvCs26; } set { tSmLvCs26 = value; } }
        [DataMember]
        internal double T_SM_LV_CS27 { get { return tSmLvCs27; } set { tSmLvCs27 = value; } }
        /// <summary>
        /// Like every member here, K_HANDF2 leaves IsRequired at its default of false, so a
        /// serialized document lacking this element deserializes without error and the property
        /// keeps whatever value it held beforehand.
        /// </summary>
        [DataMember]
        internal double K_HANDF2 { get { return kHandF2; } set { kHandF2 = value; } }
        /// <summary>
        /// Opens the CI block, which has exactly the members of CS with CI in place of CS.
        /// </summary>
        [DataMember]
        internal double MA_SM_QT_CI { get { return maSmQtCi; } set { maSmQtCi = value; } }
        [DataMember]
        internal double T_SM_PM_CI { get { return tSmPmCi; } set { tSmPmCi = value; } }
        [DataMember]
        internal double T_SM_LV_CI { get { return tSmLvCi; } set { tSmLvCi = value; } }
        [DataMember]
        internal double T_SM_PM_CI1 { get { return tSmPmCi1; } set { tSmPmCi1 = value; } }
        [DataMember]
        internal double T_SM_LV_CI1 { get { return tSmLvCi1; } set { tSmLvCi1 = value; } }
        [DataMember]
        internal double T_SM_PM_CI2 { get { return tSmPmCi2; } set { tSmPmCi2 = value; } }
        [DataMember]
        internal double T_SM_LV_CI2 { get { return tSmLvCi2; } set { tSmLvCi2 = value; } }
        [DataMember]
        internal double T_SM_PM_CI4 { get { return tSmPmCi4; } set { tSmPmCi4 = value; } }
        [DataMember]
        internal double T_SM_LV_CI4 { get { return tSmLvCi4; } set { tSmLvCi4 = value; } }
        [DataMember]
        internal double T_SM_LV_CI21 { get { return tSmLvCi21; } set { tSmLvCi21 = value; } }
        [DataMember]
        internal double T_SM_LV_CI22 { get { return tSmLvCi22; } set { tSmLvCi22 = value; } }
        [DataMember]
        internal double T_SM_LV_CI23 { get { return tSmLvCi23; } set { tSmLvCi23 = value; } }
        [DataMember]
        internal double T_SM_LV_CI24 { get { return tSmLvCi24; } set { tSmLvCi24 = value; } }
        [DataMember]
        internal double T_SM_LV_CI26 { get { return tSmLvCi26; } set { tSmLvCi26 = value; } }
        [DataMember]
        internal double T_SM_LV_CI27 { get { return tSmLvCi27; } set { tSmLvCi27 = value; } }
        /// <summary>
        /// Opens the PG block: MA_SM_QT_PG, the unsuffixed PM and LV pair, the 1, 2 and 4 pairs,
        /// and from the 2x run only T_SM_LV_PG21.
        /// </summary>
        [DataMember]
        internal double MA_SM_QT_PG { get { return maSmQtPg; } set { maSmQtPg = value; } }
        [DataMember]
        internal double T_SM_PM_PG { get { return tSmPmPg; } set { tSmPmPg = value; } }
        [DataMember]
        internal double T_SM_LV_PG { get { return tSmLvPg; } set { tSmLvPg = value; } }
        [DataMember]
        internal double T_SM_PM_PG1 { get { return tSmPmPg1; } set { tSmPmPg1 = value; } }
        [DataMember]
        internal double T_SM_LV_PG1 { get { return tSmLvPg1; } set { tSmLvPg1 = value; } }
        [DataMember]
        internal double T_SM_PM_PG2 { get { return tSmPmPg2; } set { tSmPmPg2 = value; } }
        [DataMember]
        internal double T_SM_LV_PG2 { get { return tSmLvPg2; } set { tSmLvPg2 = value; } }
        [DataMember]
        internal double T_SM_PM_PG4 { get { return tSmPmPg4; } set { tSmPmPg4 = value; } }
        [DataMember]
        internal double T_SM_LV_PG4 { get { return tSmLvPg4; } set { tSmLvPg4 = value; } }
        /// <summary>
        /// A new member added to this pattern needs its own field, both accessors and [DataMember];
        /// under data-contract opt-in, a property without the attribute is left out of
        /// serialization.
        /// </summary>
        [DataMember]
        internal double T_SM_LV_PG21 { get { return tSmLvPg21; } set { tSmLvPg21 = value; } }
    }
}
