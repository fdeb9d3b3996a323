/*
 * Restores a UnitData and its per-branch input records from serialized data, and supplies helpers
 * that walk a unit's product content tree. The outer Activator builds the instance from the unit
 * product, its contexts and the current context id, then FillProperties restores flags, branch
 * data and the perspective camera. Descriptor exposes report items by position for component-model
 * consumers. The static helpers sum priced components, order a mixing valve's parts by position,
 * pick a rotor sealing description and add up power or current at a given voltage. The download
 * method checks the condensation scheme and every component's data sheets, then raises one
 * notification per distinct product type.
 */
namespace AlvoNor.Core.Project
{
	using System;
	using System.Collections;
	using System.Collections.Generic;
	using System.Collections.Specialized;
	using System.ComponentModel;
	using System.Linq;
	using System.Security.Cryptography.X509Certificates;
	using System.Timers;
	using LorsaRa;
	using LorsaRa.Common;
	using LorsaRa.Common.Collections;
	using LorsaRa.Common.Contexts;
	using LorsaRa.Common.Events;
	using LorsaRa.Common.XML;
	using LorsaRa.Data;
	using LorsaRa.Math;
	using LorsaRa.Math.LinearAlgebra;
	using LorsaRa.Math.LinearAlgebra.Geometry;
	using LorsaRa.Modelling;
	using LorsaRa.Modelling.Scene.Nodes;
	using LorsaRa.Modelling.Scene.Nodes.D2;
	using LorsaRa.Modelling.Scene.Nodes.D3;
	using LorsaRa.Products;
	using LorsaRa.Products.Connections;
	using static LorsaRa.Products.Helper;
	using LorsaRa.Products.HVAC;
	using LorsaRa.Products.HVAC.Components.DirectEvaporator;
	using LorsaRa.Products.HVAC.Components.Damper;
	using LorsaRa.Products.HVAC.Units;
	using LorsaRa.Products.Regulators;
	using LorsaRa.Products.Specifications;
	using LorsaRa.Physics;
	using LorsaRa.Physics.Flows;
	using LorsaRa.Physics.Flows.Characteristics.Recuperation;
	using LorsaRa.Physics.Flows.Connections;
	using AlvoNor;
	using static AlvoNor.Core.Contexts;
	using AlvoNor.Core.Notifications;
	using AlvoNor.Core.Properties;
	using AlvoNor.Core.Report;
	using AlvoNor.Core.Report.ProductData;
	using AlvoNor.Products;
	using AlvoNor.Products.UU;
	using AlvoNor.Products.RV;
	using AlvoNor.Products.G7;
	
	public partial class UnitData
		: NotifyPropertyChange, ISerializable, ICustomTypeDescriptor, IDeserializable
	{
		public class Activator : IObjectActivator
		{
			public bool CanFillProperties { get { return true; } }

			/// <summary>
			/// Only the constructor's inputs are read here; the remaining state is assigned by
			/// FillProperties on the object this returns.
			/// </summary>
			public object CreateObject(IDeserializationData data)
			{
				var project = data.GetPropertyValue("Project", null) as Project;
				// Contexts and the current context id fall back to the project's own values when
				// they are absent from the data.
				var contexts = data.GetPropertyValue<IContext<string>[]>("Contexts", null) ?? project.Contexts.ToArray();
				var currentContext = data.GetPropertyValue<string>("CurrentContext", null) ?? project.Contexts.Current.Id;
				
				return new UnitData(
					data.GetPropertyValue("Unit") as Product, contexts, currentContext);
			}

			public void FillProperties(IDeserializationData data, object item)
			{
				var me = item as UnitData;

				// SynchronizeBranchFlows is unboxed directly, so it must be present, while
				// CanUnsynchronizeBranchFlows defaults to true when missing.
				me._previousHeaterBehindUnitType = data.GetPropertyValue("_previousHeaterBehindUnitType") as string;
				me.SynchronizeBranchFlows = (bool)data.GetPropertyValue("SynchronizeBranchFlows");
				me.CanUnsynchronizeBranchFlows = data.GetPropertyValue<bool>("CanUnsynchronizeBranchFlows", true);

				// Branch data may arrive in any of three dictionary shapes, and each one is
				// normalized into BranchesData keyed by context id with array values. Any other
				// shape leaves BranchesData unchanged, and keys already present are overwritten.
				var branchData = data.GetPropertyValue("BranchData");

				// This shape is keyed by context objects, so each context's Id becomes the key.
				if (branchData is Dictionary<IContext<string>, IEnumerable<BranchData>>)
				{
					foreach (var branchDataPerContext in branchData as Dictionary<IContext<string>, IEnumerable<BranchData>>)
					{
						me.BranchesData[branchDataPerContext.Key.Id] = branchDataPerContext.Value.ToArray();
					}
				}
				else if (branchData is Dictionary<string, BranchData[]>)
				{
					foreach (var branchDataPerContext in branchData as Dictionary<string, BranchData[]>)
					{
						me.BranchesData[branchDataPerContext.Key] = branchDataPerContext.Value;
					}
				}
				else if (branchData is Dictionary<string, IEnumerable<BranchData>>)
				{
					foreach (var branchDataPerContext in branchData as Dictionary<string, IEnumerable<BranchData>>)
					{
						me.BranchesData[branchDataPerContext.Key] = branchDataPerContext.Value.ToArray();
					}
				}

				// The camera is stored under the name "ProjectionCamera" but assigned to
				// PerspectiveCamera.
				me.PerspectiveCamera = data.GetPropertyValue<PerspectiveCameraNode>("ProjectionCamera", null);
				
				// A default camera replaces one that is missing, has no view, or whose view matrix
				// contains NaN.
				if (me.PerspectiveCamera == null || me.PerspectiveCamera.View == null || me.PerspectiveCamera.View.ToMatrixD3().IsNaN)
				{
					// Change notifications are suppressed so that installing the default camera
					// during loading raises no property change.
					using (me.SuppressChangeNotifications())
					{
						var camera = new PerspectiveCameraNode(Vector3.Zero, Vector3.E3, Vector3.E2, 45, 0.125, 1000);
						// The view is set from the normalized (1, -1, 1) vector with E2, replacing
						// the view given to the constructor.
						camera.SetView(new Vector3(1, -1, 1).Normalized, Vector3.E2);
						me.PerspectiveCamera = camera;
					}
				}
			}
		}

		/// <summary>
		/// Read-only descriptor that maps a property name to a position in ReportItems. GetValue
		/// enumerates with ElementAt, so the index must be below the item count at call time, and
		/// it returns whatever item sits at that position then. Reset and set both throw
		/// NotSupportedException.
		/// </summary>
		public class Descriptor : PropertyDescriptor
		{
			private int _index;

			public Descriptor(string name, int index)
					: base(name, null)
			{
				_index = index;
			}

			public override Type ComponentType { get { return typeof(UnitData); } }
			public override bool IsReadOnly { get { return true; } }
			public override Type PropertyType { get { return typeof(BaseItem); } }


			public override bool CanResetValue(object component) { return false; }

			public override object GetValue(object component)
			{
				return (component as UnitData).ReportItems.ElementAt(_index);
			}

			public override void ResetValue(object component) { throw new NotSupportedException(); }
			public override void SetValue(object component, object value) { throw new NotSupportedException(); }
			public override bool ShouldSerializeValue(object component) { return false; }
		}

		/// <summary>
		/// Input record for one branch, identified by its flow connection tag. The tag and the
		/// input flow are required and fixed at construction, while the requested volume flow,
		/// extern pressure loss and requested output temperature can be changed.
		/// </summary>
		public class BranchData : ISerializable, ICloneable
		{
			public BranchData(string flowConnectionTag, DynamicProperties flow)
			{
				flowConnectionTag.ValidateNonNullOrEmptyArgument("flowConnectionTag");
				flow.ValidateNonNullArgument("flow");

				FlowConnectionTag = flowConnectionTag;
				InputFlow = flow;
			}

			public double RequestedVolumeFlow { get; set; }
			public double ExternPressureLoss { get; set; }
			public double RequestedOutputTemperature { get; set; }

			public string FlowConnectionTag { get; }
			public DynamicProperties InputFlow { get; }

			/// <summary>
			/// The input flow is written under "InputFlowMaterial", the name the nested Activator
			/// reads back.
			/// </summary>
			public void Serialize(ISerializationData data)
			{
				data.Add(FlowConnectionTag, "FlowConnectionTag", SerializationType.Value);

				data.AddValueType(RequestedVolumeFlow, "RequestedVolumeFlow");
				data.AddValueType(ExternPressureLoss, "ExternPressureLoss");
				data.AddValueType(RequestedOutputTemperature, "RequestedOutputTemperature");

				data.AddReferenceType(InputFlow, "InputFlowMaterial");
			}

			/// <summary>
			/// The flow properties are copied with CloneOrDefault and the three numbers are copied
			/// directly; the tag string is reused.
			/// </summary>
			public object Clone()
			{
				return new BranchData(FlowConnectionTag, InputFlow.CloneOrDefault())
				{
					RequestedOutputTemperature = RequestedOutputTemperature,
					RequestedVolumeFlow = RequestedVolumeFlow,
					ExternPressureLoss = ExternPressureLoss
				};
			}

			public class Activator : IObjectActivator
			{
				public bool CanFillProperties { get { return true; } }

				public object CreateObject(IDeserializationData data)
				{
					// Both values use as-casts, so a missing or mistyped value becomes null and is
					// then rejected by the constructor's argument checks.
					return new BranchData(
						data.GetPropertyValue("FlowConnectionTag") as string,
						data.GetPropertyValue("InputFlowMaterial") as DynamicProperties);
				}

				/// <summary>
				/// Each of the three doubles is unboxed directly and must be stored as a double.
				/// </summary>
				public void FillProperties(IDeserializationData data, object item)
				{
					(item as BranchData).RequestedVolumeFlow = (double)data.GetPropertyValue("RequestedVolumeFlow");
					(item as BranchData).RequestedOutputTemperature = (double)data.GetPropertyValue("RequestedOutputTemperature");
					(item as BranchData).ExternPressureLoss = (double)data.GetPropertyValue("ExternPressureLoss");
				}
			}
		}

		/// <summary>
		/// Without a file provider nothing is downloaded and no notification is raised. Downloads
		/// start asynchronously and are not awaited, and a file is requested only when the provider
		/// returns a checksum entry for it and reports that it needs downloading.
		/// </summary>
		private void DownloadDataSheetsOfAllComponents()
		{
			HashSet<string> productsWithMissingDataSheetsForDownload = new HashSet<string>();
			IFileProvider fileProvider = DeploymentManager.Instance?.FileProvider;

			if (fileProvider != null)
			{
				// A download of the scheme file is not recorded for notification; only data sheets
				// are.
				string unitSchemeFilePath = GetCondensationUnitSchemeFilePath(out _);

				if (!string.IsNullOrEmpty(unitSchemeFilePath))
				{
					PathWithCheckSum pathWithCheckSum = fileProvider.GetPathWithCheckSum(unitSchemeFilePath);

					if (pathWithCheckSum != null)
					{
						if (fileProvider.NeedsToDownloadFile(unitSchemeFilePath, pathWithCheckSum?.CheckSum))
						{
							fileProvider.DownloadFileAsync(unitSchemeFilePath, null);
						}
					}
				}

				// The unit and all of its content are copied to an array before iterating.
				foreach (Product product in Unit.ThisAndAllContent().ToArray())
				{
					IEnumerable<IMultiCulture<INamedUri>> datasheetNamedUris = product.DataSheetUris();

					if (datasheetNamedUris != null)
					{
						foreach (IMultiCulture<INamedUri> dataSheetUri in datasheetNamedUris)
						{
							string path = dataSheetUri.Current?.Uri?.Value?.OriginalString;

							if (!string.IsNullOrEmpty(path))
							{
								// Data sheet URIs are relative to a "Data" folder, so a URI
								// "sheet.pdf" is looked up as "Data" joined with "sheet.pdf" using
								// the platform separator.
								path = System.IO.Path.Combine("Data", path);
								PathWithCheckSum pathWithCheckSum = fileProvider.GetPathWithCheckSum(path);

								if (pathWithCheckSum != null)
								{
									if (fileProvider.NeedsToDownloadFile(path, pathWithCheckSum?.CheckSum))
									{
										fileProvider.DownloadFileAsync(path, null);
										// The product's type, or its name when the type is null,
										// goes into a HashSet, so several products of one type
										// produce a single notification.
										productsWithMissingDataSheetsForDownload.Add(product.Type?.Current ?? product.Name.Current);
									}
								}
							}
						}
					}
				}
			}

			foreach (string productType in productsWithMissingDataSheetsForDownload)
			{
				if (!string.IsNullOrEmpty(productType))
				{
					NotificationsManager.Notifications.Add(new ProductNotification(Resources.DownloadingDataFiles, productType));
				}
			}
		}

		/// <summary>
		/// True when any component is a water cooler or a direct evaporator.
		/// </summary>
		public bool ContainsCooler()
		{
			return AllComponents.Any(c =>
				c.Specification is LorsaRa.Products.HVAC.Components.Cooler.Water.Specification
				|| c.Specification is LorsaRa.Products.HVAC.Components.DirectEvaporator.Specification);
		}

		/// <summary>
		/// A direct evaporator counts as a heater only when it is reversible.
		/// </summary>
		public bool ContainsHeater()
		{
			return AllComponents.Any(p =>
				p.Specification is LorsaRa.Products.HVAC.Components.Heater.Electric.Specification
				|| p.Specification is LorsaRa.Products.HVAC.Components.Heater.Water.Specification
				|| (p.Specification is LorsaRa.Products.HVAC.Components.DirectEvaporator.Specification evaporatorSpec && evaporatorSpec.IsReversible));
		}

		/// <summary>
		/// With no branches the output is invalid; otherwise it is valid only if every branch
		/// reports valid output.
		/// </summary>
		private void UpdateOutputIsValid()
		{
			if (_branches.IsNullOrEmpty())
			{
				OutputIsValid = false;
				return;
			}

			OutputIsValid = Branches.All(b => b.OutputIsValid);
		}

		/// <summary>
		/// HasWarnings is announced only when its value can change: on Reset, when an Add leaves
		/// exactly one warning, and when a Remove leaves none. Replace and Move raise nothing.
		/// </summary>
		private void OnWarningsChanged(object sender, NotifyCollectionChangedEventArgs e)
		{
			switch (e.Action)
			{
				case NotifyCollectionChangedAction.Reset:
					OnPropertyChanged(nameof(HasWarnings));

					break;

				case NotifyCollectionChangedAction.Add:
					if (Warnings.Count == 1)
					{
						OnPropertyChanged(nameof(HasWarnings));
					}

					break;

				case NotifyCollectionChangedAction.Remove:
					if (Warnings.Count == 0)
					{
						OnPropertyChanged(nameof(HasWarnings));
					}

					break;
			}
		}

		/// <summary>
		/// Walks the content tree depth-first and merges components by Id. Items without a price
		/// list key are skipped together with their whole subtree. Quantities are not multiplied by
		/// the parent's quantity: a component listed with 2 under one parent and 1 under another
		/// ends as a single entry of 3.
		/// </summary>
		private static void AddComponentsToSumList(ItemQuantityList<Product, double> sumList, Product parent)
		{
			foreach (IItemQuantity<Product, double> itemQuantity in parent.Content)
			{
				Product component = itemQuantity.Item;
				
				if (!string.IsNullOrEmpty(component.PriceListKey()))
				{
					// Sum
					var comp = (IItemQuantityWritable<Product, double>)sumList.FirstOrDefault(i => i.Item.Id == component.Id);

					// Components are matched by Id. The first occurrence takes its quantity from
					// the content entry; each later occurrence adds its entry's quantity.
					if (comp == null)
					{
						sumList.Add(new ItemQuantityWritable<Product, double>(component, itemQuantity.Quantity));
					}
					else
					{
						comp.Quantity += itemQuantity.Quantity;
					}

					// Recursion - get content of the content items
					AddComponentsToSumList(sumList, component);
				}
			}
		}

		/// <summary>
		/// A null valve leaves the list unchanged. Otherwise its direct content is appended, and
		/// the whole list, including any earlier entries, is sorted by position string using a
		/// culture-sensitive compare, with unpositioned items placed last.
		/// </summary>
		private static void GetWaterMixingValveContent(Product waterMixingValve, List<Product> content)
		{
			if (waterMixingValve == null)
			{
				return;
			}
			
			foreach (IItemQuantity<Product, double> itemQuantity in waterMixingValve.Content)
			{
				content.Add(itemQuantity.Item);
			}

			content.Sort((a, b) =>
			{
				string positionA = a.Value<IMultiCulture<string>>(Products.Helper.PositionProperty)?.Current;
				string positionB = b.Value<IMultiCulture<string>>(Products.Helper.PositionProperty)?.Current;

				if (positionA == null)
				{
					return positionB == null ? 0 : 1;
				}

				if (positionB == null)
				{
					return -1;
				}

				return positionA.CompareTo(positionB);
			});

			if (waterMixingValve.Specification is Products.G7.G1.ESU.Specification modulatingWaterValveSpec)
			{
				string valveType = waterMixingValve.Type?.Current ?? string.Empty;

				// For a valve whose type starts with "ESU " (case-insensitive) and whose KVS is at
				// least 6.3, every entry at position "3" is removed after sorting.
				if (modulatingWaterValveSpec.KVS >= 6.3 && valveType.StartsWith("ESU ", StringComparison.OrdinalIgnoreCase))
				{
					content.Remove(c => c.Value<IMultiCulture<string>>(Products.Helper.PositionProperty)?.Current == "3");
				}
			}
		}
		
		/// <summary>
		/// A null characteristic adds nothing. A Sealing value of 1 adds the labyrinth description,
		/// and any other value adds the contact description.
		/// </summary>
		private static void AddSealingDescription(IList<UnitDescription> descriptions, AlvoNor.Products.RV.RecuperationCharacteristic ch)
		{
			if (ch == null)
			{
				return;
			}

			if (ch.Sealing == 1)
			{
				var description = new UnitDescription();
				description.Header = new ResourceValue<string>("RotorSealing_Labyrinth_Header");
				description.Items.Add(new ResourceValue<string>("RotorSealing_Labyrinth_Description"));
				descriptions.Add(description);
			}
			else
			{
				var description = new UnitDescription();
				description.Header = new ResourceValue<string>("RotorSealing_Contact_Header");
				description.Items.Add(new ResourceValue<string>("RotorSealing_Contact_Description"));
				descriptions.Add(description);
			}
		}

		/// <summary>
		/// A product whose rated voltage exactly equals the requested voltage and whose input power
		/// is positive returns that value without looking at its children. Otherwise the children's
		/// results are summed recursively, ignoring their quantities. For example, a housing at
		/// another voltage holding two parts of 1.5 each at the matching voltage yields 3.0.
		/// </summary>
		private static double GetInputPower(Product product, double voltage)
		{
			var inputPower = 0.0;
			
			if (product.RatedVoltage() == (voltage))
			{
				inputPower = product.InputPower();
			}

			if (inputPower > 0)
			{
				return inputPower;
			}

			foreach (IItemQuantity<Product, double> itemQuantity in product.Content)
			{
				inputPower += GetInputPower(itemQuantity.Item, voltage);
			}

			return inputPower;
		}

		/// <summary>
		/// Same rule as GetInputPower, using rated current: a matching product with a positive
		/// current is taken as is, and otherwise the children's results are summed recursively
		/// without their quantities.
		/// </summary>
		private static double GetCurrent(Product product, double voltage)
		{
			var current = 0.0;

			if (product.RatedVoltage() == voltage)
			{
				current = product.RatedCurrent();
			}

			if (current > 0)
			{
				return current;
			}

			foreach (IItemQuantity<Product, double> itemQuantity in product.Content)
			{
				current += GetCurrent(itemQuantity.Item, voltage);
			}

			return current;
		}

		/// <summary>
		/// Each value's property is resolved by name on the given type, scoped to the context id
		/// and written into the owner, so a later value for the same property overwrites an earlier
		/// one.
		/// </summary>
		private static void SetValuesToOwner(string contextId, Type type, 
				IEnumerable<PropertyValue> propertyValues, Product owner)
		{
			foreach (var propertyValue in propertyValues)
			{
				var property = DynamicProperty.FromName(propertyValue.PropertyName, 
						type, false, true).ForContext(contextId);
				owner[property] = propertyValue.Value;
			}
		}
	}
}
