/*
 * Matches products by the rated voltage read through a products helper. The Voltage230 and
 * Voltage400 flags raise change notifications through SetValue, and the condition never reports
 * itself as always satisfied.
 */
using LorsaRa.Common.Conditions;
using LorsaRa.Products;

namespace AlvoNor.Core.Project.Wizards
    {
    public class FanRatedVoltageCondition : Condition<Product>
        {
        #region Fields

        private bool _voltage230 = true;
        private bool _voltage400;

        #endregion

        #region Bindings

        public bool Voltage230
            {
            get { return _voltage230; }
            set { this.SetValue("Voltage230", _voltage230 != value, value, ref _voltage230, false); }
            }

        public bool Voltage400
            {
            get { return _voltage400; }
            set { this.SetValue("Voltage400", _voltage400 != value, value, ref _voltage400, false); }
            }

        #endregion

        public override bool IsSatisfied(Product item)
            {
            var voltage = LorsaRa.Products.Helper.RatedVoltage(item);
            // When Voltage230 is set, only 230 passes. When it is cleared, only 400 passes: a 400
            // V product matches and a 230 V product does not.
            if (this.Voltage230)
                {
                return voltage == 230;
                }
            return voltage == 400;
            }

        public override bool IsAlwaysSatisfied()
            {
            return false;
            }
        }
    }
