/*
 * Specification of the unit's rotary recuperator, exposing rotor sealing and configuration as
 * settings. Configuration is not stored itself. It is read from and written to the Material and
 * Enthalpic values of the air inlet's recuperation characteristic, with one value pair per
 * configuration. After a configuration change, or when the specification is set to its owner, the
 * owner's type string is rebuilt from the configuration and the containing unit's size. These
 * updates run only when the container's specification is the DuoventModularRV unit specification.
 */
using System.Collections.Generic;

using LorsaRa.Common;
using LorsaRa.Common.Collections;
using LorsaRa.Common.Properties;
using LorsaRa.Products.HVAC.Components.Recuperator;
using LorsaRa.Products.Specifications;

using static LorsaRa.Common.Collections.Helper;
using static LorsaRa.Common.PropertyDefinitions.Helper;

using PropertyDefinitions = LorsaRa.Common.PropertyDefinitions;

namespace AlvoNor.Products.G3.DuoventModularRV.Recuperator;

using Product = LorsaRa.Products.Product;

public class Specification : LorsaRa.Products.HVAC.Components.Recuperator.Specification, ISpecification
{
	public Data Data => base.Data as Data;

	/// <summary>
	/// Builds the sealing property path from the specification's data property through
	/// RecuperationCharacteristic to Sealing. Both settings are placed in the settings group.
	/// </summary>
	static Specification()
	{
		var dataProperty			= PropertyOf<Data>( nameof( Data.RecuperationCharacteristic ), false );
		var sealigProperty			= PropertyOf<Products.RV.RecuperationCharacteristic>( nameof( Products.RV.RecuperationCharacteristic.Sealing ), true, desc: new ResourceValue<string>( "RotorSealing" ) );
		SealingProperty				= Specification.DataProperty.SubProperty( dataProperty.SubProperty( sealigProperty ) );
		Metadata.Group[SealingProperty.Metadata] = Resources.Group_Settings;

		ConfigurationProperty	= PropertyOf<Specification>( nameof( Configuration ), true, desc: new ResourceValue<string>( "ConstructionDesign" ) );
		Metadata.Group[ConfigurationProperty.Metadata] = Resources.Group_Settings;
	}

	public static readonly PropertyDefinitions.IProperty SealingProperty;
	public static readonly PropertyDefinitions.IProperty ConfigurationProperty;

	/// <summary>
	/// Both added settings are reached from the product through its specification property.
	/// </summary>
	public override IEnumerable<PropertyDefinitions.IProperty> SettingsProperties => base.SettingsProperties.Concat(
	[
		Product.SpecificationProperty.SubProperty( SealingProperty ),
		Product.SpecificationProperty.SubProperty( ConfigurationProperty ),
	]);

	public override string Name => Products.Properties.Resources.Regenerator;

	public Configuration Configuration
	{
		get
		{
			// When Data is not this unit's Data type, the configuration reads as Unknown.
			if( Data is not Data data )
				return Configuration.Unknown;

			return GetConfiguration( data.AirInlet?.RecuperationCharacteristic as Products.RV.RecuperationCharacteristic );
		}
		set	
		{
			// After the characteristic is written, the type string is refreshed. The containing
			// unit specification is then set to its owner again so the unit picks up the change.
			SetConfiguration( Data.AirInlet.RecuperationCharacteristic as Products.RV.RecuperationCharacteristic, value );
			UpdateTypeAndPriceListKey();
			if( Owner?.Container?.Specification is G3.DuoventModularRV.Specification unitSpecification )
				unitSpecification.Set( unitSpecification.Owner, true );
		}
	}

	public void UpdateTypeAndPriceListKey()
	{
		if( Owner?.Container?.Specification is not G3.DuoventModularRV.Specification unitSpecification )
			return;

		// An Unknown configuration leaves the type empty. For example, Thermal with a unit size
		// printing as 3 gives "T 1,6 RV 3".
		string type = string.Empty;
		string size = unitSpecification.UnitSize.ToString();
		switch( Configuration )
		{
			case Configuration.Thermal: type = $"T 1,6 RV {size}"; break;
			case Configuration.Enthalpic: type = $"E4 1,6 RV {size}"; break;
			case Configuration.Sorption: type = $"EZ 1,6 RV {size}"; break;
		}

		Owner.Type = type.Invariant();
	}

	public static void SetConfiguration( Products.RV.RecuperationCharacteristic ch, Configuration value )
	{
		// Unknown matches no case, so the characteristic is left unchanged.
		switch( value )
		{
			case Configuration.Thermal: ch.Material = 0; ch.Enthalpic = 0; break;
			case Configuration.Enthalpic: ch.Material = 1; ch.Enthalpic = 2; break;
			case Configuration.Sorption: ch.Material = 2; ch.Enthalpic = 3; break;
		}
	}
	/// <summary>
	/// This is the inverse of SetConfiguration. A null characteristic, or any pair not written
	/// there, reads as Unknown.
	/// </summary>
	public static Configuration GetConfiguration( Products.RV.RecuperationCharacteristic ch )
	{
		if( ch == null )
			return Configuration.Unknown;

		if( ch.Material == 0 && ch.Enthalpic == 0 )
			return Configuration.Thermal;

		if( ch.Material == 1 && ch.Enthalpic == 2 )
			return Configuration.Enthalpic;

		if( ch.Material == 2 && ch.Enthalpic == 3 )
			return Configuration.Sorption;

		return Configuration.Unknown;
	}
	protected override IProductAppearanceFactory CreateModel3DFactory()
	{
		return null;
	}
	protected override bool SetToOwner( bool updateAppearances )
	{
		// The type string is refreshed before the base SetToOwner runs.
		UpdateTypeAndPriceListKey();
		return base.SetToOwner( updateAppearances );		
	}

	public class Activator : LorsaRa.Products.HVAC.Components.Recuperator.Specification.Activator
	{
		public override object CreateObject( LorsaRa.Common.XML.IDeserializationData data )
		{
			return new Specification();
		}
	}
}
