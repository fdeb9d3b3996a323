/*
 * Generates the universal G9 regulator as a single product. CreateRegulator fills a Data with five
 * regulator products, each holding a new specification and data of its own kind, and wraps the
 * Data in a Specification. ProductCache returns null.
 */
using System.Collections.Generic;
using LorsaRa.Common;
using LorsaRa.Products;
using LorsaRa.Products.Regulators;

namespace AlvoNor.Products.G9.Universal
{
	public class Generator : ProductGeneratorBase
	{
		public Generator(IDataSource dataSource)
			: base(dataSource) { }

		protected override Dictionary<string, Product> ProductCache
		{
			get { return null; }
		}

		protected override void DoGenerateProducts(List<Product> products)
		{
			products.Add(CreateRegulator());
		}

		/// <summary>
		/// The control unit, actuators and sensors stay null, so Components on this data yields
		/// only the regulators that pass its filters.
		/// </summary>
		protected Product CreateRegulator()
		{
			var product = new Product();
			var data = new Data();

			data.InletFanRegulator = new Product () {Specification = new Fan.Specification (){ Data = new Fan.Data ()}};
			data.ExhaustFanRegulator = new Product() {Specification = new Fan.Specification() {Data = new Fan.Data()}};
			data.ElectricHeaterRegulator = new Product() {Specification = new ElectricHeater.Specification() {Data = new ElectricHeater.Data()}};
			data.WaterHeaterRegulator = new Product() {Specification = new WaterHeater.Specification() {Data = new WaterHeater.Data()}};
			data.DirectEvaporatorRegulator = new Product() {Specification = new DirectEvaporator.Specification() {Data = new DirectEvaporator.Data()}};

			var specification = new Specification();
			specification.Data = data;

			product.Specification = specification;
			return product;
		}
	}
}
