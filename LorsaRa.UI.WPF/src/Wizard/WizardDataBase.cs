/*
 * Base view model for multi-page wizards. Pages live in a list with a current position: GoNext and
 * GoBack move that position, and the list's Current change is raised again as CurrentPage.
 * Commands are registered by name in InitCommands. The combined GoBackOrCancel and GoNextOrFinish
 * commands take the navigation step when possible and otherwise end the wizard, and
 * VisibleCommands hides these two. Validation errors reported through GetHasValidationErrors block
 * both moving next and finishing.
 */
using System;
using System.ComponentModel;
using System.Collections.Generic;
using System.Linq;
using LorsaRa.Common.Collections;
using LorsaRa.Common.Events;
using LorsaRa.Common.MVVM;
using LorsaRa.UI.WPF.MVVM;

namespace LorsaRa.UI.WPF.Wizard
{
 public abstract class WizardDataBase : ViewModelBase<object>, IWizardData
 {
  public WizardDataBase()
  {
   _pages = new NotifyChangeListWithCurrent<object>(autoRemoveDestroyedItems: true);
   _pages.PropertyChanged += OnPagesPropertyChanged;
  }

  public object CurrentPage
  {
   get
   {
    return _pages.Current;
   }
  }

  public Func<bool> GetHasValidationErrors { get; set; }

  public IEnumerable<System.Windows.Input.ICommand> VisibleCommands
  {
   get { return Commands.Where(c => !(c.Name == "GoBackOrCancel" || c.Name == "GoNextOrFinish")); }
  }

  public bool CanGoNextOrFinish()
  {
   return CanGoNext() || CanFinish();
  }

  public bool CanGoBackOrCancel()
  {
   return CanGoBack() || CanCancel();
  }

  /// <summary>
  /// For example, on the first page (index 0) CanGoBack is false, so the Cancel command runs if
  /// CanCancel allows it.
  /// </summary>
  public void GoBackOrCancel()
  {
   if (CanGoBack())
   {
    ExecuteCommand("GoBack");
    return;
   }

   if (CanCancel())
   {
    ExecuteCommand("Cancel");
    return;
   }
  }

  public void GoNextOrFinish()
  {
   if (CanGoNext())
   {
    ExecuteCommand("GoNext");
    return;
   }

   if (CanFinish())
   {
    ExecuteCommand("Finish");
   }
  }

  public virtual bool CanFinish()
  {
   if (GetHasValidationErrors != null && GetHasValidationErrors())
   {
    return false;
   }

   return true;
  }

  public virtual void Finish()
  {
   NavigateBack(true);
  }

  public virtual bool CanCancel()
  {
   return true;
  }

  public virtual void Cancel()
  {
   NavigateBack(false);
  }

  public virtual bool CanGoBack()
  {
   return _pages.CurrentIndex > 0;
  }

  public virtual void GoBack()
  {
   _pages.CurrentIndex = _pages.CurrentIndex - 1;
  }

  /// <summary>
  /// With three pages, index 1 allows next and index 2 does not, so GoNextOrFinish chooses Finish
  /// on the last page.
  /// </summary>
  public virtual bool CanGoNext()
  {
   if (GetHasValidationErrors != null && GetHasValidationErrors())
   {
    return false;
   }

   return _pages.CurrentIndex < _pages.Count - 1;
  }

  public virtual void GoNext()
  {
   _pages.CurrentIndex = _pages.CurrentIndex + 1;
  }

  public override void Clear()
  {
   for (int i = 0; i < _pages.Count; ++i)
   {
    IViewModel viewModel = _pages[i] as IViewModel;
    // Skips the wizard itself, which one-page subclasses add as a page, because clearing it here
    // would call this method again without end.
    if (viewModel != null && (object)_pages[i] != (object)this)
    {
     viewModel.Clear();
    }
   }

   // Unhooks the Current handler before emptying the list, so clearing does not raise a
   // CurrentPage change.
   _pages.PropertyChanged -= OnPagesPropertyChanged;
   _pages.Clear();
   GetHasValidationErrors = null;

   base.Clear();
  }

  protected NotifyChangeListWithCurrent<object> Pages
  {
   get
   {
    return _pages;
   }
  }

  protected override void InitCommands()
  {
   Commands.Add(Cancel, CanCancel, "Cancel", ResourceValue<string>.GetValue("Cancel"));
   Commands.Add(GoBack, CanGoBack, "GoBack", ResourceValue<string>.GetValue("BackButton"));
   Commands.Add(GoNext, CanGoNext, "GoNext", ResourceValue<string>.GetValue("NextButton"));
   Commands.Add(Finish, CanFinish, "Finish", ResourceValue<string>.GetValue("Finish"));
   Commands.Add(GoBackOrCancel, CanGoBackOrCancel, "GoBackOrCancel", "GoBackOrCancel");
   Commands.Add(GoNextOrFinish, CanGoNextOrFinish, "GoNextOrFinish", "GoNextOrFinish");
  }

  private void OnPagesPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
  {
   if (e.SinglePropertyName() == "Current")
   {
    Common.Events.PropertyChangedEventArgs custom = e as Common.Events.PropertyChangedEventArgs;
    // Old and new values are passed only when the list raises LorsaRa's own
    // PropertyChangedEventArgs; otherwise both are null.
    NotifyPropertyChanged("CurrentPage", custom?.OldValue, custom?.NewValue);
   }
  }

  private NotifyChangeListWithCurrent<object> _pages;
 }
}
