using System;

using UnityEngine;

/**
 * Struct for pairing a component with a minimum quality level that is required to enable it.
 */
[Serializable]
public class ComponentQualityPair
{
    public MonoBehaviour component;
    public int minQualityLevelToBeEnabled;
}

/**
 * Enable/disable a list of components depending on quality level.
 * Note that this does not include a way to adjust DrawCallCount, Verts...
 */
public class QualityBasedComponentDisabler : GARRETRAMonoBehaviour
{
    public bool performContinuousCheck = false;

    [InvokeRepeating(1)]
    private void slowUpdate()
    {
        // Without the flag, levels are applied only once in onAwake, so runtime quality changes
        // are not picked up.
        if (!performContinuousCheck) { return; }
        enableComponentsDependingOnQuality();
    }

    protected override void onAwake()
    {
        enableComponentsDependingOnQuality();
    }

    public void enableComponentsDependingOnQuality()
    {
        for (int i = 0; i < qualityDependentComponents.Length; ++i)
        {
            if (null == qualityDependentComponents[i].component) { continue; }

            // A component is enabled when the current level is at least its minimum, e.g. minimum
            // 2 at level 1 disables it. Every check reapplies this and overrides changes made
            // elsewhere.
            if (qualityDependentComponents[i].minQualityLevelToBeEnabled > QualitySettings.GetQualityLevel())
            {
                qualityDependentComponents[i].component.enabled = false;
            }
            else
            {
                qualityDependentComponents[i].component.enabled = true;
            }
        }
    }
    //---------------------------------------------------------------------------------------------
    public ComponentQualityPair[] qualityDependentComponents;
}
