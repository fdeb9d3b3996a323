/*
 * Opens the flange selector for a product: the view model gets the current value as its Model, and
 * that Model is returned as the selection.
 */
namespace AlvoNor.Core
{
	using LorsaRa.Common.MVVM;
	using LorsaRa.Products;

	public class FlangeConfigurationFactory : UIFactoryMVVM<FlangeConfigurationSelector, Product>
	{
		public FlangeConfigurationFactory() : base("FlangeSelectionFactory", null)
		{
		}

		protected override FlangeConfigurationSelector CreateViewModel()
		{
			return new FlangeConfigurationSelector()
			{
				Model = OldValue,
			};
		}

		protected override Product GetSelectedObject(FlangeConfigurationSelector viewModel)
		{
			return viewModel.Model;
		}
	}
}
