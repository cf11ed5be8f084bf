/*
 * Behavior that makes a bus passenger cause trouble. When it is added to a puppet, it queues a
 * random dialog set through the voice-over system and parents a new interactor under the puppet.
 * Per-puppet state lives in a Data record keyed by puppet. Interacting with that interactor aborts
 * the dialogs, plays a calmed line and reports the trouble maker as dealt with. Otherwise
 * executeOn replays trouble animations on a timer until the last queued dialog finishes, then
 * plays the final lines, reports it as not dealt with and removes itself.
 */
using UnityEngine;
using System.Collections.Generic;

public class PassengerTroubleMakerAI : Behavior, GARRETRAFriendSingleton<VoiceOverSystem>.Friend, GARRETRAFriendSingleton<Company>.Friend
{
    private PassengerInteractor interactorPrefab;

    public PassengerTroubleMakerAI(PassengerInteractor interactorPrefab) : base(15)
    {
        this.interactorPrefab = interactorPrefab;
    }

    public override void addedToPuppet(Puppet pup)
    {
        base.addedToPuppet(pup);
        if(pup == null)
            return;

        var anim = pup.GetComponent<PassengerMecanimController>();
        // Without a PassengerMecanimController the behavior detaches itself before any Data entry
        // is created for this puppet.
        if (anim == null)
        {
            Debug.LogError("PassengerTroubleMakerAI needs to be on a CharacterNPC with a PassengerMecanimController!");
            pup.removeBehavior(this);
            return;
        }
        // makingTrouble starts true and nextTroubleAnimation at -1, so the first executeOn call
        // triggers an animation at once, because Time.time is never below -1.
        _data[pup] = new Data() { puppet = pup, anim = pup.GetComponent<PassengerMecanimController>(), dialogSet = HelperFunctions.getRandom(Config.data.troubleMakerDialogSets), inter = GameObject.Instantiate(interactorPrefab), makingTrouble = true };
        _data[pup].dialogs = GARRETRAFriendSingleton<VoiceOverSystem>.instance(this).enqueue(pup.gameObject, locaKeys: _data[pup].dialogSet.threadLocas);
        _data[pup].inter.registerOnInteract(_data[pup].onInteract);
        // Passing false keeps the interactor's local position and rotation, so it sits at its
        // prefab offset relative to the puppet.
        _data[pup].inter.transform.SetParent(pup.transform, false);
    }

    public override void removedFromPuppet(Puppet pup)
    {
        Data dat;
        // Cleanup runs only for puppets that received a Data entry in addedToPuppet.
        if (_data.TryGetValue(pup, out dat) && dat != null)
        {
            dat.anim.stopTroubleAnimations();
            dat.inter.unregisterOnInteract(dat.onInteract);
            GameObject.Destroy(dat.inter.gameObject);
        }
        base.removedFromPuppet(pup);
    }

    private Dictionary<Puppet, Data> _data = new Dictionary<Puppet, Data>(1);
    private class Data : GARRETRAFriendSingleton<VoiceOverSystem>.Friend
    {
        public Puppet puppet;
        public bool makingTrouble;
        public PassengerMecanimController anim;
        public List<VoiceOverSystem.DialogInfo> dialogs;
        public ConfigData.DialogSet dialogSet;
        public float nextTroubleAnimation = -1;
        public PassengerInteractor inter;

        public void onInteract(GameObject target, Puppet interactor)
        {
            // Only the first interaction fires the event, aborts the thread dialogs and plays the
            // calmed line; later interactions just leave makingTrouble false.
            if (makingTrouble)
            {
                Messenger<GameObject>.Invoke<MsgEvent>(MsgEvent.onDealtWithTroubleMaker, typeof(PassengerTroubleMakerAI), puppet.gameObject);
                foreach (var x in dialogs)
                    x.abort();
                GARRETRAFriendSingleton<VoiceOverSystem>.instance(this).enqueue(puppet.gameObject, dialogSet.calmedLoca);
            }
            makingTrouble = false;
        }
    }

    public override bool executeOn(Puppet p, float dt)
    {
        Data dat;
        if (!_data.TryGetValue(p, out dat) || dat == null)
        {
            Debug.LogError("No data for this puppet, this cannot happen!!", p);
            p.removeBehavior(this);
            return false;
        }
        // The behavior only makes sense on a bus passenger, so it detaches once BusPassengerAI is
        // gone.
        if(!p.hasBehavior<BusPassengerAI>())
        {
            p.removeBehavior(this);
            return false;
        }
        if(dat.makingTrouble)
        {
            if(Time.time > dat.nextTroubleAnimation)
            {
                dat.anim.triggerTroubleAnimation();
                dat.nextTroubleAnimation = Time.time + dat.anim.troubleRandomizationInterval;
            }
            // Keeps running each tick while the last thread dialog is still playing.
            if(!dat.dialogs.last().isDone())
                return false;
            GARRETRAFriendSingleton<VoiceOverSystem>.instance(this).enqueue(p.gameObject, locaKeys: dat.dialogSet.finalLocas);

            Messenger<GameObject>.Invoke<MsgEvent>(MsgEvent.onNotDealtWithTroubleMaker, this.GetType(), p.gameObject);
        }
        // Reached both when the trouble ran its full course and when onInteract has cleared
        // makingTrouble; either way the behavior detaches.
        p.removeBehavior(this);
        return false;
    }
}
