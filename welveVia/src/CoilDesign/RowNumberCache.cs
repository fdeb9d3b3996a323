/*
 * Serves fixed lookup tables as lazily built single instances. RowNumberCache holds twenty
 * numbered rows. XML_T_FANS and XML_T_NOZZLES each fill their list once by deserializing an XML
 * string from PropertyResources with DataContractSerializer. The first call to a GetInstance
 * method builds the object, and every later call returns that same object, so all callers share
 * one list. If parsing fails, the error is swallowed and the list stays null, and the lookup
 * methods then return null.
 */
using CoilDesign;
using System.IO;
using System.Linq;
using System.Text;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace CoilDesign {
	internal class RowNumberCache
	{
		static RowNumberCache instance;
        ArrayList rowsNumberList;

        /// <summary>
        /// Fills rows 1 through 20, each with Text set to the decimal form of its Number, so x = 7
        /// gives Number 7 and Text "7".
        /// </summary>
        RowNumberCache()
        {
			RowsNumberList = new ArrayList ();

			for (int x = 1; x <= 20; x++)
			{
				RowsNumberList.Add (new NumberedRow (x, x.ToString()));
			}
        }

		internal ArrayList RowsNumberList
		{
			get
			{ 
				return this.rowsNumberList; 
			}
			set
			{
				this.rowsNumberList = value;
			}
		}
			
		/// <summary>
		/// Builds the cache on the first call only. The list is shared by reference, so replacing
		/// it through RowsNumberList changes what every later caller sees.
		/// </summary>
		internal static RowNumberCache GetInstance()
		{
			if (instance == null)
			{
				instance = new RowNumberCache ();
			}

			return instance;
		}
	}

	internal class NumberedRow
	{
		int number;
		string text;

		/// <summary>
		/// A row made this way has Number 0 and an empty Text.
		/// </summary>
		internal NumberedRow() 
		{
			Initialize (0, "");
		}
		internal NumberedRow(int number, string text) 
		{
			Initialize (number, text);
		}

		internal int Number { get { return number; } }
		internal string Text { get { return text; } }
		void Initialize(int number, string text)
		{
			this.number = number;
			this.text = text;
		}
	}
}

namespace welveVia {
	[System.Runtime.Serialization.DataContract]
	internal class XML_T_FANS
	{
		static XML_T_FANS instance;
		List<XML_T_FAN> fanList;

		/// <summary>
		/// Any exception while reading the resource is caught and ignored, so Fan_List keeps its
		/// default of null. FindById then returns null and GetFans returns null.
		/// </summary>
		XML_T_FANS()
		{
			try
			{
				DataContractSerializer serializer = new DataContractSerializer(typeof(List<XML_T_FAN>));

				// The resource text is encoded to UTF-8 bytes and read with default reader quotas.
				// A document that exceeds those quotas fails here and ends in the empty catch.
				MemoryStream stream = new MemoryStream(Encoding.UTF8.GetBytes(PropertyResources.T_FAN));
				System.Xml.XmlDictionaryReader read = System.Xml.XmlDictionaryReader.CreateTextReader(stream, new System.Xml.XmlDictionaryReaderQuotas());
				Fan_List = (List<XML_T_FAN>)serializer.ReadObject(read);
				stream.Close();
			}
			catch
			{
			}
		}

		[System.Runtime.Serialization.DataMember]
		internal List<XML_T_FAN> Fan_List
		{
			get
			{ 
				return this.fanList; 
			}
			set
			{
				this.fanList = value;
			}
		}

		internal static XML_T_FANS GetInstance()
		{
			if (instance == null)
			{
				instance = new XML_T_FANS ();
			}

			return instance;
		}

		/// <summary>
		/// Returns the first fan in list order whose ID equals targetId, so with duplicate IDs the
		/// earlier entry wins. When nothing matches, First throws and the catch turns that into
		/// null. A null Fan_List also ends in null.
		/// </summary>
		internal XML_T_FAN FindById(int targetId)
		{
			try
			{
				return (from fan in Fan_List where fan.ID == targetId select new { Fan = fan }).First().Fan;
			}
			catch
			{
			}

			return null;
		}

		/// <summary>
		/// Hands out the singleton's own list rather than a copy, so changes made by a caller are
		/// seen by all other users.
		/// </summary>
		internal List<XML_T_FAN> GetFans()
		{
			return Fan_List;
		}
	}

	[System.Runtime.Serialization.DataContract]
	internal class XML_T_FAN
	{
		int id;
		string description;
		double coefficient0;
		double coefficient1;
		double coefficient2;
		double coefficient3;
		double coefficient4;
		double qMin;
		double qMax;

		internal XML_T_FAN()
		{
			Initialize (0, "", 0, 0, 0, 0, 0, 0, 0);
		}

		/// <summary>
		/// Copies all nine values from the given fan. A null argument throws when its ID is read.
		/// </summary>
		internal XML_T_FAN(XML_T_FAN fan)
		{
			Initialize (fan.ID, fan.DESCRIPTION, fan.Coefficient0, fan.Coefficient1, fan.Coefficient2, fan.Coefficient3, fan.Coefficient4, fan.Q_MIN, fan.Q_MAX);
		}

		internal XML_T_FAN(int id, string description, double coefficient0, double coefficient1, double coefficient2, double coefficient3, double coefficient4, double qMin, double qMax)
		{
			Initialize (id, description, coefficient0, coefficient1, coefficient2, coefficient3, coefficient4, qMin, qMax);
		}

		[System.Runtime.Serialization.DataMember]
		internal int ID
		{
			get
			{
				return id;
			}

			set
			{
				id = value;
			}
		}

		[System.Runtime.Serialization.DataMember]
		internal string DESCRIPTION
		{
			get
			{
				return description;
			}

			set
			{
				description = value;
			}
		}

		/// <summary>
		/// Coefficient0 to Coefficient4 are stored in XML under the element names K0 to K4. The
		/// other members use their property names as element names.
		/// </summary>
		[System.Runtime.Serialization.DataMember(Name = "K0")]
		internal double Coefficient0
		{
			get
			{
				return coefficient0;
			}

			set
			{
				coefficient0 = value;
			}
		}

		[System.Runtime.Serialization.DataMember(Name = "K1")]
		internal double Coefficient1
		{
			get
			{
				return coefficient1;
			}

			set
			{
				coefficient1 = value;
			}
		}

		[System.Runtime.Serialization.DataMember(Name = "K2")]
		internal double Coefficient2
		{
			get
			{
				return coefficient2;
			}

			set
			{
				coefficient2 = value;
			}
		}

		[System.Runtime.Serialization.DataMember(Name = "K3")]
		internal double Coefficient3
		{
			get
			{
				return coefficient3;
			}

			set
			{
				coefficient3 = value;
			}
		}

		[System.Runtime.Serialization.DataMember(Name = "K4")]
		internal double Coefficient4
		{
			get
			{
				return coefficient4;
			}

			set
			{
				coefficient4 = value;
			}
		}

		[System.Runtime.Serialization.DataMember]
		internal double Q_MIN
		{
			get
			{
				return qMin;
			}

			set
			{
				qMin = value;
			}
		}

		[System.Runtime.Serialization.DataMember]
		internal double Q_MAX
		{
			get
			{
				return qMax;
			}

			set
			{
				qMax = value;
			}
		}

		/// <summary>
		/// Assigns through the property setters, so each constructor stores its values the same way
		/// deserialized data is read.
		/// </summary>
		void Initialize(int id, string description, double coefficient0, double coefficient1, double coefficient2, double coefficient3, double coefficient4, double qMin, double qMax)
		{
			ID = id;
			DESCRIPTION = description;
			Coefficient0 = coefficient0;
			Coefficient1 = coefficient1;
			Coefficient2 = coefficient2;
			Coefficient3 = coefficient3;
			Coefficient4 = coefficient4;
			Q_MIN = qMin;
			Q_MAX = qMax;
		}
	}

	/// <summary> ノズル寸法表 </summary>
	[System.Runtime.Serialization.DataContract]
	internal class XML_T_NOZZLES
	{
		static XML_T_NOZZLES instance;
		List<XML_T_NOZZLE> nozzleList;

		/// <summary>
		/// Loads the nozzle table the same way fans are loaded. On any failure the error is ignored
		/// and NozzleList stays null.
		/// </summary>
		XML_T_NOZZLES()
		{
			try
			{
				DataContractSerializer serializer = new DataContractSerializer(typeof(List<XML_T_NOZZLE>));
				MemoryStream stream = new MemoryStream(Encoding.UTF8.GetBytes(PropertyResources.T_NOZZLE));
				System.Xml.XmlDictionaryReader read = System.Xml.XmlDictionaryReader.CreateTextReader(stream, new System.Xml.XmlDictionaryReaderQuotas());
				NozzleList = (List<XML_T_NOZZLE>)serializer.ReadObject(read);
				stream.Close();
			}
			catch
			{
			}
		}

		[System.Runtime.Serialization.DataMember]
		internal List<XML_T_NOZZLE> NozzleList
		{ 
			get
			{ 
				return this.nozzleList; 
			}

			set
			{
				this.nozzleList = value; 
			}
		}

		internal static XML_T_NOZZLES GetInstance()
		{
			if (instance == null)
			{
				instance = new XML_T_NOZZLES ();
			}

			return instance;
		}

		/// <summary>
		/// Collects every nozzle whose BODY equals body by exact, case-sensitive string comparison,
		/// keeping list order. If nothing matches, the result is an empty ArrayList. It is null
		/// only when the query throws, for example when NozzleList is null, so callers must handle
		/// both cases.
		/// </summary>
		internal System.Collections.ArrayList GetNozzlesByBody(string body)
		{
			try
			{
				System.Collections.ArrayList result = new System.Collections.ArrayList();
				foreach (var item in from nozzle in NozzleList where nozzle.BODY == body select new { Nozzle = nozzle })
				{
					result.Add(item.Nozzle);
				}

				return result;
			}
			catch 
			{
			}

			return null;
		}
	}

	/// <summary> ノズル寸法表 </summary>
	[System.Runtime.Serialization.DataContract]
	internal class XML_T_NOZZLE
	{
		string body;
		double dOrifice;
		double dSede;
		double hNozzle;
		int id;
		string nozzleSize;
		string nozzleType;

		/// <summary>
		/// All fields keep their defaults, with null strings and zero numbers, until they are set
		/// through the properties.
		/// </summary>
		public XML_T_NOZZLE()
		{
		}

		/// <summary> 本体管呼径 </summary>
		[System.Runtime.Serialization.DataMember]
		internal string BODY
		{
			get
			{
				return body;
			}

			set
			{
				body = value;
			}
		}

		/// <summary> オリフィス径 </summary>
		[System.Runtime.Serialization.DataMember]
		internal double D_ORIFICE
		{
			get
			{
				return dOrifice;
			}

			set
			{
				dOrifice = value;
			}
		}

		[System.Runtime.Serialization.DataMember]
		internal double D_SEDE
		{
			get
			{
				return dSede;
			}

			set
			{
				dSede = value;
			}
		}

		/// <summary> ノズル長さ </summary>
		[System.Runtime.Serialization.DataMember]
		internal double H_NOZZLE
		{ 
			get
			{
				return hNozzle;
			}

			set
			{
				hNozzle = value;
			}
		}

		[System.Runtime.Serialization.DataMember]
		internal int ID
		{ 
			get
			{
				return id;
			}

			set
			{
				id = value;
			}
		}

		/// <summary> ノズルサイズ </summary>
		[System.Runtime.Serialization.DataMember]
		internal string NOZZLE_SIZE
		{ 
			get
			{
				return nozzleSize;
			}

			set
			{
				nozzleSize = value;
			}
		}

		[System.Runtime.Serialization.DataMember]
		internal string NOZZLE_TYPE
		{ 
			get
			{
				return nozzleType;
			}

			set 
			{
				nozzleType = value; 
			}
		}
	}
}
