/*
 * Node for products under a regulator. Its content is always expanded, and every content product
 * passes AddComponent, bypassing the branch, MAR, accessory and air-port filtering that
 * ComponentItem applies.
 */
using LorsaRa.Products;

namespace AlvoNor.Core.Project.Tree
{
	public class RegulationComponentItem : ComponentItem
	{
		//======================================================
		/// <summary>
		/// Class constructor
		/// </summary>
		/// <param name="component"></param>
		/// <param name="parent"></param>
		//======================================================
		public RegulationComponentItem(Product component, Item parent) : base(component, parent)
		{
		}
		//======================================================
		protected override bool AddComponents => true;
		//======================================================
		protected override bool AddComponent(Product component) => true;
	}
}
