/*
 * Gives every UI component a shared set of static hooks: whoever registers a callback here is
 * told, with the instance, each time any UIBase subclass runs its awake, disable or destroy hook.
 * It also declares the pointer-listener API that UIEventElement fills in with per-event delegate
 * tables.
 */
using System;
using UnityEngine.EventSystems;

namespace CyriTec
{
  public abstract class UIBase : GARRETRAMonoBehaviour, IUIMouseEventProxy
  {
    /// <summary>
    /// Static, so one invocation list serves all instances; a subscriber stays registered until it
    /// calls the matching unregister method.
    /// </summary>
    private static Action<UIBase> _onCreation;
    private static Action<UIBase> _onDisable;
    private static Action<UIBase> _onDestruction;

    protected override void onAwake()
    {
      base.onAwake();
      if (UIBase._onCreation == null)
        return;
      // Runs after base.onAwake, so observers get an instance whose base setup has already run.
      UIBase._onCreation(this);
    }

    protected override void onDisable()
    {
      base.onDisable();
      if (UIBase._onDisable == null)
        return;
      UIBase._onDisable(this);
    }

    protected override void onDestroy()
    {
      base.onDestroy();
      if (UIBase._onDestruction == null)
        return;
      UIBase._onDestruction(this);
    }

    protected abstract void notifyPointerEventListeners(
      EventTriggerType type,
      PointerEventData data);

    public abstract void registerPointerEventListener(
      EventTriggerType type,
      Action<PointerEventData> del);

    public abstract void unregisterPointerEventListener(
      EventTriggerType type,
      Action<PointerEventData> del);

    public static void registerCreationCallback(Action<UIBase> del) => UIBase._onCreation += del;

    public static void unregisterCreationCallback(Action<UIBase> del)
    {
      UIBase._onCreation -= del;
    }

    public static void registerDisableCallback(Action<UIBase> del) => UIBase._onDisable += del;

    public static void unregisterDisableCallback(Action<UIBase> del)
    {
      UIBase._onDisable -= del;
    }

    public static void registerDestructionCallback(Action<UIBase> del)
    {
      UIBase._onDestruction += del;
    }

    public static void unregisterDestructionCallback(Action<UIBase> del)
    {
      UIBase._onDestruction -= del;
    }
  }
}
