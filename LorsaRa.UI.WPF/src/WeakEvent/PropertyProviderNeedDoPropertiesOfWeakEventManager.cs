/*
 * Lets listeners receive the NeedDoPropertiesOf event of an IPropertyProvider through WPF's weak
 * event pattern, so the subscription on the source does not keep the listener alive. Callers use
 * the static AddListener and RemoveListener, which check both arguments and pass them to the
 * single manager for this type. WeakEventManager then calls StartListening and StopListening to
 * attach and detach DeliverEvent on each source.
 */
using System;
using System.Windows;
using LorsaRa.Common;
using System.Windows.Threading;
using LorsaRa.Common.PropertyDefinitions;

namespace LorsaRa.UI.WPF.WeakEvent
{
 /// <summary>
 /// Provides weak listener for NeedDoPropertiesOf event
 /// </summary>
 public class PropertyProviderNeedDoPropertiesOfWeakEventManager : WeakEventManager
 {
  /// <summary>
  /// Created lazily on first use and registered with SetCurrentManager, so later calls reuse the
  /// same instance.
  /// </summary>
  private static PropertyProviderNeedDoPropertiesOfWeakEventManager CurrentManager
  {
   get
   {
    Type manager_type = typeof(PropertyProviderNeedDoPropertiesOfWeakEventManager);
    PropertyProviderNeedDoPropertiesOfWeakEventManager manager = (PropertyProviderNeedDoPropertiesOfWeakEventManager)GetCurrentManager(manager_type);

    if (manager == null)
    {
     manager = new PropertyProviderNeedDoPropertiesOfWeakEventManager();
     SetCurrentManager(manager_type, manager);
    }
    return manager;
   }
  }

  private PropertyProviderNeedDoPropertiesOfWeakEventManager() { }

  public static void AddListener(IPropertyProvider source, IWeakEventListener listener)
  {
   ValidationHelper.ValidateNonNullArgument(source, "source");
   ValidationHelper.ValidateNonNullArgument(listener, "listener");

   CurrentManager.ProtectedAddListener(source, listener);
  }

  public static void RemoveListener(IPropertyProvider source, IWeakEventListener listener)
  {
   ValidationHelper.ValidateNonNullArgument(source, "source");
   ValidationHelper.ValidateNonNullArgument(listener, "listener");

   CurrentManager.ProtectedRemoveListener(source, listener);
  }

  protected override void StartListening(object source)
  {
   (source as IPropertyProvider).NeedDoPropertiesOf += DeliverEvent;
  }

  protected override void StopListening(object source)
  {
   (source as IPropertyProvider).NeedDoPropertiesOf -= DeliverEvent;
  }
 }
}
