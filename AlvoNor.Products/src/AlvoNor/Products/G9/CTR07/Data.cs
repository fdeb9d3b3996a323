/*
 * Holds the parts of a CTR07 controller as three product references: a control unit, an inlet fan
 * regulator and an exhaust fan regulator. The static constructor builds editable property
 * descriptors for the two regulators, and AvailableProperties advertises them. Each setter passes
 * the new reference through SetValue, and Components lists the parts that count as separate
 * components. Serialize writes the three references under their property names, the nested
 * Activator creates an empty Data and reads them back under the same names, and DoClone copies
 * each part into the clone.
 */
using LorsaRa.Common;
using LorsaRa.Common.PropertyDefinitions;
using LorsaRa.Products;
using LorsaRa.Products.Regulators;
using LorsaRa.Common.XML;
using System;
using System.Collections.Generic;
using LorsaRa.Common.Collections;

namespace AlvoNor.Products.G9.CTR07
{
    public class Data : CompoundData
    {
        #region Statics

        public static readonly IProperty InletFanRegulatorProperty;
        public static readonly IProperty ExhaustFanRegulatorProperty;

        /// <summary>
        /// Each block resolves the named property of Data through PropertyOf and keeps the
        /// descriptor in the static field. It then sets all three read-only flags of the
        /// descriptor's metadata to false. The string passed to PropertyOf has to match the
        /// instance property name.
        /// </summary>
        static Data()
        {
            {
                var temp = LorsaRa.Common.PropertyDefinitions.Helper.PropertyOf<Data>("InletFanRegulator");
                InletFanRegulatorProperty = temp;
                var property = temp as IProperty;

                Metadata.IsReadOnlyValueAccess[property.Metadata] = false;
                Metadata.IsReadOnlyValue[property.Metadata] = false;
                Metadata.IsReadOnly[property.Metadata] = false;
            }

            {
                var temp = LorsaRa.Common.PropertyDefinitions.Helper.PropertyOf<Data>("ExhaustFanRegulator");
                ExhaustFanRegulatorProperty = temp;
                var property = temp as IProperty;

                Metadata.IsReadOnlyValueAccess[property.Metadata] = false;
                Metadata.IsReadOnlyValue[property.Metadata] = false;
                Metadata.IsReadOnly[property.Metadata] = false;
            }
        }

        #endregion
        #region IAvailableComponentsDescription

        public override IEnumerable<IProperty> AvailableProperties
        {
            // Only the two regulator descriptors are added to the base list; ControlUnit has no
            // descriptor in this class and is not added.
            get { return base.AvailableProperties.Concat(InletFanRegulatorProperty, ExhaustFanRegulatorProperty); }
        }

        #endregion
        #region private vars

        private Product _controlUnit;
        private Product _inletFanRegulator;
        private Product _exhaustFanRegulator;

        #endregion
        #region Methods / Properties

        public Product ControlUnit
        {
            get { return _controlUnit; }
            // The change flag comes from reference equality, so a different Product object counts
            // as a change even if it describes the same product, while reassigning the same object
            // does not.
            set { SetValue<Product>(nameof(ControlUnit), !ReferenceEquals(_controlUnit, value), value, ref _controlUnit, true); }
        }

        public Product InletFanRegulator
        {
            get { return _inletFanRegulator; }
            set { SetValue<Product>(nameof(InletFanRegulator), !ReferenceEquals(_inletFanRegulator, value), value, ref _inletFanRegulator, true); }
        }

        public Product ExhaustFanRegulator
        {
            get { return _exhaustFanRegulator; }
            set { SetValue<Product>(nameof(ExhaustFanRegulator), !ReferenceEquals(_exhaustFanRegulator, value), value, ref _exhaustFanRegulator, true); }
        }

        public override System.Collections.Generic.IEnumerable<Product> Components
        {
            get
            {
                // The control unit is yielded whenever it is set, ahead of the regulators, so the
                // order is control unit, inlet, exhaust.
                if (ControlUnit != null)
                    yield return ControlUnit;

                // A regulator is yielded only when it is set, its specification is the CTR07
                // Fan.Specification, and that specification does not report MultiStateMotor; a
                // regulator whose specification has any other type is left out as well.
                if (InletFanRegulator != null
                    && InletFanRegulator.Specification is Fan.Specification 
                    && (InletFanRegulator.Specification as Fan.Specification).RevolutionControlType != Helper.RevolutionControl.MultiStateMotor)   // additional regulator is not needed when MultiStateMotor is used as regulator. It is already included into fan itself.
                    yield return InletFanRegulator;

                if (ExhaustFanRegulator != null
                    && ExhaustFanRegulator.Specification is Fan.Specification
                    && (ExhaustFanRegulator.Specification as Fan.Specification).RevolutionControlType != Helper.RevolutionControl.MultiStateMotor)   // additional regulator is not needed when MultiStateMotor is used as regulator. It is already included into fan itself.
                    yield return ExhaustFanRegulator;
            }
        }

        #endregion
        #region LorsaRa.Common.DotNetExtension.ISerializable Member

        /// <summary>
        /// Base data is written first, then the three references under keys taken from nameof,
        /// which are the keys FillProperties reads, so renaming a property changes the stored key
        /// on both sides.
        /// </summary>
        public override void Serialize( ISerializationData data )
        {
            base.Serialize( data );

            data.AddReferenceType( _controlUnit, nameof(ControlUnit) );
            data.AddReferenceType( _inletFanRegulator, nameof(InletFanRegulator) );
            data.AddReferenceType( _exhaustFanRegulator, nameof(ExhaustFanRegulator) );
        }

        #endregion
        #region Cloning

        /// <summary>
        /// The base clone is cast to Data and each part is copied with CloneOrDefault; the fields
        /// are assigned directly, bypassing the setters, and each copied part is then passed to
        /// RegisterSubChange on the clone under its property name.
        /// </summary>
        protected override object DoClone( object context )
        {
            var result = base.DoClone( context ) as Data;

            result._controlUnit = ControlUnit.CloneOrDefault(null);
            result._inletFanRegulator = InletFanRegulator.CloneOrDefault(null);
            result._exhaustFanRegulator = ExhaustFanRegulator.CloneOrDefault(null);

            result.RegisterSubChange(true, result.ControlUnit, nameof(ControlUnit));
            result.RegisterSubChange(true, result.InletFanRegulator, nameof(InletFanRegulator));
            result.RegisterSubChange(true, result.ExhaustFanRegulator, nameof(ExhaustFanRegulator));

            return result;
        }

        #endregion
        #region Handling

        public new class Activator : LorsaRa.Products.Specifications.Data.Activator
        {
            #region DataObject / IActivator<IDataObject>

            public override object CreateObject( IDeserializationData data )
            {
                return new Data();
            }

            public override void FillProperties( IDeserializationData data, object item )
            {
                // The parts are assigned through the public setters, so they go through SetValue;
                // a stored value that is not a Product becomes null through the as cast.
                base.FillProperties( data, item );
                (item as Data).ControlUnit = data.GetPropertyValue(nameof(ControlUnit)) as Product;
                (item as Data).InletFanRegulator = data.GetPropertyValue(nameof(InletFanRegulator)) as Product;
                (item as Data).ExhaustFanRegulator = data.GetPropertyValue(nameof(ExhaustFanRegulator)) as Product;
            }

            #endregion
        }

        #endregion
    }

}
