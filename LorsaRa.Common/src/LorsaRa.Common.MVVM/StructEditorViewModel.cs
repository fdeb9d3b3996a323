using System.Collections.Generic;
using LorsaRa.Common.PropertyDefinitions;

namespace LorsaRa.Common.MVVM
{
    /// <summary>
    /// Edits a value of type <typeparamref name="T"/> through properties of its own: a new model
    /// fills them (<see cref="FillValueProperties"/>), and the subclass builds a new model when they
    /// change, unless <see cref="SkipValuePropertyChanged"/> says they are being filled.
    /// </summary>
    public abstract class StructEditorViewModel<T> : SimpleViewModelBase<T>, IHaveAvailableProperties
        where T : struct
    {
        protected StructEditorViewModel()
        {
        }

        protected StructEditorViewModel(T model)
            : base(model)
        {
        }

        /// <summary>
        /// True while the properties are being filled from the model.
        /// </summary>
        protected bool SkipValuePropertyChanged { get; private set; }

        /// <summary>
        /// The properties an editor shows.
        /// </summary>
        public virtual IEnumerable<IProperty> AvailableProperties
        {
            get
            {
                yield break;
            }
        }

        /// <summary>
        /// Sets the properties from <paramref name="value"/>.
        /// </summary>
        protected abstract void FillValueProperties(T value);

        protected override void OnModelChanged(T newValue, T oldValue)
        {
            base.OnModelChanged(newValue, oldValue);
            SkipValuePropertyChanged = true;
            try
            {
                FillValueProperties(newValue);
            }
            finally
            {
                SkipValuePropertyChanged = false;
            }
        }

        protected override void InitCommands()
        {
        }
    }
}
