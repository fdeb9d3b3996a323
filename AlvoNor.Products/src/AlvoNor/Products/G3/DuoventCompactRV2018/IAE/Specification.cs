/*
 * Antivibration coupling specification with a Model3DFactory appearance, a pressure state property
 * and a price list key taken from its type. Setting PressureState writes the value into each
 * context and then into the null context, while reading returns the null-context state. A property
 * whose name ends in "DP.State" always requires a set, and SetToOwner refreshes the price list key
 * before the base logic runs.
 */
namespace AlvoNor.Products.G3.DuoventCompactRV2018.IAE;

public class Specification : LorsaRa.Products.HVAC.Components.AntivibrationCoupling.Specification, ISpecification
{
    #region Properties

    /// <summary>
    /// Returns null when the base data is not of this namespace's Data type.
    /// </summary>
    public new Data Data
    {
        get{return base.Data as Data;}
        set{base.Data = value;}
    }

    public double PressureState
    {
        get
        {
            return LorsaRa.Physics.Flows.Helper.State(this, null);
        }
        set
        {
            // When Contexts is null, only the null-context state is written.
            if (Contexts != null)
            {
                foreach (LorsaRa.Common.Contexts.IContext<string> c in Contexts)
                {
                    LorsaRa.Physics.Flows.Helper.SetState(this, c.Id, value);
                }
            }
            // Writing the null context last makes the getter, which reads the null context, return
            // the new value.
            LorsaRa.Physics.Flows.Helper.SetState(this, null, value);
        }
    }

	#endregion

	#region Methods

	#region ISpecification

	public void UpdateTypeAndPriceListKey()
	{
		Helper.SetPriceListKeyFromType(this);
	}

	#endregion

	protected override LorsaRa.Products.Specifications.IProductAppearanceFactory CreateModel3DFactory()
	{
		return new Model3DFactory(this);
	}

	protected override bool IsSetRequired(System.EventArgs args, string propertyName)
	{
		// Forces a set for any state property ending in "DP.State", whatever the base would
		// decide. A null name goes to the base.
		if (propertyName != null && propertyName.EndsWith("DP.State"))
		{
			return true;
		}
		return base.IsSetRequired(args, propertyName);
	}
	
	protected override bool SetToOwner(bool updateAppearances)
	{
		UpdateTypeAndPriceListKey();
		return base.SetToOwner(updateAppearances);
	}

	#region Classes

	public new class Activator : LorsaRa.Products.Specifications.ContextualSpecification.Activator
	{
		public override object CreateObject(LorsaRa.Common.XML.IDeserializationData data)
		{
			return new Specification();
		}
	}

	#endregion

	#endregion
}
