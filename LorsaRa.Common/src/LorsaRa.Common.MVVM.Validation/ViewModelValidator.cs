using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;

namespace LorsaRa.Common.MVVM.Validation
{
    /// <summary>
    /// The validation errors of a view model by property name. Setting an error raises
    /// PropertyChanged with the property's name.
    /// </summary>
    public class ViewModelValidator : INotifyPropertyChanged
    {
        private readonly Dictionary<string, string> _errors = new Dictionary<string, string>();

        public event PropertyChangedEventHandler PropertyChanged;

        public bool HasErrors => _errors.Count > 0;

        /// <summary>
        /// The error of the property; null when it has none.
        /// </summary>
        public string GetError(string propertyName)
        {
            if (propertyName == null)
            {
                return null;
            }
            _errors.TryGetValue(propertyName, out string error);
            return error;
        }

        /// <summary>
        /// Sets the error of the property; null or empty clears it.
        /// </summary>
        public void SetError(string propertyName, string error)
        {
            ValidationHelper.ValidateNonNullArgument(propertyName, nameof(propertyName));
            string old = GetError(propertyName);
            if (string.IsNullOrEmpty(error))
            {
                _errors.Remove(propertyName);
            }
            else
            {
                _errors[propertyName] = error;
            }
            if (old != GetError(propertyName))
            {
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(HasErrors)));
            }
        }
    }
}
