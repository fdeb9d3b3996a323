/*
 * Single-page form of SimpleWizardDataBase that passes an optional model to the base and adds
 * itself as the only page. It reports back and next navigation as never possible, throws
 * NotSupportedException if GoNext or GoBack is still called, and offers only Cancel and Finish.
 */
using System;
using LorsaRa.Common.Collections;
using LorsaRa.Common.MVVM;


namespace LorsaRa.UI.WPF.Wizard
{
 public abstract class SimpleOnePageWizardDataBase : SimpleWizardDataBase, IWizardData, IViewModel
 {
  public SimpleOnePageWizardDataBase(object model = null)
   : base(model)
  {
   base.Pages.Add(this);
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
   base.Commands.Add(Cancel, CanCancel, "Cancel", ResourceValue<string>.GetValue("Cancel"));
   base.Commands.Add(Finish, CanFinish, "Finish", ResourceValue<string>.GetValue("Finish"));
  }
 }
}
