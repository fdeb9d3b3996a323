/*
 * Base for wizards with a single page. The view model adds itself as its only page, reports that
 * back and next navigation are never possible, and registers just the Cancel and Finish commands,
 * with labels from the "Cancel" and "Finish" resources.
 */
using System;

namespace LorsaRa.UI.WPF.Wizard
{
 public abstract class OnePageWizardDataBase : WizardDataBase, Common.MVVM.IWizardData, Common.MVVM.IViewModel
 {
  public OnePageWizardDataBase()
  {
   Pages.Add(this);
  }

  public override bool CanGoBack()
  {
   return false;
  }

  public override bool CanGoNext()
  {
   return false;
  }

  public override void GoNext()
  {
   throw new NotSupportedException();
  }

  public override void GoBack()
  {
   throw new NotSupportedException();
  }

  protected override void InitCommands()
  {
   Commands.Add(Cancel, CanCancel, "Cancel", Common.Collections.ResourceValue<string>.GetValue("Cancel"));
   Commands.Add(Finish, CanFinish, "Finish", Common.Collections.ResourceValue<string>.GetValue("Finish"));
  }
 }
}
