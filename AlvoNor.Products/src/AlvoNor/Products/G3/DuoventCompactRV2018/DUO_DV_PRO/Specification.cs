/*
 * Specifies a transformation piece, a reversible component with one air input and one air output
 * port identified by fixed GUID contexts, whose pressure behaviour comes from the Data.Air flow
 * data. Its pressure state is written into every context and into the context-free state. When
 * inner ports are set up, that state is copied onto the connection. Reversing or reapplying the
 * specification to its owner first refreshes the type and price-list key.
 */
using LorsaRa.Common.Collections;
using LorsaRa.Common.Connections;
using LorsaRa.Common.Contexts;
using LorsaRa.Common.PropertyDefinitions;
using LorsaRa.Math.LinearAlgebra.Geometry.D2;
using LorsaRa.Physics;
using LorsaRa.Physics.Flows;
using LorsaRa.Physics.Flows.Characteristics.Pressure;
using LorsaRa.Products.Specifications;
using LorsaRa.Products.Specifications.Flows;
using PropertyMetadata = LorsaRa.Common.Metadata;
using AlvoNor.Products.Properties;
using LorsaRa.Common.XML;

namespace AlvoNor.Products.G3.DuoventCompactRV2018.DUO_DV_PRO {
	#region Specification

	public class Specification : LorsaRa.Products.HVAC.Components.Specification, ISpecification, IReversibleSpecification {
        public class Activator : ContextualSpecification.Activator {
            public override object CreateObject(IDeserializationData data) {
                return new Specification();
            }
        }

		public Data Data {
			// Typed view of the base data, null when the base data is of another type.
			get => base.Data as Data;

			set => base.Data = value;
		}

        /// <summary>
        /// The two port context ids, which PortContexts yields input first and output second.
        /// </summary>
        public static readonly MultiCultureContext<System.Guid> AirInputPortContext = new MultiCultureContext<System.Guid>(new System.Guid("{FF49CB93-56CD-48B9-8361-81CF8F67961E}"), new ResourceValue<string>("AirInputPort_Name"));

        public static readonly MultiCultureContext<System.Guid> AirOutputPortContext = new MultiCultureContext<System.Guid>(new System.Guid("{1FC52D97-5D3C-4687-BFE2-2E7521AF7F68}"), new ResourceValue<string>("AirOutputPort_Name"));

		public double PressureState {
			// Reads only the context-free state. The setter writes the same value into each
			// context and the context-free slot, so all contexts agree after a set.
			get => LorsaRa.Physics.Flows.Helper.State(this, null);
            set {
                // When Contexts is null, only the context-free state is written.
                if (Contexts != null) {
                    foreach (var c in Contexts) {
						LorsaRa.Physics.Flows.Helper.SetState(this, c.Id, value);
                    }
                }

                LorsaRa.Physics.Flows.Helper.SetState(this, null, value);
            }
        }

		#region Overrides

		protected override System.Collections.Generic.IEnumerable<MultiCultureContext<System.Guid>> PortContexts {
            get {
                yield return AirInputPortContext;
                yield return AirOutputPortContext;
            }
        }

		public override string Name => Properties.Resources.TransformationPiece;

		/// <summary>
		/// Toggles the swapped flag, so calling this twice restores
		/// the original direction.
		/// </summary>
		public void Reverse() {
			Data.InputOutputSwapped = !Data.InputOutputSwapped;
			// Through the SetToOwner override, this also refreshes the type and price-list key
			// before the base applies the change with appearances updated.
			SetToOwner(true);
		}

		public void UpdateTypeAndPriceListKey() {
			Helper.SetPriceListKeyFromType(this);
		}

		protected override LorsaRa.Products.Specifications.IProductAppearanceFactory CreateModel3DFactory() {
            return new Model3DFactory(this);
        }

		protected override bool IsSetRequired(System.EventArgs args, string propertyName) {
			// Any property whose name ends in DP.State forces a set regardless of the base
			// decision. A null name falls through to the base.
			if (propertyName != null && propertyName.EndsWith("DP.State")) {
				return true;
			}

			return base.IsSetRequired(args, propertyName);
		}


		protected override bool SetToOwner(bool updateAppearances = true) {
			// Runs on every set to owner, before the base call.
			UpdateTypeAndPriceListKey();

			return base.SetToOwner(updateAppearances);
		}

        protected override LorsaRa.Products.Specifications.IProductAppearanceFactory CreateSchemaSymbolFactory() {

            return new SchemaSymbolFactory(this);
        }

		/// <summary>
		/// Expects at least two ports, used as first and second. Owner ports are only set up, while
		/// inner ports are also connected.
		/// </summary>
		protected override void SetupPorts(IConnectionPort[] ports, bool ownerPorts) {
			if (ownerPorts) {
				LorsaRa.Products.Specifications.Flows.Helper.SetupPorts(this, ports[0], ports[1], Data.Air);
				return;
			}
			else {
				var connection = LorsaRa.Products.Specifications.Flows.Helper.SetupAndConnectPorts(this, ports[0], ports[1], Data.Air, LorsaRa.Physics.Flows.Helper.AirInletFlowConditionTag);

				// The connection receives the pressure state of each context, or only the
				// context-free state when Contexts is null.
				if (Contexts != null) {
					foreach (var c in Contexts) {
						LorsaRa.Physics.Flows.Characteristics.Pressure.Processor.SetPressureState(connection, c.Id, LorsaRa.Physics.Flows.Helper.State(this, c.Id));
					}
				}
				else {
					LorsaRa.Physics.Flows.Characteristics.Pressure.Processor.SetPressureState(connection, null, LorsaRa.Physics.Flows.Helper.State(this, null));
				}
			}	
		}

		#endregion
	}

	#endregion
}
