/*
 * Draws an LCD panel schema symbol by taking the thermal sensor symbol from the base factory and,
 * when the specification has an owner, adding the owner's type as text with a hollow border beside
 * it.
 */
using System;
using LorsaRa.Common.Collections;
using LorsaRa.Math.LinearAlgebra;
using LorsaRa.Math.LinearAlgebra.Geometry;
using LorsaRa.Math.LinearAlgebra.Geometry.D2;
using LorsaRa.Modelling.Scene.Nodes;
using LorsaRa.Modelling.Scene.Nodes.D2;
using LorsaRa.Modelling.Scene.Materials;
using ThermalSensorSchemaSymbolFactory = LorsaRa.Products.HVAC.Components.Sensor.Thermal.SchemaSymbolFactory;

namespace AlvoNor.Products.G9.DIGIREG.LCDPanel
{
	/// <summary>
	/// Factory declaration of SchemaSymbol.
	/// </summary>
	public class SchemaSymbolFactory : ThermalSensorSchemaSymbolFactory
	{
		/// <summary>
		/// Constructor.
		/// </summary>
		/// <param name="specification">The specification.</param>

		public SchemaSymbolFactory(Specification specification)
			: base(specification)
		{
		}

		/// <summary>
		/// Creates the node that can be used for drawing this object.
		/// </summary>
		/// <returns>The created node.</returns>
		protected override ISceneNode<Vector2> CreateNode()
		{
			LorsaRa.Products.HVAC.Components.Sensor.Thermal.Specification aSpecification = this.Specification;
			GroupNode aGroupNode = base.CreateNode() as GroupNode;

			// Without a specification or owner, the plain base symbol is returned.
			if (aSpecification is not null && aSpecification.Owner != null)
			{
				double aSymbolSize = Helper.SymbolSize;
				double aSymbolSpacing = Helper.SymbolSpacing;

				// Text and border share this shift so they line up. With a symbol size of 10 and
				// spacing of 2, the shift is (7, 2.5).
				MatrixD2 aShiftToRightOfSymbol = MatrixD2.Translation(
					aSymbolSize / 2 + aSymbolSpacing,
					aSymbolSize / 4);

				TextNode aTextNode = new TextNode(
					aSpecification.Owner.Type.CurrentOrDefault(),
					new TextMaterial<Vector2>("Arial", 7.5));
				aTextNode.Transform(aShiftToRightOfSymbol);

				aGroupNode.Children.Add(aTextNode);

				// The border is made 1.2 times the text's content box, leaving a margin around the
				// type text.
				Rectangle aRect = new(aTextNode.SizeWithContentBox * 1.2);
				aRect.Mode = GeometryWithBorderModes.Hollow;
				GeometryNode<Rectangle> aBorderNode = LorsaRa.Modelling.Scene.Nodes.Helper.Node2D(aRect);
				aBorderNode.Transform(aShiftToRightOfSymbol);

				aGroupNode.Children.Add(aBorderNode);
			}


			return aGroupNode;
		}
	}
}
