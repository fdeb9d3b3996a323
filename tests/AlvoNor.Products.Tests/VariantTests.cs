/*
 * Asks an original unit's specification for its variant generator and checks what the generator
 * appends to a list. That covers the variants requested for an option set, the rest through
 * GenerateRemainingVariants, and whether any remain. Variants get their own parts, looked up in
 * the catalogue passed to CreateGenerator, and the original is left as it was.
 */
using LorsaRa.Products;
using Options = AlvoNor.Products.VariantGeneratorBase.Options;

namespace AlvoNor.Products.Tests
{
    /// <summary>
    /// Variants of an "Original" catalogue unit, asked for as AlvoNor.Core DataSource does: the generator
    /// of the unit's UnitType, given the flattened options of the wizard.
    /// </summary>
    public class VariantTests
    {
        [Fact]
        public void OriginalUnitGeneratesItsWaterHeaterVariantFromTheCatalogue()
        {
            var original = TestProducts.CreateRm();
            var catalogue = new TestProducts.Catalogue(TestProducts.CreateRmWaterHeater("800/315"), TestProducts.CreateRmWaterHeater("500/250"));
            // CreateGenerator binds the generator to this catalogue, where the parts for the
            // variants are looked up.
            var generator = ((IVariantGeneratorSource)original.Specification).CreateGenerator(catalogue);
            var variants = new List<Product>();

            // AlvoNor.Core asks for the inlet units of the summer/winter category with its option names.
            Assert.Equal(UnitType.SummerWinterUnit, generator.UnitType);
            // A single option set: horizontal construction, normal design, a water heater and no
            // cooler.
            generator.GenerateVariants(new HashSet<Options> { new Options(Construction.Horizontal, ConstructionDesign.Normal, Options.HeaterType.Water, Options.CoolerType.None) }, variants);

            var variant = Assert.Single(variants);
            var data = ((G2.RM.Specification)variant.Specification).Data;
            // Of the two catalogue heaters, only the "500/250" one fits this unit.
            Assert.Equal("RMW 500/250", data.Heater.Type.Current);
            Assert.Equal("RMW 500/250 F7 H1", variant.Type.Current);
            Assert.Equal(4, variant.Ports().Count);
            // The original keeps its electric heater, so generating a variant does not change the
            // original's data.
            Assert.Equal("RME 500 E", ((G2.RM.Specification)original.Specification).Data.Heater.Type.Current);
            // With its one variant made, the generator reports that nothing more can be generated.
            Assert.False(generator.CanGenerateAnotnerVariants);
        }

        [Fact]
        public void ResidentialUnitGeneratesItsConstructionVariantsEachWithItsOwnParts()
        {
            var original = TestProducts.CreateEhr140();
            var generator = ((IVariantGeneratorSource)original.Specification).CreateGenerator(new TestProducts.Catalogue());
            var variants = new List<Product>();

            Assert.Equal(UnitType.ResidencyRecuperationUnit, generator.UnitType);
            // The last argument asks for the remote controller, which the assertion below reads
            // back as UseRemoteControler.
            generator.GenerateVariants(new HashSet<Options> { new Options(Construction.Horizontal, ConstructionDesign.Normal, Options.HeaterType.None, Options.CoolerType.None, true) }, variants);
            // Appends the variants the option set did not cover: here, vertical with a remote
            // controller and horizontal without one.
            generator.GenerateRemainingVariants(variants);

            // Sorting by remote controller and then by construction makes the comparison
            // independent of the order in which the generator appends variants.
            Assert.Equal(new[] { (Construction.Horizontal, true), (Construction.Vertical, true), (Construction.Horizontal, false) },
                variants.Select(v => ((G3.EHR140.Specification)v.Specification).Data).Select(d => (d.Specification.Construction, d.UseRemoteControler)).OrderBy(c => !c.UseRemoteControler).ThenBy(c => c.Construction != Construction.Horizontal));
            // Each variant has a recuperator of its own; none is shared.
            Assert.Equal(3, variants.Select(v => ((G3.EHR140.Specification)v.Specification).Data.Recuperator).Distinct().Count());
            // Every variant keeps the port count of the original.
            Assert.All(variants, v => Assert.Equal(original.Ports().Count, v.Ports().Count));
        }

        [Fact]
        public void VariantWithoutAMatchingCatalogueHeaterIsLeftOut()
        {
            var original = TestProducts.CreateRm();
            // The catalogue holds only an "800/315" heater, which does not fit this unit.
            var generator = ((IVariantGeneratorSource)original.Specification).CreateGenerator(new TestProducts.Catalogue(TestProducts.CreateRmWaterHeater("800/315")));
            var variants = new List<Product>();

            generator.GenerateRemainingVariants(variants);

            // A variant whose heater cannot be found is dropped instead of being made without it.
            Assert.Empty(variants);
            // Dropped variants still count as done, so nothing remains to generate.
            Assert.False(generator.CanGenerateAnotnerVariants);
        }
    }
}
