/*
 * Compound regulator specification for the RADB unit. When the regulated product changes, it
 * clears the regulator on the old product's alternative inlet and exhaust fans. It then points the
 * new product's fans at its own inlet and outlet regulator products held in Data.
 */
using LorsaRa.Products;
using LorsaRa.Products.HVAC.Components.Fan;
using LorsaRa.Products.Regulators;

namespace AlvoNor.Products.G3.RADB.Regulator
{
    /// <summary>
    /// Represents the specification of a compound regulator
    /// </summary>
    public class Specification : CompoundSpecification
    {
        #region Public Properties

        /// <summary>
        /// Returns the data object associated with this entry
        /// </summary>
        public new Data Data
        {
            // Null when the base data is not the RADB regulator Data, and SetFanRegulator would
            // then fail when it reads Data.
            get => base.Data as Data;
            set => base.Data = value;
        }

        public override string Name
        {
            get => "RADB Regulátor";
        }

        /// <summary>
        /// Unsets before setting, so when old and new are the same product its fans still end up
        /// with the regulators attached.
        /// </summary>
        protected override void OnRegulatedProductChanged(Product newValue, Product oldValue)
        {
            base.OnRegulatedProductChanged(newValue, oldValue);

            //Unset

            if (oldValue != null)
            {
                // Direct cast, so the old product's specification must be the RADB specification
                // or an InvalidCastException is thrown.
                var fans = (AlvoNor.Products.G3.RADB.Specification)oldValue.Specification;
                // The two calls differ only in the inlet flag, which picks the inlet or outlet
                // regulator when setting.
                SetFanRegulator(false, true, fans.Data.AlternativeInletFan);
                SetFanRegulator(false, false, fans.Data.AlternativeExhaustFan);
            }

            //Set
            if (newValue != null)
            {
                // Same cast requirement applies to the new product.
                var fans = (AlvoNor.Products.G3.RADB.Specification)newValue.Specification;
                SetFanRegulator(true, true, fans.Data.AlternativeInletFan);
                SetFanRegulator(true, false, fans.Data.AlternativeExhaustFan);
            }
        }

        /// <summary>
        /// Returns false without change for a null fan or a non-fan specification, and true after
        /// assigning or clearing the regulator.
        /// </summary>
        private bool SetFanRegulator(bool set, bool inlet, Product fan)
        {
            if (fan == null)
            {
                return false;
            }

            if (fan.Specification is not LorsaRa.Products.HVAC.Components.Fan.Specification specification)
            {
                return false;
            }

                if (set)
                {
                    if (inlet)
                    {
                        // The alternative inlet fan receives the inlet regulator product, and the
                        // exhaust fan receives the outlet one.
                        specification.Regulator = Data.InletFanRegulator;                       
                    }
                    else
                    {
                        specification.Regulator = Data.OutletFanRegulator;                    
                    }                   
                }
                else
                {
                    // Clears the regulator whichever one was attached.
                    specification.Regulator = null;
                }

            return true;
        }
        #endregion
    }
}
