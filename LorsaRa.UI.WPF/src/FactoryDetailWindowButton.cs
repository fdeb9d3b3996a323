/*
 * Implements a DetailWindowButton whose Set command builds a new object with the IFactory and
 * stores it in Result, and whose Clear command sets Result to null. Through reflection, it keeps
 * the factory's optional OldValue property in step with Result: on Loaded, whenever Result or
 * Factory changes, and again just before each creation. On Unloaded, it writes null instead.
 * SetupFactory is the hook that subclasses use to prepare the factory right before CreateObject.
 */
using System;

using System.Windows;

using System.Windows.Input;

using LorsaRa.Common;

using LorsaRa.Common.Factories;



namespace LorsaRa.UI.WPF {

    public class FactoryDetailWindowButton : DetailWindowButton {

        public static readonly DependencyProperty FactoryProperty = DependencyProperty.Register("Factory", typeof(IFactory), typeof(FactoryDetailWindowButton));

        public static readonly DependencyProperty ResultProperty = DependencyProperty.Register("Result", typeof(object), typeof(FactoryDetailWindowButton));



        /// <summary>
        /// Read once, when the type is first used; it is null when there is no current Application.
        /// </summary>
        public static readonly Style CollapsedClearButtonStyle = System.Windows.Application.Current?.FindResource(new ComponentResourceKey(typeof(FactoryDetailWindowButton), "CollapsedClearButtonStyle")) as Style;



        public FactoryDetailWindowButton() {

            this.Loaded += this.OnLoaded;

            this.Unloaded += this.OnUnloaded;

        }



        public IFactory Factory {

            get {

                return (IFactory)this.GetValue(FactoryProperty);

            }

            set {

                this.SetValue(FactoryProperty, value);

            }

        }



        public object Result {

            get {

                return this.GetValue(ResultProperty);

            }

            set {

                this.SetValue(ResultProperty, value);

            }

        }



        protected virtual void SetupFactory(IFactory factory) {}



        /// <summary>
        /// Set is enabled only while a factory is present and reports that it can create an object.
        /// </summary>
        protected override void OnCanSet(object sender, CanExecuteRoutedEventArgs e) {

            e.CanExecute = (this.Factory != null && this.Factory.CanCreateObject);

        }



        /// <summary>
        /// Any exception from SetupFactory or CreateObject aborts the command and leaves Result
        /// unchanged. Only a successful creation reaches the assignment below.
        /// </summary>
        protected override void OnSet(object sender, ExecutedRoutedEventArgs e) {

            object newObj = null;

            try {

                this.UpdateFactoryOldValue(this.Result);

                this.SetupFactory(this.Factory);

                newObj = this.Factory.CreateObject();

            }

            catch {

                return;

            }

            this.Result = newObj;

        }



        protected override void OnCanClear(object sender, CanExecuteRoutedEventArgs e) {

            e.CanExecute = (this.Result != null);

        }



        protected override void OnClear(object sender, ExecutedRoutedEventArgs e) {

            this.Result = null;

        }



        /// <summary>
        /// Replacing Factory pushes the current Result into the new factory, and a new Result is
        /// pushed into the current factory.
        /// </summary>
        protected override void OnPropertyChanged(DependencyPropertyChangedEventArgs e) {

            base.OnPropertyChanged(e);

            if (e.Property == ResultProperty || e.Property == FactoryProperty) {

                this.UpdateFactoryOldValue(this.Result);

            }

        }



        /// <summary>
        /// Does nothing when there is no factory or it has no public property named OldValue. The
        /// type check uses the current Result, while the written value is the argument. So when
        /// Unloaded passes null, null is written whenever Result is null or fits the property's
        /// type. Reflection errors are logged rather than thrown.
        /// </summary>
        private void UpdateFactoryOldValue(object value) {

            var factory = this.Factory;

            if (factory == null) {

                return;

            }



            try {

                var prop = factory.GetType().GetProperty("OldValue");

                if (prop == null) {

                    return;

                }



                var result = this.Result;

                if (TypeHelper.IsNull<object>(result) || prop.PropertyType.IsAssignableFrom(result.GetType())) {

                    prop.SetValue(factory, value, null);

                }

            }

            catch (Exception ex) {

                ApplicationLog.Instance.AddException(ex);

            }

        }



        private void OnUnloaded(object sender, RoutedEventArgs e) {

            this.UpdateFactoryOldValue(null);

        }



        private void OnLoaded(object sender, RoutedEventArgs e) {

            this.UpdateFactoryOldValue(this.Result);

        }

    }

}
