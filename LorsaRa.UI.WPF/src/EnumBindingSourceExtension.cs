/*
 * Implements a XAML markup extension that returns every value of EnumType as an array, typically
 * for use as an items source. For a nullable enum type, the array gets one extra leading slot.
 */
using System;

using System.Windows.Markup;



namespace LorsaRa.UI.WPF {

    public class EnumBindingSourceExtension : MarkupExtension {

        public EnumBindingSourceExtension() {}



        public EnumBindingSourceExtension(Type enumType)

            : this() {

            this.EnumType = enumType;

        }



        public Type EnumType {

            get { return this._enumType; }

            // Setting the same type again does nothing. Null is accepted here and rejected later
            // in ProvideValue. A Nullable of an enum passes the check through its underlying type.
            set {

                if (value != this._enumType) {

                    if (null != value) {

                        Type enumType = Nullable.GetUnderlyingType(value) ?? value;

                        if (!enumType.IsEnum) {

                            throw new ArgumentException("Type must be for an Enum.");

                        }

                    }



                    this._enumType = value;

                }

            }

        }



        public override object ProvideValue(IServiceProvider serviceProvider) {

            if (null == this._enumType) {

                throw new InvalidOperationException("The EnumType must be specified.");

            }



            Type actualEnumType = Nullable.GetUnderlyingType(this._enumType) ?? this._enumType;

            Array enumValues = Enum.GetValues(actualEnumType);



            if (actualEnumType == this._enumType) {

                return enumValues;

            }



            // The array's element type is the underlying enum, so slot 0 keeps that enum's default
            // (zero) value and the real values are shifted by one; for values A and B this gives
            // length 3: [default, A, B].
            Array tempArray = Array.CreateInstance(actualEnumType, enumValues.Length + 1);

            enumValues.CopyTo(tempArray, 1);

            return tempArray;

        }



        private Type _enumType;

    }

}
