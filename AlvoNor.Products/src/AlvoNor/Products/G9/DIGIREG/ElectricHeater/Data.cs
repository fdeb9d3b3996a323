using System;
using LorsaRa.Products.Regulators;
using LorsaRa.Products.Specifications;
using LorsaRa.Common.XML;
using LorsaRa.Common;

namespace AlvoNor.Products.G9.DIGIREG.ElectricHeater
{
	/// <summary>
	/// Class declaration of Data.
	/// </summary>
	public class Data : LorsaRa.Products.Regulators.Data
	{
		#region Constructors

		/// <summary>
		/// Default Constructor
		/// </summary>
		public Data()
		{
		}

		#endregion

		#region Nested Types

		/// <summary>
		/// Class that handles saving and loading of the data.
		/// </summary>
		public new class Activator : LorsaRa.Products.Specifications.Data.Activator
		{
			#region Methods

			/// <summary>
			/// Creates the Data from the data.
			/// </summary>
			/// <param name="data">Additional data.</param>
			/// <returns>The new Data.</returns>
			public override object CreateObject(IDeserializationData data)
			{
				return new Data();
			}
			#endregion
		}
		#endregion
	}
}
