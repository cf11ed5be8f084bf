/*
 * Adds a BUSTag category to ObjectTag: custom or one of two navigation-layer values.
 */
using UnityEngine;

public class BUSObjectTag : ObjectTag
{
   public enum BUSTag
   {
      custom,
      navLayerRoad,
      navLayerMoreExpensive
   }

   public BUSTag busTag;
}
