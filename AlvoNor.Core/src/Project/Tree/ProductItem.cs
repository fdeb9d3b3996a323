using LorsaRa.Common;
using LorsaRa.Common.Events;
using LorsaRa.Products;
using System;
using System.ComponentModel;
using PropertyChangedEventArgs = System.ComponentModel.PropertyChangedEventArgs;

namespace AlvoNor.Core.Project.Tree
{
	/// <summary>
	/// Tree node tagged with a product that passes the product's name and description changes on to
	/// the view.
	/// </summary>
	public abstract class ProductItem : Item
	{
		//======================================================
		/// <summary>
		/// Class constructor
		/// </summary>
		/// <param name="product"></param>
		/// <param name="parent"></param>
		/// <param name="isExpanded"></param>
		//======================================================
		protected ProductItem(Product product, Item parent, bool isExpanded) : base(product, parent, isExpanded)
		{
			ValidationHelper.ValidateNonNullArgument(product, nameof(product));
			// The handler is never detached, so the product holds a reference to this node for as
			// long as the product lives.
			product.PropertyChanged += OnProductPropertyChanged;
		}
		//======================================================
		public override string Name => Product.Type?.Current;
		public override string Description => Product.Name?.Current ?? Product.Specification.Name;
		public override bool HasDescription => true;
		//======================================================
		public override bool HasName => Product.Type != null;
		public Product Product => Tag as Product;
		//======================================================
		private void OnProductPropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			// This node shows the product's Type as Name and its Name as Description; UnitItem shows
			// the product's Name and Description. So a change of any of the three raises both.
			string propertyName = e.SinglePropertyName();
			if (propertyName == nameof(Product.Type) || propertyName == nameof(Product.Name) || propertyName == nameof(Product.Description))
			{
				OnPropertyChanged(nameof(Name));
				OnPropertyChanged(nameof(Description));
				// HasDescription is raised too, because views may bind to it together with the
				// description text.
				OnPropertyChanged(nameof(HasDescription));
			}
		}
	}
}
