/*
 * Cycles green among groups of streets at an intersection. A coroutine counts the current group's
 * remaining green time down in 0.25 s steps. At zero it advances to the next group in list order,
 * or to a group queued by forceGreen. Green, yellow and red for each street come from the current
 * group and that remaining time. onAwake prunes null streets and empty groups, and builds the
 * street-to-group lookup that every query needs.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class IntersectionSemaphores : GARRETRAMonoBehaviour
{
    [Serializable]
    public class Group
    {
        public float greenDuration = 20f;
        public List<RoadLinkGenerator> memberStreets = new List<RoadLinkGenerator>();
    }


    public List<Group> semaphoreGroups = new List<Group>();

    private Dictionary<RoadLinkGenerator, int> _groupLookup = new Dictionary<RoadLinkGenerator, int>();


    private int _currGreenGroup;
    private float _currGreenTimeRemaining;
    private int _forcedNextGreenGroup = -1;

    public int getGroupIndex(RoadLinkGenerator link)
    {
        // Throws KeyNotFoundException for a street that is in no group, so every query below
        // requires a registered link.
        return _groupLookup[link];
    }

    public int getNextGreenGroup()
    {
        int nextGroup;
        if (_forcedNextGreenGroup >= 0)
        {
            nextGroup = _forcedNextGreenGroup;
            _forcedNextGreenGroup = -1;
            return nextGroup;
        }
        
        nextGroup = (_currGreenGroup + 1) % semaphoreGroups.Count;
        return nextGroup;
    }
    
    public float getTimeUntilNextGreenChange()
    {
        return _currGreenTimeRemaining;
    }

    public bool hasGreen(RoadLinkGenerator link)
    {
        // Green holds only mid-phase: with greenDuration 20, yellowToGreenDuration 2 and
        // yellowToRedDuration 3, remaining times from 3 to 18 are green.
        return _currGreenGroup == getGroupIndex(link) && getTimeUntilNextGreenChange() <= (semaphoreGroups[_currGreenGroup].greenDuration - Config.data.yellowToGreenDuration) && getTimeUntilNextGreenChange() >= Config.data.yellowToRedDuration;
    }

    public bool hasYellow(RoadLinkGenerator link)
    {
        var groupIndex = getGroupIndex(link);
        
        // Yellow covers the start and end of the current group's phase, the parts that hasGreen
        // excludes.
        if (_currGreenGroup == groupIndex && !hasGreen(link))
        {
            return true;
        }
       
        return false;
    }

    public bool hasRed(RoadLinkGenerator link, float timeRemaining = 0)
    {
        // With a positive timeRemaining, red is reported only while the current phase has more
        // than that time left.
        return _currGreenGroup != getGroupIndex(link) &&
               (timeRemaining <= 0 || _currGreenTimeRemaining > timeRemaining);
    }

    public float getTotalRedDuration(RoadLinkGenerator linkGenerator)
    {
        float totalRedDuration = 0;
        foreach (var group in semaphoreGroups)
        {
            // A street's red time is the sum of the green durations of every group it is not in.
            if (group.memberStreets.Contains(linkGenerator))
                continue;
            totalRedDuration += group.greenDuration;
        }
        return totalRedDuration;
    }
    
    public void forceGreen(RoadLinkGenerator link)
    {
        var groupIndex = getGroupIndex(link);

        if (_currGreenGroup != groupIndex)
        {
            _forcedNextGreenGroup = groupIndex;
            // A factor of 0 caps the current phase at half of yellowToGreenDuration, so the queued
            // group follows soon.
            forceReducedGreenTime(0);
            return;
        }

        _currGreenTimeRemaining = Mathf.Max(_currGreenTimeRemaining, (semaphoreGroups[_currGreenGroup].greenDuration - Config.data.yellowToGreenDuration));
    }

    public void forceReducedGreenTime(float reductionFactor)
    {
        // Only shortens, never lengthens: with greenDuration 20, factor 0.5 and
        // yellowToGreenDuration 2, the remaining time is capped at 10.
        _currGreenTimeRemaining = Mathf.Min(_currGreenTimeRemaining, Mathf.Max((semaphoreGroups[_currGreenGroup].greenDuration * reductionFactor), (Config.data.yellowToGreenDuration * 0.5f)));
    }

    protected override void onAwake()
    {
        semaphoreGroups.RemoveAll(x => x == null);
        for (var i = 0; i < semaphoreGroups.Count; i++)
        {
            semaphoreGroups[i].memberStreets.RemoveAll(x => x == null);
            if (semaphoreGroups[i].memberStreets.Count <= 0)
            {
                semaphoreGroups.RemoveAt(i);
                // Decrementing i re-checks the group that shifted into this slot.
                i--;
            }
        }

        _groupLookup.Clear();
        _forcedNextGreenGroup = -1;
        for (var groupIndex = 0; groupIndex < semaphoreGroups.Count; groupIndex++)
        {
            for (var i = 0; i < semaphoreGroups[groupIndex].memberStreets.Count; i++)
            {
                _groupLookup[semaphoreGroups[groupIndex].memberStreets[i]] = groupIndex;
            }
        }
    }

    protected override void onEnable()
    {
        StartCoroutine(onEnableCo());
    }

    IEnumerator onEnableCo()
    {
        if (semaphoreGroups.Count <= 0)
        {
            Debug.LogWarning("Semaphore has no groups!", gameObject);
            Debug.Break();
            yield break;
        }

        while (true)
        {
            // The remaining time starts at 0, so the first tick switches at once; group 1 is green
            // first, or group 0 when there is only one group.
            _currGreenTimeRemaining -= 0.25f;
            if (_currGreenTimeRemaining <= 0)
            {
                _currGreenGroup = getNextGreenGroup();
                _currGreenTimeRemaining = semaphoreGroups[_currGreenGroup].greenDuration;
            }

            yield return new WaitForSeconds(0.25f);
        }
    }
}
