/*
 * Collects three kinds of helpers on the shared static Helper class. The first are
 * extension-method accessors that read and write named dynamic properties on products, scene
 * nodes, connection ports and groups, with each getter/setter pair sharing one property-key field.
 * The second are factories for brushes and materials, where a curve material for outlines is
 * nested inside a surface material and both use the class's 2D or 3D mesh-parameter fields. The
 * third are camera-view lookups that prefer a specification's own views and otherwise fall back to
 * fixed defaults. Every factory builds a new object per call, and no call order is required.
 */
using System.Collections.Generic;
using LorsaRa.Common;
using LorsaRa.Common.Collections;
using LorsaRa.Common.Colors;
using LorsaRa.Common.Connections;
using LorsaRa.Modelling.Materials;
using LorsaRa.Modelling.Scene;
using LorsaRa.Modelling.Scene.Materials;
using LorsaRa.Modelling.Scene.Nodes;
using LorsaRa.Products.Electrical;
using LorsaRa.Data;
using LorsaRa.Math.LinearAlgebra;
using LorsaRa.Math.LinearAlgebra.Geometry;
using LorsaRa.Physics;
using LorsaRa.Physics.Noises;
using LorsaRa.Products;
using LorsaRa.Products.Specifications;

namespace AlvoNor.Products
{
	public static partial class Helper
	{
		/// <summary>
		/// Returns a fresh layer on every call, so layers made by separate calls are distinct
		/// objects that share only the id ManipulationSpaceId. The same name-plus-false shape is
		/// used by the other two layer factories below.
		/// </summary>
		public static ISceneNodeLayer CreateManipulationSpaceLayer()
		{
			return new SceneNodeLayer(ManipulationSpaceId, "Manipulating space layer", false);
		}
				
		public static ISceneNodeLayer CreateDimensionLayer()
		{
			return new SceneNodeLayer(DimensionLayerId, "Dimension layer", false);
		}
		
		public static ISceneNodeLayer CreateDragAndDropZoneLayer()
		{
			return new SceneNodeLayer(DragAndDropZoneLayerId, "Drag and drop zone layer", false);
		}
		
		/// <summary>
		/// Reads the flag through the generic Value&lt;bool&gt; lookup on HasAirMixingProperty.
		/// What an unset property yields depends on the dynamic-property store, not on this method.
		/// </summary>
		public static bool HasAirMixing(this IHaveDynamicProperties owner)
		{
			return owner.Value<bool>(HasAirMixingProperty);
		}
		
		/// <summary>
		/// Writes the same key that HasAirMixing reads, so the pair round-trips a value.
		/// </summary>
		public static void SetHasAirMixing(this IHaveDynamicProperties owner, bool value)
		{
			owner.SetValue(HasAirMixingProperty, value);
		}
		
		public static bool HasCirculation(this IHaveDynamicProperties owner)
		{
			return owner.Value<bool>(HasCirculationProperty);
		}

		public static void SetHasCirculation(this IHaveDynamicProperties owner, bool value)
		{
			owner.SetValue(HasCirculationProperty, value);
		}

		/// <summary>
		/// The extension is named like its return type and reads FlangeTypeProperty from the port's
		/// dynamic properties.
		/// </summary>
		public static FlangeType FlangeType(this IConnectionPort connectionPort)
		{
			return connectionPort.Value<FlangeType>(FlangeTypeProperty);
		}

		public static void SetFlangeType(this IConnectionPort connectionPort, FlangeType value)
		{
			connectionPort.SetValue<FlangeType>(FlangeTypeProperty, value);
		}

		/// <summary>
		/// Reads BranchLinePointsProperty as IList&lt;Vector3&gt;. The inlet, outlet and
		/// circulation setters below store params arrays under their keys, and their getters still
		/// read them as IList&lt;Vector3&gt; because arrays implement that interface.
		/// </summary>
		public static IList<Vector3> BranchLinePoints(this ISceneNode<Vector3> sceneNode)
		{
			return sceneNode.Value<IList<Vector3>>(BranchLinePointsProperty);
		}

		public static void SetBranchLinePoints(this ISceneNode<Vector3> sceneNode, IList<Vector3> branchLinePoints)
		{
			sceneNode.SetValue(BranchLinePointsProperty, branchLinePoints);
		}

		public static IList<Vector3> InletBranchLinePoints(this ISceneNode<Vector3> sceneNode)
		{
			return sceneNode.Value<IList<Vector3>>(InletBranchLinePointsProperty);
		}

		/// <summary>
		/// Because of params, callers can pass points inline. For example,
		/// SetInletBranchLinePoints(a, b, c) stores a three-element Vector3[] under
		/// InletBranchLinePointsProperty.
		/// </summary>
		public static void SetInletBranchLinePoints(this ISceneNode<Vector3> sceneNode, params Vector3[] inletBranchLinePoints)
		{
			sceneNode.SetValue(InletBranchLinePointsProperty, inletBranchLinePoints);
		}

		public static IList<Vector3> OutletBranchLinePoints(this ISceneNode<Vector3> sceneNode)
		{
			return sceneNode.Value<IList<Vector3>>(OutletBranchLinePointsProperty);
		}

		public static void SetOutletBranchLinePoints(this ISceneNode<Vector3> sceneNode, params Vector3[] outletBranchLinePoints)
		{
			sceneNode.SetValue(OutletBranchLinePointsProperty, outletBranchLinePoints);
		}

		public static IList<Vector3> CirculationBranchLinePoints(this ISceneNode<Vector3> sceneNode)
		{
			return sceneNode.Value<IList<Vector3>>(CirculationBranchLinePointsProperty);
		}

		public static void SetCirculationBranchLinePoints(this ISceneNode<Vector3> sceneNode, params Vector3[] branchLinePoints)
		{
			sceneNode.SetValue(CirculationBranchLinePointsProperty, branchLinePoints);
		}

		public static string PriceListKey(this Product product)
		{
			return product.Value<string>(PriceListKeyProperty);
		}

		/// <summary>
		/// Writes with SetValueFast, while SetClearPriceListKey writes the same key through the
		/// indexer. A later SetClearPriceListKey(true) therefore overwrites whatever key was set
		/// here.
		/// </summary>
		public static void SetPriceListKey(this Product product, string priceListKey)
		{
			product.SetValueFast(PriceListKeyProperty, priceListKey);
		}

		/// <summary>
		/// Only reads the stored flag and clears nothing itself. The nulling of the key happens in
		/// SetClearPriceListKey.
		/// </summary>
		public static bool ClearPriceListKey(this Product product)
		{
			return product.Value<bool>(ClearPriceListKeyProperty);
		}

		public static void SetClearPriceListKey(this Product product, bool clearPriceListKey)
		{
			// The flag is stored first and the key is nulled afterwards. Passing false stores the
			// flag only and keeps any existing key, and calling SetPriceListKey after a true flag
			// leaves both a key and a true flag on the product.
			product[ClearPriceListKeyProperty] = clearPriceListKey;
			// Setting the clear flag to true also nulls the stored price list key, so any key
			// previously set through SetPriceListKey is lost after such a call.
			if (clearPriceListKey)
			{
				product[PriceListKeyProperty] = null;
			}
		}

		public static string UnitRoofSize(this Product product)
		{
			return product.Value<string>(UnitRoofSizeProperty);
		}

		public static void SetUnitRoofSize(this Product product, string unitRoofSize)
		{
			product[UnitRoofSizeProperty] = unitRoofSize;
		}

		/// <summary>
		/// Reads the group through Value&lt;string&gt;, while the setter writes the same key
		/// through the node's DP indexer. The spelling "Dimesions" is part of both the member and
		/// the key names and must match when either is referenced.
		/// </summary>
		public static string BoundingBoxDimesionsGroup(this ISceneNode<Vector3> sceneNode)
		{
			return sceneNode.Value<string>(BoundingBoxDimesionsGroupProperty);
		}

		public static void SetBoundingBoxDimesionsGroup(this ISceneNode<Vector3> sceneNode, string group)
		{
			// Writes through sceneNode.DP rather than SetValue; BoundingBoxDimesionsGroup reads it
			// back by the same key.
			sceneNode.DP[BoundingBoxDimesionsGroupProperty] = group;
		}

		public static string DigiregUnitType(this Product product)
		{
			return product.Value<string>(DigiregUnitTypeProperty);
		}

		public static void SetDigiregUnitType(this Product product, string digiregUnitType)
		{
			product[DigiregUnitTypeProperty] = digiregUnitType;
		}

		public static string UnitType(this Product product)
		{
			return product.Value<string>(UnitTypeProperty);
		}

		public static void SetUnitType(this Product product, string unitType)
		{
			product[UnitTypeProperty] = unitType;
		}

		public static string CondensateDrain(this Product product)
		{
			return product.Value<string>(CondensateDrainProperty);
		}

		public static void SetCondensateDrain(this Product product, string condensateDrain)
		{
			product[CondensateDrainProperty] = condensateDrain;
		}

		public static string WaterPortDescription(this Product product)
		{
			return product.Value<string>(WaterPortDescriptionProperty);
		}

		public static void SetWaterPortDescription(this Product product, string waterPortDescription)
		{
			product[WaterPortDescriptionProperty] = waterPortDescription;
		}

		public static IEnumerable<WaterTemperatureData> ValidWaterTemperatureData(this Product product)
		{
			return product.Value<IEnumerable<WaterTemperatureData>>(ValidWaterTemperatureDataProperty);
		}

		public static void SetValidWaterTemperatureData(this Product product, IEnumerable<WaterTemperatureData> validWaterTemperatureData)
		{
			product[ValidWaterTemperatureDataProperty] = validWaterTemperatureData;
		}

		/// <summary>
		/// Stored as a plain int dynamic property, and the setter does no range check, so zero or
		/// negative counts are kept as given.
		/// </summary>
		public static int Count(this Product product)
		{
			return product.Value<int>(CountProperty);
		}

		public static void SetCount(this Product product, int count)
		{
			product[CountProperty] = count;
		}

		/// <summary>
		/// Stored as a double with no validation in the setter, so any value, including zero or a
		/// negative one, is returned unchanged.
		/// </summary>
		public static double AmbienceNoiseDistance(this Product product)
		{
			return product.Value<double>(AmbienceNoiseDistanceProperty);
		}

		public static void SetAmbienceNoiseDistance(this Product product, double distance)
		{
			product[AmbienceNoiseDistanceProperty] = distance;
		}

		public static DirectionalFactor AmbienceNoiseDirectionalFactor(this Product product)
		{
			return product.Value<DirectionalFactor>(AmbienceNoiseDirectionalFactorProperty);
		}

		public static void SetAmbienceNoiseDirectionalFactor(this Product product, DirectionalFactor factor)
		{
			product[AmbienceNoiseDirectionalFactorProperty] = factor;
		}

		/// <summary>
		/// GroupIndex and SetGroupIndex apply only to Group and use GroupIndexProperty, with no
		/// bounds check.
		/// </summary>
		public static int GroupIndex(this Group group)
		{
			return group.Value<int>(GroupIndexProperty);
		}

		public static void SetGroupIndex(this Group group, int groupIndex)
		{
			group[GroupIndexProperty] = groupIndex;
		}

		/// <summary>
		/// Holds a multi-culture string, not a geometric position, and works on any
		/// IHaveDynamicProperties owner.
		/// </summary>
		public static IMultiCulture<string> Position(this IHaveDynamicProperties item)
		{
			return item.Value<IMultiCulture<string>>(PositionProperty);
		}

		public static void SetPosition(this IHaveDynamicProperties item, IMultiCulture<string> position)
		{
			item.SetValue(PositionProperty, position);
		}


		/// <summary>
		/// Passes 1.0 as the second ColorBrush argument and forwards enableDepthTest. The inlet,
		/// outlet and circulation brushes differ only in their colour field.
		/// </summary>
		public static ColorBrush CreateAirInletBrush(bool enableDepthTest = true)
		{
			return new ColorBrush(AirInletColor, 1.0, enableDepthTest);
		}


		public static ColorBrush CreateAirOutletBrush(bool enableDepthTest = true)
		{
			return new ColorBrush(AirOutletColor, 1.0, enableDepthTest);
		}


		public static ColorBrush CreateAirCirculationBrush(bool enableDepthTest = true)
		{
			return new ColorBrush(AirCirculationColor, 1.0, enableDepthTest);
		}


		/// <summary>
		/// Uses the single-argument ColorBrush constructor, so all other brush settings are left to
		/// ColorBrush's defaults; the two scheme brushes below do the same.
		/// </summary>
		public static ColorBrush CreateMARBrush()
		{
			return new ColorBrush(MARColor);
		}


		public static ColorBrush CreateSchemeBrush()
		{
			return new ColorBrush(Colors.Black);
		}


		/// <summary>
		/// The grey 100,100,100 brush serves as both the fill and the dashed outline in
		/// CreateSchemaDisabledMaterial.
		/// </summary>
		public static ColorBrush CreateSchemeDisabledBrush()
		{
			return new ColorBrush(new ColorSRGB(100, 100, 100));
		}


		/// <summary>
		/// Builds a light-sky-blue filled 2D surface outlined by a 1.0-thick blue curve, both on
		/// the 2D mesh parameters.
		/// </summary>
		public static SurfaceMaterial<Vector2> CreateDragAndDropTargetMaterial()
		{
			CurveMaterial<Vector2> curveMaterial = Helper.CreateCurveMaterial2D(1.0, new ColorBrush(Colors.Blue));
			
			return new SurfaceMaterial<Vector2>(SurfaceModes.Filled, new ColorBrush(Colors.LightSkyBlue), SurfaceMeshParametes2D, curveMaterial);
		}
		
		/// <summary>
		/// enableDepthTest reaches only the outline brush, while the white fill brush uses
		/// ColorBrush defaults. For example, CreateModelAirOutletMaterial(2.0, false) gives a white
		/// surface with a 2.0-thick outlet-coloured outline drawn without depth test.
		/// </summary>
		public static SurfaceMaterial<Vector3> CreateModelAirOutletMaterial(double lineThickness = 1.5, bool enableDepthTest = true)
		{
			CurveMaterial<Vector3> curveMaterial = Helper.CreateCurveMaterial3D(lineThickness, Helper.CreateAirOutletBrush(enableDepthTest));
			
			return new SurfaceMaterial<Vector3>(SurfaceModes.Filled, new ColorBrush(Colors.White), SurfaceMeshParametes, curveMaterial);
		}

		
		public static SurfaceMaterial<Vector3> CreateModelAirInletMaterial(double lineThickness = 1.5, bool enableDepthTest = true)
		{
			CurveMaterial<Vector3> curveMaterial = Helper.CreateCurveMaterial3D(lineThickness, Helper.CreateAirInletBrush(enableDepthTest));
			
			return new SurfaceMaterial<Vector3>(SurfaceModes.Filled, new ColorBrush(Colors.White), SurfaceMeshParametes, curveMaterial);
		}
		
		public static SurfaceMaterial<Vector3> CreateModelAirCirculationMaterial(double lineThickness = 1.5, bool enableDepthTest = true)
		{
			CurveMaterial<Vector3> curveMaterial = Helper.CreateCurveMaterial3D(lineThickness, Helper.CreateAirCirculationBrush(enableDepthTest));
			
			return new SurfaceMaterial<Vector3>(SurfaceModes.Filled, new ColorBrush(Colors.White), SurfaceMeshParametes, curveMaterial);
		}

		/// <summary>
		/// Fills and outlines in the outlet colour. CreateAirOutletBrush(true) and
		/// CreateAirOutletBrush() build the same brush because the parameter defaults to true.
		/// </summary>
		public static SurfaceMaterial<Vector2> CreateSchemaAirOutletMaterial()
		{
			CurveMaterial<Vector2> curveMaterial = Helper.CreateCurveMaterial2D(1.0, Helper.CreateAirOutletBrush(true));
			
			return new SurfaceMaterial<Vector2>(SurfaceModes.FilledWithOutline, Helper.CreateAirOutletBrush(), SurfaceMeshParametes2D, curveMaterial);
		}
		
		public static SurfaceMaterial<Vector2> CreateSchemaAirInletMaterial()
		{
			CurveMaterial<Vector2> curveMaterial = Helper.CreateCurveMaterial2D(1.0, Helper.CreateAirInletBrush(true));
			
			return new SurfaceMaterial<Vector2>(SurfaceModes.FilledWithOutline, Helper.CreateAirInletBrush(), SurfaceMeshParametes2D, curveMaterial);
		}
		
		public static SurfaceMaterial<Vector2> CreateSchemaMARMaterial()
		{
			CurveMaterial<Vector2> curveMaterial = Helper.CreateCurveMaterial2D(1.0, Helper.CreateMARBrush());
			
			return new SurfaceMaterial<Vector2>(SurfaceModes.FilledWithOutline, Helper.CreateMARBrush(), SurfaceMeshParametes2D, curveMaterial);
		}
		
		/// <summary>
		/// Builds its curve directly so it can pass CurveDashStyles.Dash, whereas
		/// CreateCurveMaterial2D always passes null for the dash style.
		/// </summary>
		public static SurfaceMaterial<Vector2> CreateSchemaDisabledMaterial()
		{
			CurveMaterial<Vector2> curveMaterial = new CurveMaterial<Vector2>(1.0, Helper.CreateSchemeDisabledBrush(), CurveDashStyles.Dash, Helper.SurfaceMeshParametes2D);
			
			return new SurfaceMaterial<Vector2>(SurfaceModes.FilledWithOutline, Helper.CreateSchemeDisabledBrush(), SurfaceMeshParametes2D, curveMaterial);
		}

		/// <summary>
		/// Same as CreateSchemaAirOutletMaterial except that the outline thickness is 2.0 instead
		/// of 1.0; the inlet variant below mirrors this.
		/// </summary>
		public static SurfaceMaterial<Vector2> CreateAirOutletMaterial2D()
		{
			CurveMaterial<Vector2> curveMaterial = Helper.CreateCurveMaterial2D(2.0, Helper.CreateAirOutletBrush(true));
			
			return new SurfaceMaterial<Vector2>(SurfaceModes.FilledWithOutline, Helper.CreateAirOutletBrush(), SurfaceMeshParametes2D, curveMaterial);
		}

		public static SurfaceMaterial<Vector2> CreateAirInletMaterial2D()
		{
			CurveMaterial<Vector2> curveMaterial = Helper.CreateCurveMaterial2D(2.0, Helper.CreateAirInletBrush(true));
			
			return new SurfaceMaterial<Vector2>(SurfaceModes.FilledWithOutline, Helper.CreateAirInletBrush(), SurfaceMeshParametes2D, curveMaterial);
		}

		/// <summary>
		/// Fill and outline both use DimensionColor, so dimension lines read as one colour.
		/// </summary>
		public static SurfaceMaterial<Vector2> CreateDimensionLineMaterial()
		{
			CurveMaterial<Vector2> curveMaterial = Helper.CreateCurveMaterial2D(1.0, new ColorBrush(DimensionColor));
						
			return new SurfaceMaterial<Vector2>(SurfaceModes.Filled, new ColorBrush(DimensionColor), SurfaceMeshParametes2D, curveMaterial);
		}
		
		/// <summary>
		/// Uses SurfaceModes.Filled rather than FilledWithOutline, though an outline curve material
		/// is still attached.
		/// </summary>
		public static SurfaceMaterial<Vector2> CreateModelInletMaterial()
		{
			CurveMaterial<Vector2> curveMaterial = Helper.CreateCurveMaterial2D(1.0, Helper.CreateAirInletBrush(true));
			
			return new SurfaceMaterial<Vector2>(SurfaceModes.Filled, Helper.CreateAirInletBrush(), SurfaceMeshParametes2D, curveMaterial);
		}

		public static SurfaceMaterial<Vector2> CreateModelOutletMaterial()
		{
			CurveMaterial<Vector2> curveMaterial = Helper.CreateCurveMaterial2D(1.0, Helper.CreateAirOutletBrush(true));
			
			// The fill brush is built directly from AirOutletColor with the default ColorBrush
			// settings, while CreateModelInletMaterial gets its fill from CreateAirInletBrush().
			return new SurfaceMaterial<Vector2>(SurfaceModes.Filled, new ColorBrush(AirOutletColor), SurfaceMeshParametes2D, curveMaterial);
		}

		/// <summary>
		/// Shared by the 2D factories. It passes null as the dash-style argument and uses
		/// SurfaceMeshParametes2D, while the 3D twin below uses SurfaceMeshParametes.
		/// </summary>
		private static CurveMaterial<Vector2> CreateCurveMaterial2D(double thickness, IBrush brush)
		{
			return new CurveMaterial<Vector2>(thickness, brush, null, SurfaceMeshParametes2D);
		}
		
		private static CurveMaterial<Vector3> CreateCurveMaterial3D(double thickness, IBrush brush)
		{
			return new CurveMaterial<Vector3>(thickness, brush, null, SurfaceMeshParametes);
		}
		
		/// <summary>
		/// Both brushes are blue with depth test on; the outline passes 0.99 and the fill 0.1 as
		/// the second ColorBrush argument. The result is returned as IMaterial&lt;Vector3&gt;
		/// rather than the concrete SurfaceMaterial type.
		/// </summary>
		public static IMaterial<Vector3> CreateManipulationSpaceMaterial()
		{
			CurveMaterial<Vector3> curveMaterial = new CurveMaterial<Vector3>(1.0, new ColorBrush(Colors.Blue, 0.99, true), null, SurfaceMeshParametes);
		        
			return new SurfaceMaterial<Vector3>(SurfaceModes.Filled, new ColorBrush(Colors.Blue, 0.1, true), SurfaceMeshParametes, curveMaterial);
		}

		/// <summary>
		/// Builds a wireframe surface with a null curve material, so no separate outline material
		/// is attached.
		/// </summary>
		public static SurfaceMaterial<Vector3> CreateSurfaceMaterial(IColor color)
		{
			return new SurfaceMaterial<Vector3>(SurfaceModes.Wireframe, new ColorBrush(color), SurfaceMeshParametes, null);
		}

		/// <summary>
		/// Builds a 1.0-thick 3D curve with null dash style, matching what CreateCurveMaterial3D
		/// would return for the same brush.
		/// </summary>
		public static CurveMaterial<Vector3> CreateCurveMaterial(IColor color)
		{
			return new CurveMaterial<Vector3>(1.0, new ColorBrush(color), null, SurfaceMeshParametes);
		}

		/// <summary>
		/// The is check is false for a null specification, so null quietly yields the fallback
		/// instead of throwing. The fallbacks are FrontView here, LeftView for elevation, and
		/// TopView for both floor plan and manipulation space.
		/// </summary>
		public static CameraView DelineationView(LorsaRa.Products.Specifications.ISpecification specification)
		{
			if (specification is ISpecificationWithCameraViews)
			{
				return (specification as ISpecificationWithCameraViews).DelineationView;
			}

			return CameraView.FrontView;
		}

		/// <summary>
		/// Same pattern as DelineationView, except that the fallback when the specification has no
		/// camera views is LeftView.
		/// </summary>
		public static CameraView ElevationView(LorsaRa.Products.Specifications.ISpecification specification)
		{
			if (specification is ISpecificationWithCameraViews)
			{
				return (specification as ISpecificationWithCameraViews).ElevationView;
			}

			return CameraView.LeftView;
		}

		public static CameraView FloorPlanView(LorsaRa.Products.Specifications.ISpecification specification)
		{
			if (specification is ISpecificationWithCameraViews)
			{
				return (specification as ISpecificationWithCameraViews).FloorPlanView;
			}

			return CameraView.TopView;
		}

		/// <summary>
		/// Shares TopView as its fallback with FloorPlanView, so the two agree whenever the
		/// specification has no camera views.
		/// </summary>
		public static CameraView ManipulationSpaceView(LorsaRa.Products.Specifications.ISpecification specification)
		{
			if (specification is ISpecificationWithCameraViews)
			{
				return (specification as ISpecificationWithCameraViews).ManipulationSpaceView;
			}

			return CameraView.TopView;
		}
	}
}
