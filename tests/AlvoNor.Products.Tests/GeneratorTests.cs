/*
 * Runs product generators against test catalogues and inspects the single regulator each one
 * appends to the caller's list. The universal generator needs no catalogue entries. The G9.DIGIREG
 * generator looks up every named part of a registered variant by its type string in the catalogue.
 * Variants must be added to that generator before GenerateProducts is called, and slots passed as
 * null come out as null regulators or sensors.
 */
using LorsaRa.Common.Collections;
using LorsaRa.Products;

namespace AlvoNor.Products.Tests
{
    /// <summary>
    /// Regulator products that AlvoNor.Products's product generators make for the catalogue (AlvoNor.Core DataSource
    /// runs G9.Universal.Generator on loading).
    /// </summary>
    public class GeneratorTests
    {
        [Fact]
        public void UniversalGeneratorMakesOneRegulatorSetWithItsFanAndHeaterRegulators()
        {
            var products = new List<Product>();

            // The catalogue is empty, so the whole regulator set must come from the generator
            // itself rather than from catalogue parts.
            new G9.Universal.Generator(new TestProducts.Catalogue()).GenerateProducts(products);

            var regulator = Assert.Single(products);
            var data = Assert.IsType<G9.Universal.Specification>(regulator.Specification).Data;
            Assert.IsType<G9.Universal.Fan.Specification>(data.InletFanRegulator.Specification);
            Assert.IsType<G9.Universal.ElectricHeater.Specification>(data.ElectricHeaterRegulator.Specification);
            // The inlet fan regulator must also appear among the regulator's content items, not
            // only be referenced from its data.
            Assert.Contains(data.InletFanRegulator, regulator.Content.Select(c => c.Item));
        }
    
        /// <summary>
        /// Builds a catalogue entry identified by its invariant type. The specification is
        /// optional, so entries that are only matched by name can leave it null.
        /// </summary>
        private static Product Part(string type, LorsaRa.Products.Specifications.ISpecification specification = null) =>
            new Product { Type = type.Invariant(), Specification = specification };

        [Fact]
        public void DigiregGeneratorBuildsTheRegulatorSetOfAnRmVariantFromCatalogueParts()
        {
            var catalogue = new TestProducts.Catalogue(
                Part("DigiReg", new G9.DIGIREG.Specification { Data = new G9.DIGIREG.Data() }),
                Part("M1-E2"), Part("REE6+", new G9.DIGIREG.Fan.Specification { Data = new G9.DIGIREG.Fan.Data() }),
                Part("LF24"), Part("LM24A"), Part("DTS PSA 100/1500"), Part("DTS PSA 30/300"), Part("TGCU 3"), Part("TGCU M3"),
                Part("LCD Panel", new G9.DIGIREG.LCDPanel.Specification { Data = new G9.DIGIREG.LCDPanel.Data() }));
            var generator = new G9.DIGIREG.Generator(catalogue);
            // CreateData maps each named slot to a catalogue type, as the assertions below check.
            // cntrlPanelTgCU gives the regulator's own type and cntrlPanelTemplateName the inlet
            // fan regulator. magnetChrgDt and magnetWaterPhDt give the fan and filter pressure
            // sensors, and actuatorFM the inlet actuator. Slots passed null stay empty.
            generator.Variants.Add(G9.DIGIREG.Generator.CreateData<G2.RM.Specification>(
                name: "RME 250/200", cntrlPanelTgCU: "M1-E2", cntrlPanelTemplateName: "REE6+", controlPanelLcd: null,
                magnetChrgDt: "DTS PSA 100/1500", magnetWaterPhBatt: null, magnetWaterPhDt: "DTS PSA 30/300", magnetWaterCooling: null,
                sensorExT: "TGCU 3", sensorLCD: "LCD Panel", sensorRoom: "TGCU M3", sensorExCondition: null, sensorNightUse: null,
                sensorT2: "TGCU M3", sensorT2Wl: null, actuatorFM: "LF24", actuatorDM: "LM24A", voltageDivider: null,
                revolutionControl: Helper.RevolutionControl.VAV, clapetActuator: null));
            var products = new List<Product>();

            generator.GenerateProducts(products);

            var regulator = Assert.Single(products);
            // The direct cast throws if the generator made any other specification type, so the
            // cast is part of the check.
            var data = ((G9.DIGIREG.Specification)regulator.Specification).Data;
            Assert.Equal("M1-E2", regulator.Type.Current);
            Assert.Equal("RME 250/200", regulator.DigiregUnitType());
            Assert.Equal("REE6+", data.InletFanRegulator.Type.Current);
            // No exhaust fan regulator is named in the variant, so this slot stays null.
            Assert.Null(data.ExhaustFanRegulator);
            Assert.Equal("DTS PSA 100/1500", data.InletFanPressureSensor.Type.Current);
            Assert.Equal("DTS PSA 30/300", data.InletFilterPressureSensor.Type.Current);
            Assert.Equal("LF24", data.InletActuator.Type.Current);
            Assert.Null(data.WaterHeaterRegulator);
        }
    }
}
