/*
 * Holds, as plain fields on the heat-exchanger class, one refrigerant's text description and its
 * numeric values. Nothing in this part reads, computes or checks them.
 */
namespace CoilDesign
{
    internal partial class RefrigerantHeatExchanger
    {
        #region Refrigerant data

        // Values of the refrigerant that Calculation.ReadResult writes out under these names.
        internal string DESCRIZIONE = "";
        /// <summary>
        /// Until assigned, every numeric field here reads 0.0, so an unset value looks the same as
        /// a stored zero.
        /// </summary>
        internal double A;
        internal double B;
        internal double BT;
        internal double CL;
        internal double CLLP;
        internal double CPVP;
        internal double GLIQSP;
        internal double PR;
        internal double TLQ;
        internal double TVP;
        internal double VPSLP;
        internal double VVPSP;
        internal double PAR_01;
        internal double PAR_02;
        internal double PAR_03;
        internal double PAR_04;
        internal double PAR_05;
        internal double PAR_06;
        internal double PAR_07;
        internal double PAR_08;

        #endregion
    }
}
