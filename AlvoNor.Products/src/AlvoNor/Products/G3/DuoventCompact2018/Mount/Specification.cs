/*
 * Specification for the mount, with two air ports. Its flow direction can be reversed but the unit
 * cannot be rotated. Reverse toggles InputOutputSwapped. Every SetToOwner first rewrites the
 * owner's type suffix to IN or OUT (keeping -BV) to match that flag, and Model3DFactory later
 * reads this suffix to pick its casing. When the owner moves between containers, the subscription
 * to the container's SpecificationSetCompleted moves with it. A container set can therefore
 * rewrite the type and push the change back up. Pressure state is stored per context and passed to
 * the connection when ports are set up.
 */
using LorsaRa.Common.Collections;
using LorsaRa.Common.Connections;
using LorsaRa.Common.Contexts;
using LorsaRa.Common.Events;
using LorsaRa.Common.Specifications;
using LorsaRa.Common.XML;
using LorsaRa.Common;
using LorsaRa.Physics.Flows.Characteristics.Pressure;
using LorsaRa.Physics.Flows;
using LorsaRa.Products.Specifications.Flows;
using LorsaRa.Products.Specifications;
using LorsaRa.Products;
using System;
using System.Collections.Generic;
using System.Linq;
using static LorsaRa.Physics.Flows.Helper;

namespace AlvoNor.Products.G3.DuoventCompact2018.Mount
{
	public class Specification : LorsaRa.Products.HVAC.Components.Specification, ISpecification, ISpecificationWithRotationRestriction, IReversibleSpecification
	{
		#region Contexts
		public static readonly MultiCultureContext<Guid> AirInputPortContext = new MultiCultureContext<Guid>(new Guid("{FF49CB93-56CD-48B9-8361-81CF8F67961E}"), new ResourceValue<string>("AirInputPort_Name"));
		public static readonly MultiCultureContext<Guid> AirOutputPortContext = new MultiCultureContext<Guid>(new Guid("{1FC52D97-5D3C-4687-BFE2-2E7521AF7F68}"), new ResourceValue<string>("AirOutputPort_Name"));
		#endregion

		#region Data
		public new Data Data { get => base.Data as Data; set => base.Data = value; }
		#endregion

		#region State

		/// <summary>
		/// Reading returns the default state; writing stores the value under every context id and
		/// then under the null id, so SetupPorts finds it whichever branch it takes.
		/// </summary>
		public double PressureState
		{
			get => State(this);
			set
			{
				if (this.Contexts != null)
					foreach (IContext<string> context in this.Contexts)
						SetState(this, context.Id, value);

				SetState(this, null, value);
			}
		}

		#endregion

		#region Ports
		/// <summary>
		/// Yields the input context before the output context.
		/// </summary>
		protected override IEnumerable<MultiCultureContext<Guid>> PortContexts
		{
			get
			{
				yield return AirInputPortContext;
				yield return AirOutputPortContext;
			}
		}
		#endregion

		#region IProduct
		public override string Name => Properties.Resources.WeatherLouvre;
		#endregion

		#region IRotatableSpecification
		public bool CanRotate => false;
		#endregion

		#region IReversibleSpecification

		/// <summary>
		/// The SetToOwner call rewrites the owner's type suffix to match the new flag.
		/// </summary>
		public void Reverse()
		{
			// Toggles the swap flag, so a second call returns to inflow.
			this.Data.InputOutputSwapped = !this.Data.InputOutputSwapped;
			SetToOwner(true);
		}

        #endregion

		/// <summary>
		/// Rewrites the owner's type so its suffix matches the flow direction. A type without a
		/// space gets " IN" or " OUT" appended. Otherwise everything after the first space is
		/// replaced by IN or OUT, with "-BV" added when "BV" appears anywhere in the old string.
		/// For example, "M-V-4 OUT-BV" unswapped becomes "M-V-4 IN-BV". Repeated calls give the
		/// same result, because the second call finds the space.
		/// </summary>
		public void UpdateTypeAndPriceListKey()
        {

            // Nothing changes while the owner has no type or no container.
            string type = Owner?.Type?.Current;
            if (type == null || Owner?.Container == null) return;

            var indexOfFirstSpace = type.IndexOf(' ');
            bool isBV = type.Contains("BV");
            var ports = this.Ports;



            if (this.Data.InputOutputSwapped == false)
            {

                if (indexOfFirstSpace < 0)
                {
                    type += " IN";
                }
                else
                {
                    if (isBV == true)
                    {
                        type = type.Substring(0, indexOfFirstSpace + 1) + "IN-BV";
                    }
                    else
                    {
                        type = type.Substring(0, indexOfFirstSpace + 1) + "IN";
                    }
                }

            }
            else
            {
                if (indexOfFirstSpace < 0)
                {
                    type += " OUT";
                }
                else
                {
                    if (isBV == true)
                    {
                        type = type.Substring(0, indexOfFirstSpace + 1) + "OUT-BV";
                    }
                    else
                    {
                        type = type.Substring(0, indexOfFirstSpace + 1) + "OUT";

                    }
                }
            }

            // The new string is wrapped as an invariant value before being assigned back to the
            // owner.
            Owner.Type = LorsaRa.Common.Collections.Helper.Invariant(type);
        }
        #region IModel3DFactory
        protected override IProductAppearanceFactory CreateModel3DFactory()
		{
			return new Model3DFactory(this);
		}
		#endregion

		#region IIOnRequestSpecification

		/// <summary>
		/// Any property ending in "DP.State" forces a set. A change of "Owner.Container" detaches
		/// the handler from the old container's specification and attaches it to the new one. The
		/// base then decides as usual.
		/// </summary>
		protected override bool IsSetRequired(EventArgs args, string propertyName)
		{
			if (propertyName != null && propertyName.EndsWith("DP.State"))
				return true;

			if (propertyName == "Owner.Container")
            {
                var oldValue = (args.LastSubArguments() as PropertyChangedEventArgs).OldValue as Product;
                if (oldValue != null)
                {
                    oldValue.Specification.SpecificationSetCompleted -= OnContainerSpecificationSetCompleted;
                }

                var newValue = (args.LastSubArguments() as PropertyChangedEventArgs).NewValue as Product;
                if (newValue != null)
                {
                    newValue.Specification.SpecificationSetCompleted += OnContainerSpecificationSetCompleted;
                }
            }

			return base.IsSetRequired(args, propertyName);
		}

		/// <summary>
		/// Compares the type before and after the rewrite; only a real change triggers re-setting
		/// this product and then its container.
		/// </summary>
		private void OnContainerSpecificationSetCompleted(object sender, SpecificationSetEventArgs e)
		{
			var ownerOldTypeAndPriceList = Owner?.Type?.Current;
            UpdateTypeAndPriceListKey();
            if (ownerOldTypeAndPriceList != (Owner?.Type?.Current))
            {
				SetToOwner(true);	
				// The container is re-set after this product, so it sees the updated type.
				this.Owner.Container.Specification.Set(this.Owner.Container, true);
			}
		}

        protected override bool SetToOwner(bool updateAppearances)
        {
			UpdateTypeAndPriceListKey();
			return base.SetToOwner(updateAppearances);
        }

        #endregion

        #region ISchemaProduct
        protected override IProductAppearanceFactory CreateSchemaSymbolFactory()
		{
			return new SchemaSymbolFactory(this);
		}
		#endregion

		#region Ports
		/// <summary>
		/// Owner ports are only set up. Otherwise the ports are also connected under the air-inlet
		/// flow condition tag, and the stored pressure state is written to the connection for each
		/// context, or for the null context when there are no contexts.
		/// </summary>
		protected override void SetupPorts(IConnectionPort[] ports, bool ownerPorts)
		{
			if (ownerPorts)
				LorsaRa.Products.Specifications.Flows.Helper.SetupPorts(this, ports[0], ports[1], this.Data.Air);
			else
			{
				var connection = LorsaRa.Products.Specifications.Flows.Helper.SetupAndConnectPorts(this, ports[0], ports[1], this.Data.Air, AirInletFlowConditionTag);
				if (this.Contexts != null)
				{
					foreach (IContext<string> context in this.Contexts)
						Processor.SetPressureState(connection, context.Id, State(this, context.Id));
				}
				else
					Processor.SetPressureState(connection, null, State(this));
			}
		}


		#endregion

		#region Activator
		/// <summary>
		/// Creates a fresh specification during deserialization.
		/// </summary>
		public class Activator : LorsaRa.Products.Specifications.ContextualSpecification.Activator
		{
			public override object CreateObject(IDeserializationData data)
			{
				return new Specification();
			}
		}
		#endregion
	}
}
