using System.Xml.Serialization;
using LorsaRa;
using LorsaRa.Common.Collections;
using LorsaRa.Data;
using LorsaRa.Math;
using LorsaRa.Math.LinearAlgebra;
using LorsaRa.Math.LinearAlgebra.Geometry.D2;
using LorsaRa.Modelling.Dimensions;
using LorsaRa.Modelling.Materials;
using LorsaRa.Modelling.Scene;
using LorsaRa.Modelling.Scene.Nodes;
using LorsaRa.Modelling.Scene.Nodes.D2;
using LorsaRa.Modelling.Scene.Nodes.D3;
using LorsaRa.Products;
using LorsaRa.Products.Electrical;
using LorsaRa.Products.Electrical.Components.Actuator;
using LorsaRa.Products.Specifications;
using AlvoNor.Products.G7.G1.Siemens.GDB;

namespace AlvoNor.Products.G7.G1.Siemens.GDB
{
	public class Model3DFactory : global::LorsaRa.Products.Model3DFactory
	{
		public Model3DFactory(Specification specification) :
			// When specification is created in the constructor of base class, 
			// this instance will not exist when creating the Model3D.
			// Therefore CreateModel3DFactory method must be overriden in specification class
			// to return the instance of this class after Specification instance exists
			base(specification, true)
		{
		}

		/// <summary>
		/// An empty scene node is returned, so the actuator has no geometry; only its data and
		/// ports are used.
		/// </summary>
		protected override ISceneNode<Vector3> CreateNode()
		{
			return new SceneNode<Vector3>();
		}
	}
}
