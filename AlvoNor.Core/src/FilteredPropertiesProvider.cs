/*
 * Decides which properties of a product are offered. It takes the base provider's properties for
 * an item and drops registered properties that are context dependent. It keeps the ports and
 * data-sheet properties only when the product has data for them, and adds description and memo for
 * universal units. When bound to a product it accepts only that item; the shared Instance is
 * unbound and defers to the base check.
 */
namespace AlvoNor.Core
{
	using System;
	using System.Collections.Generic;
	using System.Linq;
	using LorsaRa.Common;
	using LorsaRa.Common.Collections;
	using RegisteredProperty = LorsaRa.Common.Collections.DynamicProperty.RegisteredProperty;
	using LorsaRa.Common.Connections;
	using LorsaRa.Common.PropertyDefinitions;
	using LorsaRa.Math.Connections;
	using LorsaRa.Physics.Flows.Connections;
	using LorsaRa.Physics.Noises;
	using LorsaRa.Products;
	using static LorsaRa.Products.Helper;
	using LorsaRa.Products.HVAC.Components.Filter;
	using LorsaRa.Products.HVAC.Units.Universal;

	public class FilteredPropertiesProvider : FilteredAvailablePropertiesProvider
	{
		/// <summary>
		/// Weak, so the provider does not keep the product alive; once it is collected, Product
		/// reads as null and DoIsValid falls back to the base check.
		/// </summary>
		private WeakReference<Product> _product;

		//--------------------------------------------------------
		public FilteredPropertiesProvider(Product product = null)
		{
			Product = product;
			var props = new List<IProperty>(20)
			{
				LorsaRa.Products.Helper.GroupsProperty.Property,
				Product.SpecificationProperty,
				Product.ContainerProperty,
				Product.ContentProperty,
				Product.AppearancesProperty,
				AlvoNor.Products.Helper.UnitRoofSizeProperty.Property,
				AlvoNor.Products.Helper.ClearPriceListKeyProperty.Property,
				AlvoNor.Products.Helper.ValidWaterTemperatureDataProperty.Property,
				LorsaRa.Products.HVAC.Components.Filter.Specification.FiltrationClassProperty.Property,
				LorsaRa.Physics.Noises.Helper.AmbienceNoiseProperty.Property,
				AlvoNor.Products.Helper.PriceListKeyProperty.Property,
				AlvoNor.Products.Helper.DigiregUnitTypeProperty.Property,
				AlvoNor.Products.Helper.UnitTypeProperty.Property,
				AlvoNor.Products.Helper.UnitTypeProperty.Property,
				AlvoNor.Products.Helper.AmbienceNoiseDistanceProperty.Property,
				AlvoNor.Products.Helper.AmbienceNoiseDirectionalFactorProperty.Property,
				AlvoNor.Products.Helper.CountProperty.Property,
			};
			FilteredProperties = props;
		}

		//--------------------------------------------------------
		public static readonly FilteredPropertiesProvider Instance = new FilteredPropertiesProvider();

		//--------------------------------------------------------
		public Product Product
		{
			get
			{
				if (_product != null)
				{
					Product product;
					_product.TryGetTarget(out product);
					return product;
				}
				return null;
			}
			set
			{
				if (value == null)
				{
					_product = null;
				}
				else
				{
					_product = new WeakReference<Product>(value);
				}
			}
		}

		//--------------------------------------------------------
		protected override bool DoIsValid(object item)
		{
			// Read once so the weak target cannot vanish between the null check and the
			// comparison.
			var product = Product;
			if (product == null)
			{
				return base.DoIsValid(item);
			}

			return item.Equals(product) && base.DoIsValid(item);
		}

		//--------------------------------------------------------
		protected override void DoPropertiesOf(object item, List<IProperty> properties)
		{
			// The specification check further down dereferences product without a null test, so
			// item is expected to be a Product here.
			var product = item as Product;

			List<IProperty> props = new List<IProperty>();
			base.DoPropertiesOf(item, props);

			props.Remove(FilteredProperties);
			props = props.Where(
				p =>
				{
					var rp = p as RegisteredProperty;
					if (rp == null)
					{
						// not a registered property, so must be fine...
						return true;
					}

					// Context-dependent registered properties are never offered.
					if (!rp.Property.IsContextIndependent)
					{
						return false;
					}

					// Ports is kept only if the product's first air-flow port exists and has a
					// region.
					if (rp.Property == LorsaRa.Products.Helper.PortsProperty)
					{
						var ports = LorsaRa.Products.Helper.Ports(product);
						if (ports.IsNullOrEmpty())
						{
							return false;
						}

						var port = ports.FirstOrDefault(connectionPort => connectionPort.IsAirFlowPort());
						if (port == null || port.Region() == null)
						{
							return false;
						}
					}
					else
					if (rp.Property == LorsaRa.Products.Helper.DataSheetsUrisProperty)
					{
						// Data-sheet URIs are kept only when the product has at least one.
						var uris = LorsaRa.Products.Helper.DataSheetUris(product);
						if (uris.IsNullOrEmpty())
						{
							return false;
						}
					}
					return true;
				}).ToList();

			// Universal units also show description and memo, each added only if not already
			// present.
			if (product.Specification is LorsaRa.Products.HVAC.Units.Universal.Specification)
			{
				props.AddNotContained(LorsaRa.Data.ItemWithNameDescription.DescriptionProperty);
				props.AddNotContained(LorsaRa.Products.Helper.MemoProperty.Property);
			}

			foreach (var p in props)
			{
				properties.Add(p);
			}
		}
	}
}
