/*
 * Describes an air coil by its geometry, materials and layout, and supplies
 * volume-flow-to-pressure-gradient values for flow calculations. Most choices are stored as short
 * codes that key into static tables of (code, label) pairs; a string-parsing constructor turns
 * labels into codes, and FillInputData turns codes back into labels for a LeelcoilInputDataBase.
 * Each field is exposed as a property that writes through SetValue and is described by a static
 * IProperty. Serialize writes the raw fields under fixed keys, and the nested Activator reads the
 * same keys back and then moves older size values into their newer fields by file version.
 * Subclasses supply Name and the pressure-gradient formula.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using LorsaRa.Common;
using LorsaRa.Common.Containments;
using LorsaRa.Common.PropertyDefinitions;
using LorsaRa.Physics.Flows;
using LorsaRa.Physics.Flows.Characteristics.Pressure;
using LorsaRa.Common.XML;
using AlvoNor.Service.Common;
using AlvoNor.Products;

namespace AlvoNor.Core.OemBat
{
	/// <summary>
	/// Abstract coil description whose valid state range and domain are both full intervals, so any
	/// double is accepted as a state; both gradient entry points end in the subclass's
	/// EvaluatePressureGradient.
	/// </summary>
	public abstract class CharacteristicBase
		: ValidStatesBase<double>
		, IHaveAvailableProperties
		, ISerializable
		, IVolumeFlowDependantCharacteristic
	{
		/// <summary>
		/// One property descriptor per stored field, built in the static constructor; each setter
		/// raises its change through the matching descriptor's Name.
		/// </summary>
		public static readonly IProperty PatternProperty;
		public static readonly IProperty DistanceBetweenFinsProperty;
		public static readonly IProperty SurfaceOfFinsProperty;
		public static readonly IProperty MaterialOfCasingProperty;
		public static readonly IProperty MaterialOfTubesProperty;
		public static readonly IProperty MaterialOfFinsProperty;
		public static readonly IProperty TypeOfCoilProperty;
		public static readonly IProperty TransportVersionProperty;
		public static readonly IProperty DirectionOfAirProperty;
		public static readonly IProperty TypeOfTubeProperty;
		public static readonly IProperty TypeOfConnectToOutProperty;
		public static readonly IProperty NumberOfRowsProperty;
		public static readonly IProperty NumberOfCircuitsProperty;
		public static readonly IProperty TypeDimensionProperty;
		public static readonly IProperty CoilHeightProperty;
		public static readonly IProperty FinBlockHeightProperty;
		public static readonly IProperty FinBlockWidthProperty;
		public static readonly IProperty CoilLenghtProperty;
		public static readonly IProperty CoilHeightIncludingPlatesProperty;
		public static readonly IProperty CoilWidthProperty;
		public static readonly IProperty NumberOfSubCoilsProperty;
		public static readonly IProperty NumberOfTubesProperty;
		public static readonly IProperty NumberOfInjectionsProperty;
		public static readonly IProperty RankOfCoilProperty;

		/// <summary>
		/// Lookup tables of (code, label) pairs; Item1 is the code kept in the fields and
		/// serialized, Item2 is the label parsed from or written to text. Codes are not contiguous,
		/// so lookups go by code with First, never by position, except the fin-material branch in
		/// the string constructor.
		/// </summary>
		public static readonly IList<Tuple<short, string>> Patterns;
		public static readonly IList<Tuple<short, float>> DistancesBetweenFins;
		public static readonly IList<Tuple<short, string>> SurfacesOfFins;
		public static readonly IList<Tuple<short, string>> MaterialsOfCasing;
		public static readonly IList<Tuple<short, string>> MaterialsOfTubes;
		public static readonly IList<Tuple<short, string>> MaterialsOfFins;
		public static readonly IList<Tuple<short, string>> TypesOfCoil;
		public static readonly IList<Tuple<short, string>> TransportVersions;
		public static readonly IList<Tuple<short, string>> DirectionsOfAir;
		public static readonly IList<Tuple<short, string>> TypesOfTube;
		public static readonly IList<Tuple<short, string>> TypesOfConnectToOut;
		public static readonly IList<Tuple<short, string>> TypesDimensions;

		/// <summary>
		/// Backing fields; the coded ones hold an Item1 value from the matching table, and the
		/// float ones hold raw sizes.
		/// </summary>
		private short _pattern;
		private short _distanceBetweenFins;
		private short _surfaceOfFins;
		private short _materialOfCasing;
		private short _materialOfTubes;
		private short _materialOfFins;
		private short _typeOfCoil;
		private short _transportVersion;
		private short _directionOfAir;
		private short _typeOfTube;
		private short _typeOfConnectToOut;
		private short _numberOfRows;
		private short _numberOfCircuits;
		private short _typeDimension;
		private float _coilHeight;
		private float _finBlockHeight;
		private float _finBlockWidth;
		private float _coilLenght;
		private float _coilHeightIncludingPlates;
		private float _coilWidth;
		private short _numberOfSubCoils;
		private short _numberOfTubes;
		private short _numberOfInjections;
		private short _rankOfCoil;

		public abstract string Name { get; }

		/// <summary>
		/// Computes the pressure gradient for a state and a volume flow; both public gradient
		/// methods forward here unchanged.
		/// </summary>
		protected abstract double EvaluatePressureGradient(double state, double volumeFlow);

		/// <summary>
		/// Tables are filled first because CreatePropertyFromList receives them; the remaining size
		/// and count properties use CreateProperty.
		/// </summary>
		static CharacteristicBase()
		{
			// Code 6 is absent, so a stored Pattern of 6 makes the label lookup in FillInputData
			// throw.
			Patterns = new List<Tuple<short, string>>
			{
				new Tuple<short, string>(0, "1S1"),
				new Tuple<short, string>(1, "2S1"),
				new Tuple<short, string>(2, "2S9"),
				new Tuple<short, string>(3, "3S2"),
				new Tuple<short, string>(4, "3S9"),
				new Tuple<short, string>(5, "3S3"),
				new Tuple<short, string>(7, "4S6")
			};

			// Listed by code, not by spacing; code 17 is 1.33, the smallest spacing, and codes 18,
			// 19 and 24 are absent.
			DistancesBetweenFins = new List<Tuple<short, float>>
			{
				new Tuple<short, float>(1, 1.41f),
				new Tuple<short, float>(2, 1.58f),
				new Tuple<short, float>(3, 1.81f),
				new Tuple<short, float>(4, 2.12f),
				new Tuple<short, float>(5, 2.31f),
				new Tuple<short, float>(6, 2.54f),
				new Tuple<short, float>(7, 2.83f),
				new Tuple<short, float>(8, 3.17f),
				new Tuple<short, float>(9, 3.63f),
				new Tuple<short, float>(10, 4.23f),
				new Tuple<short, float>(11, 5.08f),
				new Tuple<short, float>(12, 6.35f),
				new Tuple<short, float>(13, 7f),
				new Tuple<short, float>(14, 8f),
				new Tuple<short, float>(15, 9f),
				new Tuple<short, float>(16, 10f),
				new Tuple<short, float>(17, 1.33f),
				new Tuple<short, float>(20, 2f),
				new Tuple<short, float>(21, 3.5f),
				new Tuple<short, float>(22, 4f),
				new Tuple<short, float>(23, 3f),
				new Tuple<short, float>(25, 1.95f),
				new Tuple<short, float>(26, 1.7f),
				new Tuple<short, float>(27, 2.63f),
				new Tuple<short, float>(28, 6f)
			};

			// PD precedes PP, so a prefix lookup for "P" in the string constructor resolves to PD
			// (code 2), never PP.
			SurfacesOfFins = new List<Tuple<short, string>>
			{
				new Tuple<short, string>(1, "GD"),
				new Tuple<short, string>(2, "PD"),
				new Tuple<short, string>(0, "PP"),
				new Tuple<short, string>(3, "E")
			};

			MaterialsOfCasing = new List<Tuple<short, string>>
			{
				new Tuple<short, string>(0, "Galva"),
				new Tuple<short, string>(1, "Cooper"),
				new Tuple<short, string>(2, "Smooth aluminum"),
				new Tuple<short, string>(3, "Inox 316L")
			};

			MaterialsOfTubes = new List<Tuple<short, string>>
			{
				new Tuple<short, string>(0, "Copper"),
				new Tuple<short, string>(1, "Tinned copper")
			};

			// Positions and codes differ here: position 3 holds code 5, which the string
			// constructor relies on when it indexes this list.
			MaterialsOfFins = new List<Tuple<short, string>>
			{
				new Tuple<short, string>(0, "Aluminum"),
				new Tuple<short, string>(1, "Coated aluminum"),
				new Tuple<short, string>(2, "Copper"),
				new Tuple<short, string>(5, "Hydrophile")
			};

			TypesOfCoil = new List<Tuple<short, string>>
			{
				new Tuple<short, string>(0, "Right"),
				new Tuple<short, string>(1, "Left"),
			};

			TransportVersions = new List<Tuple<short, string>>
			{
				new Tuple<short, string>(0, "No"),
				new Tuple<short, string>(1, "Yes")
			};

			DirectionsOfAir = new List<Tuple<short, string>>
			{
				new Tuple<short, string>(0, "Horizontal"),
				new Tuple<short, string>(1, "Vertical")
			};

			TypesOfTube = new List<Tuple<short, string>>
			{
				new Tuple<short, string>(0, "Smooth"),
				new Tuple<short, string>(1, "Grooved"),
				new Tuple<short, string>(3, "Transport 0.39"),
				new Tuple<short, string>(4, "Transport 0.35")
			};

			TypesOfConnectToOut = new List<Tuple<short, string>>
			{
				new Tuple<short, string>(0, "Nothing"),
				new Tuple<short, string>(1, "Flange")
			};

			TypesDimensions = new List<Tuple<short, string>>
			{
				new Tuple<short, string>(0, "Dimension of fin block"),
				new Tuple<short, string>(1, "Total dimension of coil (including plates)")
			};

			PatternProperty = CreatePropertyFromList("Pattern", Patterns);
			DistanceBetweenFinsProperty = CreatePropertyFromList("DistanceBetweenFins", DistancesBetweenFins);
			SurfaceOfFinsProperty = CreatePropertyFromList("SurfaceOfFins", SurfacesOfFins);
			MaterialOfCasingProperty = CreatePropertyFromList("MaterialOfCasing", MaterialsOfCasing);
			MaterialOfTubesProperty = CreatePropertyFromList("MaterialOfTubes", MaterialsOfTubes);
			MaterialOfFinsProperty = CreatePropertyFromList("MaterialOfFins", MaterialsOfFins);
			TypeOfCoilProperty = CreatePropertyFromList("TypeOfCoil", TypesOfCoil);
			TransportVersionProperty = CreatePropertyFromList("TransportVersion", TransportVersions);
			DirectionOfAirProperty = CreatePropertyFromList("DirectionOfAir", DirectionsOfAir);
			TypeOfTubeProperty = CreatePropertyFromList("TypeOfTube", TypesOfTube);
			TypeOfConnectToOutProperty = CreatePropertyFromList("TypeOfConnectToOut", TypesOfConnectToOut);
			NumberOfRowsProperty = CreateProperty("NumberOfRows");
			NumberOfCircuitsProperty = CreateProperty("NumberOfCircuits");
			TypeDimensionProperty = CreatePropertyFromList("TypeDimension", TypesDimensions);
			CoilHeightProperty = CreateProperty("CoilHeight");
			FinBlockHeightProperty = CreateProperty("FinBlockHeight");
			FinBlockWidthProperty = CreateProperty("FinBlockWidth");
			CoilLenghtProperty = CreateProperty("CoilLenght");
			CoilHeightIncludingPlatesProperty = CreateProperty("CoilHeightIncludingPlates");
			CoilWidthProperty = CreateProperty("CoilWidth");
			NumberOfSubCoilsProperty = CreateProperty("NumberOfSubCoils");
			NumberOfTubesProperty = CreateProperty("NumberOfTubes");
			NumberOfInjectionsProperty = CreateProperty("NumberOfInjections");
			RankOfCoilProperty = CreateProperty("RankOfCoil");
		}

		/// <summary>
		/// Parses a space-separated type string; index 0 is not read, and a missing field gives
		/// IndexOutOfRangeException while an unmatched label makes First throw
		/// InvalidOperationException. Numbers go through short.Parse, float.Parse and double.Parse
		/// without a culture argument, so the current culture's decimal separator applies.
		/// </summary>
		protected CharacteristicBase(string lloydType)
		{
			string[] parts = lloydType.Split(' ');

			this.Pattern = Patterns.First(i => i.Item2 == parts[1]).Item1;
			// Prefix match: "G" gives GD (1), "P" gives PD (2), "E" gives E (3).
			this.SurfaceOfFins = SurfacesOfFins.First(i => i.Item2.StartsWith(parts[2])).Item1;
			this.NumberOfRows = short.Parse(parts[3]);
			this.NumberOfTubes = short.Parse(parts[4]);
			this.CoilLenght = float.Parse(parts[5]);
			// The spacing field is read as hundredths: "0254" trims to "254", divides to 2.54, and
			// DoubleHelper.Equal picks code 6; the tolerant compare is needed because the table
			// holds floats.
			this.DistanceBetweenFins = DistancesBetweenFins.First(i => LorsaRa.Common.DoubleHelper.Equal(i.Item2, (double.Parse(parts[6].TrimStart('0'))) / 100d)).Item1; 
			this.NumberOfInjections = short.Parse(parts[7]);
			this.NumberOfCircuits = short.Parse(parts[8]);

			// "A" maps to position 0 (Aluminum, code 0) and "H" to position 3 (Hydrophile, code
			// 5); any other letter throws NotSupportedException.
			if (parts[9] == "A")
				this.MaterialOfFins = MaterialsOfFins[0].Item1;
			else if (parts[9] == "H")
				this.MaterialOfFins = MaterialsOfFins[3].Item1;
			else
				throw new NotSupportedException();

			// L and R are translated to the first letters of "Smooth" and "Grooved" so the prefix
			// lookup gives codes 0 and 1; other letters are matched as they stand.
			string tubeTypeCode = parts[10];
			if (tubeTypeCode == "L") 
				tubeTypeCode = "S";
			else if (tubeTypeCode == "R") 
				tubeTypeCode = "G";
			// A code field cannot hold the space in "Transport 0.35", so a transport tube always
			// matches "Transport 0.39" first and is stored as 3.
			this.TypeOfTube = TypesOfTube.First(i => i.Item2.StartsWith(tubeTypeCode)).Item1;
		}

		/// <summary>
		/// Leaves every field at zero, which is a valid code for most tables but not for
		/// DistanceBetweenFins, where 0 has no entry.
		/// </summary>
		protected CharacteristicBase()
		{
		}

		/// <summary>
		/// Every property follows this shape: SetValue receives the property name, whether the
		/// value differs from the field, the new value and the field by reference.
		/// </summary>
		public short Pattern
		{
			get { return _pattern; }
			set { SetValue(PatternProperty.Name, value != _pattern, value, ref _pattern); }
		}

		public short DistanceBetweenFins
		{
			get { return _distanceBetweenFins; }
			set { SetValue(DistanceBetweenFinsProperty.Name, value != _distanceBetweenFins, value, ref _distanceBetweenFins); }
		}

		public short SurfaceOfFins
		{
			get { return _surfaceOfFins; }
			set { SetValue(SurfaceOfFinsProperty.Name, value != _surfaceOfFins, value, ref _surfaceOfFins); }
		}

		public short MaterialOfCasing
		{
			get { return _materialOfCasing; }
			set { SetValue(MaterialOfCasingProperty.Name, value != _materialOfCasing, value, ref _materialOfCasing); }
		}

		public short MaterialOfTubes
		{
			get { return _materialOfTubes; }
			set { SetValue(MaterialOfTubesProperty.Name, value != _materialOfTubes, value, ref _materialOfTubes); }
		}

		public short MaterialOfFins
		{
			get { return _materialOfFins; }
			set { SetValue(MaterialOfFinsProperty.Name, value != _materialOfFins, value, ref _materialOfFins); }
		}

		public short TypeOfCoil
		{
			get { return _typeOfCoil; }
			set { SetValue(TypeOfCoilProperty.Name, value != _typeOfCoil, value, ref _typeOfCoil); }
		}

		public short TransportVersion
		{
			get { return _transportVersion; }
			set { SetValue(TransportVersionProperty.Name, value != _transportVersion, value, ref _transportVersion); }
		}

		public short DirectionOfAir
		{
			get { return _directionOfAir; }
			set { SetValue(DirectionOfAirProperty.Name, value != _directionOfAir, value, ref _directionOfAir); }
		}

		public short TypeOfTube
		{
			get { return _typeOfTube; }
			set { SetValue(TypeOfTubeProperty.Name, value != _typeOfTube, value, ref _typeOfTube); }
		}

		public short TypeOfConnectToOut
		{
			get { return _typeOfConnectToOut; }
			set { SetValue(TypeOfConnectToOutProperty.Name, value != _typeOfConnectToOut, value, ref _typeOfConnectToOut); }
		}

		public short NumberOfRows
		{
			get { return _numberOfRows; }
			set { SetValue(NumberOfRowsProperty.Name, value != _numberOfRows, value, ref _numberOfRows); }
		}

		public short NumberOfCircuits
		{
			get { return _numberOfCircuits; }
			set { SetValue(NumberOfCircuitsProperty.Name, value != _numberOfCircuits, value, ref _numberOfCircuits); }
		}

		public short TypeDimension
		{
			get { return _typeDimension; }
			set { SetValue(TypeDimensionProperty.Name, value != _typeDimension, value, ref _typeDimension); }
		}

		/// <summary>
		/// Float properties compare with exact inequality, so any bit-level difference counts as a
		/// change.
		/// </summary>
		public float CoilHeight
		{
			get { return _coilHeight; }
			set { SetValue(CoilHeightProperty.Name, value != _coilHeight, value, ref _coilHeight); }
		}

		public float FinBlockHeight
		{
			get { return _finBlockHeight; }
			set { SetValue(FinBlockHeightProperty.Name, value != _finBlockHeight, value, ref _finBlockHeight); }
		}

		public float FinBlockWidth
		{
			get { return _finBlockWidth; }
			set { SetValue(FinBlockWidthProperty.Name, value != _finBlockWidth, value, ref _finBlockWidth); }
		}

		public float CoilLenght
		{
			get { return _coilLenght; }
			set { SetValue(CoilLenghtProperty.Name, value != _coilLenght, value, ref _coilLenght); }
		}

		public float CoilHeightIncludingPlates
		{
			get { return _coilHeightIncludingPlates; }
			set { SetValue(CoilHeightIncludingPlatesProperty.Name, value != _coilHeightIncludingPlates, value, ref _coilHeightIncludingPlates); }
		}

		public float CoilWidth
		{
			get { return _coilWidth; }
			set { SetValue(CoilWidthProperty.Name, value != _coilWidth, value, ref _coilWidth); }
		}

		public short NumberOfSubCoils
		{
			get { return _numberOfSubCoils; }
			set { SetValue(NumberOfSubCoilsProperty.Name, value != _numberOfSubCoils, value, ref _numberOfSubCoils); }
		}

		public short NumberOfTubes
		{
			get { return _numberOfTubes; }
			set { SetValue(NumberOfTubesProperty.Name, value != _numberOfTubes, value, ref _numberOfTubes); }
		}

		public short NumberOfInjections
		{
			get { return _numberOfInjections; }
			set { SetValue(NumberOfInjectionsProperty.Name, value != _numberOfInjections, value, ref _numberOfInjections); }
		}

		public short RankOfCoil
		{
			get { return _rankOfCoil; }
			set { SetValue(RankOfCoilProperty.Name, value != _rankOfCoil, value, ref _rankOfCoil); }
		}

		/// <summary>
		/// Yields all 24 descriptors in declaration order, built fresh on each enumeration.
		/// </summary>
		public IEnumerable<IProperty> AvailableProperties
		{
			get
			{
				yield return PatternProperty;
				yield return DistanceBetweenFinsProperty;
				yield return SurfaceOfFinsProperty;
				yield return MaterialOfCasingProperty;
				yield return MaterialOfTubesProperty;
				yield return MaterialOfFinsProperty;
				yield return TypeOfCoilProperty;
				yield return TransportVersionProperty;
				yield return DirectionOfAirProperty;
				yield return TypeOfTubeProperty;
				yield return TypeOfConnectToOutProperty;
				yield return NumberOfRowsProperty;
				yield return NumberOfCircuitsProperty;
				yield return TypeDimensionProperty;
				yield return CoilHeightProperty;
				yield return FinBlockHeightProperty;
				yield return FinBlockWidthProperty;
				yield return CoilLenghtProperty;
				yield return CoilHeightIncludingPlatesProperty;
				yield return CoilWidthProperty;
				yield return NumberOfSubCoilsProperty;
				yield return NumberOfTubesProperty;
				yield return NumberOfInjectionsProperty;
				yield return RankOfCoilProperty;
			}
		}

		public override IContainment<double> ValidStates
		{
			get { return Interval<double>.Full; }
		}

		/// <summary>
		/// Empty unless a subclass overrides it.
		/// </summary>
		public virtual string Description
		{
			get { return string.Empty; }
		}

		/// <summary>
		/// Always false in this base class and not virtual, so subclasses cannot change it.
		/// </summary>
		public bool IsActive
		{
			get { return false; }
		}

		public IContainment<double> Domain
		{
			get { return DoubleInterval.Full; }
		}

		public double VolumeFlowToPressureGradient(double state, double volumeFlow)
		{
			return EvaluatePressureGradient(state, volumeFlow);
		}

		/// <summary>
		/// Converts the flow with VolumeFlow() and then behaves as VolumeFlowToPressureGradient.
		/// </summary>
		public double FlowToPressureGradient(double state, Flow flow)
		{
			return EvaluatePressureGradient(state, flow.VolumeFlow());
		}

		/// <summary>
		/// Writes fields, not properties, under keys that must match those read in
		/// Activator.FillProperties; shorts stay shorts and floats stay floats, matching the casts
		/// used on reading.
		/// </summary>
		public virtual void Serialize(ISerializationData data)
		{
			data.AddValueType(_pattern, "Pattern");
			data.AddValueType(_distanceBetweenFins, "DistanceBetweenFins");
			data.AddValueType(_surfaceOfFins, "SurfaceOfFins");
			data.AddValueType(_materialOfCasing, "MaterialOfCasing");
			data.AddValueType(_materialOfTubes, "MaterialOfTubes");
			data.AddValueType(_materialOfFins, "MaterialOfFins");
			data.AddValueType(_typeOfCoil, "TypeOfCoil");
			data.AddValueType(_transportVersion, "TransportVersion");
			data.AddValueType(_directionOfAir, "DirectionOfAir");
			data.AddValueType(_typeOfTube, "TypeOfTube");
			data.AddValueType(_typeOfConnectToOut, "TypeOfConnectToOut");
			data.AddValueType(_numberOfRows, "NumberOfRows");
			data.AddValueType(_numberOfCircuits, "NumberOfCircuits");
			data.AddValueType(_typeDimension, "TypeDimension");
			data.AddValueType(_coilHeight, "CoilHeight");
			data.AddValueType(_finBlockHeight, "FinBlockHeight");
			data.AddValueType(_finBlockWidth, "FinBlockWidth");
			data.AddValueType(_coilLenght, "CoilLenght");
			data.AddValueType(_coilHeightIncludingPlates, "CoilHeightIncludingPlates");
			data.AddValueType(_coilWidth, "CoilWidth");
			data.AddValueType(_numberOfSubCoils, "NumberOfSubCoils");
			data.AddValueType(_numberOfTubes, "NumberOfTubes");
			data.AddValueType(_numberOfInjections, "NumberOfInjections");
			data.AddValueType(_rankOfCoil, "RankOfCoil");
		}

		/// <summary>
		/// Base for deserialization factories: subclasses create the concrete instance in
		/// CreateObject, and FillProperties then loads the shared fields into it.
		/// </summary>
		public abstract class Activator : IObjectActivator
		{
			#region IObjectActivator Members

			public abstract object CreateObject(IDeserializationData data);

			public bool CanFillProperties
			{
				get { return true; }
			}

			/// <summary>
			/// Item must be a CharacteristicBase. Fields are set directly, without SetValue, and
			/// only the version upgrade below goes through the property setters.
			/// </summary>
			public virtual void FillProperties(IDeserializationData data, object item)
			{
				var obj = item as CharacteristicBase;
				obj._pattern = (short)data.GetPropertyValue("Pattern");
				obj._distanceBetweenFins = (short)data.GetPropertyValue("DistanceBetweenFins");
				obj._surfaceOfFins = (short)data.GetPropertyValue("SurfaceOfFins");
				obj._materialOfCasing = (short)data.GetPropertyValue("MaterialOfCasing");
				obj._materialOfTubes = (short)data.GetPropertyValue("MaterialOfTubes");
				obj._materialOfFins = (short)data.GetPropertyValue("MaterialOfFins");
				obj._typeOfCoil = (short)data.GetPropertyValue("TypeOfCoil");
				obj._transportVersion = (short)data.GetPropertyValue("TransportVersion");
				obj._directionOfAir = (short)data.GetPropertyValue("DirectionOfAir");
				obj._typeOfTube = (short)data.GetPropertyValue("TypeOfTube");
				obj._typeOfConnectToOut = (short)data.GetPropertyValue("TypeOfConnectToOut");
				obj._numberOfRows = (short)data.GetPropertyValue("NumberOfRows");
				obj._numberOfCircuits = (short)data.GetPropertyValue("NumberOfCircuits");
				obj._typeDimension = (short)data.GetPropertyValue("TypeDimension");
				obj._coilHeight = (float)data.GetPropertyValue("CoilHeight");
				obj._finBlockHeight = (float)data.GetPropertyValue("FinBlockHeight");
				obj._finBlockWidth = (float)data.GetPropertyValue("FinBlockWidth");
				obj._coilLenght = (float)data.GetPropertyValue("CoilLenght");
				obj._coilHeightIncludingPlates = (float)data.GetPropertyValue("CoilHeightIncludingPlates");
				obj._coilWidth = (float)data.GetPropertyValue("CoilWidth");
				obj._numberOfSubCoils = (short)data.GetPropertyValue("NumberOfSubCoils");
				obj._numberOfTubes = (short)data.GetPropertyValue("NumberOfTubes");
				obj._numberOfInjections = (short)data.GetPropertyValue("NumberOfInjections");
				obj._rankOfCoil = (short)data.GetPropertyValue("RankOfCoil");

				// changing to new input (coil lenght and fin width)
				if (data.Reader.Version <= 52)
				{
					// Files of version 52 or older kept the fin-block width in CoilHeight; it
					// moves to FinBlockWidth and CoilHeight and CoilLenght are cleared.
					if (obj.CoilHeight > 0)
					{
						obj.FinBlockWidth = obj.CoilHeight;
						obj.CoilHeight = obj.CoilLenght = 0;
					}
				}
				// This block also runs for files already handled above, so order matters: a
				// version-52 file with CoilHeight 800 first gets FinBlockWidth 800, then
				// CoilLenght 800 and FinBlockWidth 0, ending with the value in CoilLenght.
				if (data.Reader.Version <= 63)
				{
					if (obj.FinBlockWidth > 0)
					{
						obj.CoilLenght = obj.FinBlockWidth;
						obj.FinBlockWidth = 0;
					}
				}
            }

            #endregion
        }

		/// <summary>
		/// Copies this coil into the input object, turning pattern, fin spacing and surface codes
		/// back into labels. Each of these three codes must exist in its table, otherwise First
		/// throws; the remaining fields are copied as codes or sizes.
		/// </summary>
		protected void FillInputData(LeelcoilInputDataBase inputData)
		{
			inputData.Pattern = Patterns.First(i => i.Item1 == this.Pattern).Item2;
			inputData.DistanceBetweenFins = DistancesBetweenFins.First(i => i.Item1 == this.DistanceBetweenFins).Item2;
			inputData.SurfaceOfFins = SurfacesOfFins.First(i => i.Item1 == this.SurfaceOfFins).Item2;
			// The labels shrink to single letters: GD becomes G, PD and PP both become P, and E
			// stays E, the reverse of the prefix match in the string constructor.
			if (inputData.SurfaceOfFins == "GD") 
				inputData.SurfaceOfFins = "G";
			else if ((inputData.SurfaceOfFins == "PD") || (inputData.SurfaceOfFins == "PP")) 
				inputData.SurfaceOfFins = "P";
			inputData.NumberOfRows = NumberOfRows;
			inputData.NumberOfCircuits = NumberOfCircuits;
			inputData.TypeDimension = TypeDimension;
			inputData.CoilHeight = CoilHeight;
			inputData.FinBlockHeight = FinBlockHeight;
			inputData.FinBlockWidth = FinBlockWidth;
			inputData.CoilLenght = CoilLenght;
			inputData.CoilHeightIncludingPlates = CoilHeightIncludingPlates;
			inputData.CoilWidth = CoilWidth;
			inputData.MaterialOfCasing = MaterialOfCasing;
			inputData.MaterialOfTubes = MaterialOfTubes;
			inputData.MaterialOfFins = MaterialOfFins;
			inputData.TypeOfCoil = TypeOfCoil;
			inputData.TransportVersion = TransportVersion;
			inputData.DirectionOfAir = DirectionOfAir;
			inputData.TypeOfTube = TypeOfTube;
			inputData.TypeOfConnectToOut = TypeOfConnectToOut;
			inputData.NumberOfTubes = NumberOfTubes;
			inputData.NumberOfInjections = NumberOfInjections;
			inputData.RankOfCoil = RankOfCoil;
			// At least one sub-coil is passed on: a stored 0 becomes 1, while 3 stays 3.
			inputData.NumberOfSubCoils = Math.Max(NumberOfSubCoils, (short)1);
		}

		/// <summary>
		/// Water gives 1, Steam 2 and SteamWater 3; any other value throws
		/// InvalidOperationException naming the value.
		/// </summary>
		protected static short GetFluidTypeCodeDorretixCoil(Products.FluidType fluidType)
		{
			switch (fluidType)
			{
				case Products.FluidType.Water: 
					return 1;
				case Products.FluidType.Steam:
					return 2;
				case Products.FluidType.SteamWater:
					return 3;
				default: 
					throw new InvalidOperationException(string.Format("Unknown fluid type value: {0}.", fluidType));
			}
		}

		#region Override ValidStatesBase members

		/// <summary>
		/// Returns the base clone unchanged, so cloning behaves exactly as in ValidStatesBase.
		/// </summary>
		protected override object DoClone(object context)
		{
			return base.DoClone(context);
		}

		#endregion

		/// <summary>
		/// Builds a descriptor for the named member of CharacteristicBase and sets IsReadOnly
		/// false, IsReadOnlyValue true and IsReadOnlyValueAccess false on its metadata, the same
		/// settings CreateProperty applies.
		/// </summary>
		private static IProperty CreatePropertyFromList<T1, T2>(string name, IList<Tuple<T1, T2>> values)
		{
			var prop = LorsaRa.Common.PropertyDefinitions.Helper.PropertyOf<CharacteristicBase>(name, true, false);
			var md = prop.Metadata;
			Metadata.IsReadOnly[md] = false;
			Metadata.IsReadOnlyValue[md] = true;
			Metadata.IsReadOnlyValueAccess[md] = false;
			return prop;
		}

		/// <summary>
		/// Used for the size and count fields, which have no code table.
		/// </summary>
		private static IProperty CreateProperty(string name)
		{
			var prop = LorsaRa.Common.PropertyDefinitions.Helper.PropertyOf<CharacteristicBase>(name, true, false);
			var md = prop.Metadata;
			Metadata.IsReadOnly[md] = false;
			Metadata.IsReadOnlyValue[md] = true;
			Metadata.IsReadOnlyValueAccess[md] = false;
			return prop;
		}
    }
}
