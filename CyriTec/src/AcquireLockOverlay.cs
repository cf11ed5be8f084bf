/*
 * Shows a sync overlay whose visual appears only half a second after enabling and is hidden on
 * disable, while the icon spins at 50 degrees per second.
 */
using UnityEngine;

public class AcquireLockOverlay : GARRETRAMonoBehaviour
{
   protected override void onEnable()
   {
      base.onEnable();
      Invoke(enableVisual, 0.5f);
   }

   public void Update()
   {
      syncIcon.Rotate(0, 0, 50 * Time.deltaTime);
   }

   protected override void onDisable()
   {
      base.onDisable();
      visual.SetActive(false);
   }

   void enableVisual()
   {
      visual.SetActive(true);
   }

   [SerializeField]
   GameObject visual;

   [SerializeField]
   RectTransform syncIcon;
}
