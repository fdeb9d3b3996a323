using System;

namespace LorsaRa.Common.MVVM
{
    /// <summary>
    /// The data of a wizard: its pages, the current one, and whether it can move.
    /// </summary>
    public interface IWizardData
    {
        object CurrentPage { get; }

        /// <summary>
        /// Set by the view: true while the view shows validation errors.
        /// </summary>
        Func<bool> GetHasValidationErrors { get; set; }

        bool CanGoBack();

        bool CanGoNext();
    }
}
