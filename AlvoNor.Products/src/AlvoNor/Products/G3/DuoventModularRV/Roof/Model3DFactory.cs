/*
 * Builds the roof's 3D model as a box whose top slopes between two heights measured above the
 * containing unit's base, with two rectangles on its low side. The factory tracks the owner's
 * Container property and moves its SpecificationSetCompleted subscription to each new container's
 * unit specification. When that event fires, the roof specification is set to its owner again.
 * Depth comes from GetRoofDepth, which the roof data shares.
 */
using LorsaRa.Common.Events;
using LorsaRa.Common.Specifications;
using LorsaRa.Math.LinearAlgebra;
using LorsaRa.Math.LinearAlgebra.Geometry;
using LorsaRa.Math.LinearAlgebra.Geometry.D3;
using LorsaRa.Modelling.Scene.Nodes;
using LorsaRa.Modelling.Scene.Nodes.D3;

using Product = LorsaRa.Products.Product;

namespace AlvoNor.Products.G3.DuoventModularRV.Roof;

public class Model3DFactory : LorsaRa.Products.Model3DFactory
{
	/// <summary>
	/// Subscribes to the current container at construction. The cast assumes the container's
	/// specification is the unit specification.
	/// </summary>
	public Model3DFactory( Specification specification ) : base( specification, withOwnerProperties: true )
	{
		var owner = specification.Owner;
		owner.PropertyChanged += OnOwnerPropertyChanged;
		if( owner.Container != null )
			( owner.Container.Specification as G3.DuoventModularRV.Specification ).SpecificationSetCompleted += OnOwnerContainerSpecificationSetCompleted;
	}

	protected override ISceneNode<Vector3> CreateNode()
	{
		var specification	= Specification as Specification;
		var data			= specification.Data;
		var shape			= data.ShapeDescription;

		// Orients the mount port at the origin along E2, the vertical axis of the mesh built
		// below.
		data.MountPointPortData.AditionalPortProperties[LorsaRa.Products.Helper.Appearance3DModelPortDataProperty] = new LorsaRa.Products.PortOrientation<Vector3>( Vector3.Zero, Vector3.E2 );
		return CreateVerticalShapeNode( specification, shape );
	}

	private void OnOwnerPropertyChanged( object sender, System.ComponentModel.PropertyChangedEventArgs e )
	{
		// Reacts only to Container changes that arrive as the library's PropertyChangedEventArgs,
		// which carry the old and new values.
		if( e.SinglePropertyName() == nameof( Product.Container ) && e is PropertyChangedEventArgs )
		{
			var args = e as PropertyChangedEventArgs;

			var specification = ( args.OldValue as Product )?.Specification;
			if( specification != null )
				( specification as G3.DuoventModularRV.Specification ).SpecificationSetCompleted -= OnOwnerContainerSpecificationSetCompleted;

			specification = ( args.NewValue as Product )?.Specification;
			if( specification != null )
				( specification as G3.DuoventModularRV.Specification ).SpecificationSetCompleted += OnOwnerContainerSpecificationSetCompleted;
		}
	}
	private void OnOwnerContainerSpecificationSetCompleted( object sender, SpecificationSetEventArgs e )
	{
		Specification.Set( Specification.Owner, true );
	}

	static ISceneNode<Vector3> CreateVerticalShapeNode( Specification specification, UniversalShapeDescription shape )
	{
		var product = specification.Owner;
		// A roof with no owner or no container gets an empty node.
		if( product == null || product.Container == null )
			return new SceneNode<Vector3>();

		double unitBase = ( product.Container.Specification as G3.DuoventModularRV.Specification ).Data.ShapeDescription[ "B" ];
		// Heights are taken relative to the unit's "B". For example, B1 = 2.4, B2 = 2.1 and B =
		// 1.8 give height1 = 0.6 on the +x side and height2 = 0.3 on the -x side.
		double height1	= shape[ "B1" ] - unitBase;
		double height2	= shape[ "B2" ] - unitBase;

		var roof	= new GroupNode();
		double d	= GetRoofDepth( shape, specification );
		double w	= shape[ "A2" ];

		// The first four vertices form the floor at y = 0. The last four form the top, with the +x
		// edge at height1 and the -x edge at height2.
		var vertices = new System.Collections.Generic.List<Vector3>( 8 )
		{
			new Vector3( -w / 2, 0, -d / 2 ),
			new Vector3(  w / 2, 0,	-d / 2 ),
			new Vector3(  w / 2, 0,  d / 2 ),
			new Vector3( -w / 2, 0,  d / 2 ),

			new Vector3( -w / 2, height2, -d / 2 ),
			new Vector3(  w / 2, height1, -d / 2 ),
			new Vector3(  w / 2, height1,  d / 2 ),
			new Vector3( -w / 2, height2,  d / 2 ),
		};

		// Five faces cover the +x side, the -x side, both z sides and the sloped top, leaving the
		// floor open.
		var polygons = new System.Collections.Generic.List<IndexPolygon>( 5 )
		{
			new IndexPolygon( 1, 5, 6, 2 ),
			new IndexPolygon( 3, 7, 4, 0 ),
			new IndexPolygon( 0, 4, 5, 1 ),
			new IndexPolygon( 2, 6, 7, 3 ),
			new IndexPolygon( 4, 7, 6, 5 ),
		};

		roof.Children.Add( new PolygonMesh( vertices, polygons ).Node3D() );

		// The rectangle is d/2.5 wide and 0.75 × height2 tall. It is turned to face along x and
		// placed on the -x face at half of height2. Its centre sits 1.2 half-widths from z = 0.
		// With d = 1.0 the width is 0.4, the centres are at z = ±0.24, and the gap between the two
		// rectangles is 0.08.
		var rect = new Rectangle( d / 2.5, height2 * 0.75 );
		var node = rect.Node3D();
		node.Transform( MatrixD3.RotationFromE3( Vector3.E1 ) );
		node.Transform( MatrixD3.Translation( -w / 2, height2 * 0.5, rect.HalfSize.Width * 1.2 ) );
		roof.Children.Add( node );

		// A second node from the same rectangle is mirrored to negative z.
		node = rect.Node3D();
		node.Transform( MatrixD3.RotationFromE3( Vector3.E1 ) );
		node.Transform( MatrixD3.Translation( -w / 2, height2 * 0.5, -rect.HalfSize.Width * 1.2 ) );
		roof.Children.Add( node );

		return roof;
	}

	/// <summary>
	/// Without a unit container the depth is "L1". With one, it is "L1" when the unit has air
	/// mixing and "2_L1" otherwise.
	/// </summary>
	internal static double	GetRoofDepth( UniversalShapeDescription shape, Specification specification )
	{
		if( specification.Owner?.Container?.Specification is not G3.DuoventModularRV.Specification unitSpecification )
			return shape[ "L1" ];

		return DuoventModularRV.Model3DFactory.HasAirMixing( unitSpecification ) ? shape[ "L1" ] : shape[ "2_L1" ];
	}
}
