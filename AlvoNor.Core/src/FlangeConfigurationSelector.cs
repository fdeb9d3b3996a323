/*
 * Lets the user pick a flange configuration for a product. Setting Model builds one clone per
 * valid configuration, each with that configuration applied, so the candidates can be shown
 * without touching the original; the clone matching the current configuration is preselected. OK
 * copies the chosen clone's configuration back onto Model, while Cancel leaves Model as it was.
 */
namespace AlvoNor.Core
{
	using System;
	using System.Collections;
	using System.Collections.Generic;
	using System.Runtime.CompilerServices;
	using LorsaRa.Common.MVVM;
	using LorsaRa.Modelling.Properties;
	using LorsaRa.Products;
	using AlvoNor.Products;

	public class FlangeConfigurationSelector : SimpleViewModelBase<Product>
	{
		private string _sceneViewDescription;
		private CameraView _sceneView;
		private Product _selectedConfiguration;
		private IList _availableConfigurations;

		public Product SelectedConfiguration
		{
			get => _selectedConfiguration;
			set => SetValue(nameof(SelectedConfiguration), _selectedConfiguration != value, value, ref _selectedConfiguration, true);
		}

		public IList AvailableConfigurations
		{
			get => _availableConfigurations;
			set => SetValue(nameof(AvailableConfigurations), _availableConfigurations != value, value, ref _availableConfigurations, true);
		}

		public CameraView SceneView
		{
			get => _sceneView;
			set => SetValue(nameof(SceneView), _sceneView != value, value, ref _sceneView, true);
		}

		public string SceneViewDescription
		{
			get => _sceneViewDescription;
			set => SetValue(nameof(SceneViewDescription), _sceneViewDescription != value, value, ref _sceneViewDescription, true);
		}


		//--------------------------------------------------------
		protected override void InitCommands()
		{
			Commands.AddOKCommand(OnOk, OnCanOk);
			Commands.AddCancelCommand(OnCancel);
		}

		//--------------------------------------------------------
		protected override void DoOnPropertyChanged(string propertyName, object newValue = null, object oldValue = null)
		{
			base.DoOnPropertyChanged(propertyName, newValue, oldValue);
			switch(propertyName)
			{
				case nameof(Model):
					// Wall-built units are shown from the front, all others from above.
					if (newValue is Product product)
					{
						var spec = product.Specification;
						if (spec is ISpecificationWithConstruction specWC && specWC.Construction == Construction.Wall)
						{
							SceneView = CameraView.Front;
							SceneViewDescription = Resources.CameraView_Front;
						}
						else
						{
							SceneView = CameraView.Top;
							SceneViewDescription = Resources.CameraView_Top;
						}

						if (spec != null)
						{
							// The configuration properties are found by name through reflection,
							// so the specification type has to expose FlangeConfiguration and
							// ValidFlangeConfigurations.
							var type = spec.GetType();
							var configurationProperty = type.GetProperty("FlangeConfiguration");
							var existingConfiguration = (Enum)configurationProperty.GetValue(spec);

							var validConfigations = (type.GetProperty("ValidFlangeConfigurations").GetValue(spec) as IEnumerable);
							var configurations = new List<Product>();
							foreach (Enum configuration in validConfigations)
							{
								// Each candidate is a clone, so setting its configuration leaves
								// Model's specification unchanged.
								var fan = product.Clone();
								configurationProperty.SetValue(fan.Specification, configuration);

								// If no valid configuration equals the current one, nothing is
								// preselected and OK stays disabled until the user picks one.
								if (configuration.Equals(existingConfiguration))
								{
									SelectedConfiguration = fan;
								}
								configurations.Add(fan);
							}
							AvailableConfigurations = configurations;
						}
					}
					break;
			}
		}

		//--------------------------------------------------------
		private void OnOk()
		{
			// Only the configuration value is copied back; Model itself stays the same instance.
			var configurationProperty = Model.Specification.GetType().GetProperty("FlangeConfiguration");
			configurationProperty.SetValue(Model.Specification, configurationProperty.GetValue(SelectedConfiguration.Specification));

			NavigateBack(true);
		}

		//--------------------------------------------------------
		private bool OnCanOk()
		{
			return SelectedConfiguration != null;
		}

		//--------------------------------------------------------
		private void OnCancel()
		{
			NavigateBack(false);
		}
	}
}
