/*
 * Shows the countdown to the next stop of the active route and warns when the bus falls behind
 * schedule. slowUpdate, scheduled in onAwake, rebuilds the text and resets the red highlight
 * whenever the next stop changes. It compares the time left with the value from its previous run,
 * kept in _lastLeftTime, to detect crossings. Crossing zero sends the late message and sound.
 * Crossing a flash threshold starts a short red flash with a warning message.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;

public class GoalDisplay : GARRETRAMonoBehaviour, GARRETRAFriendSingleton<UISoundController>.Friend {
    [SerializeField]
    private Text goalText;
    
    [SerializeField]
    private int alertSoundIndex = 5;
    /// <summary>
    /// Seconds before schedule at which the text flashes. Each value is checked with one second of
    /// lead, and its index picks the sound in shortlyHighlightCo.
    /// </summary>
    private static List<float> _goalFlashTimes = new List<float>() { 30, 20, 15, 10, 8, 6, 5, 4, 3, 2, 1, 0 };

    private Color _normalColor = Color.black;

    private float _lastLeftTime = 0;

    private int _lastGoalBusStop = -1;

    private GameObject _container;

    protected override void onAwake() {
        this.InvokeRepeating(this.slowUpdate, 0.2f);

        this._normalColor = this.goalText.color;
        this._container = this.goalText.transform.parent.gameObject;
    }

    private void slowUpdate() {
        this._container.SetActive(GameSessionManager.inst.getIngameController().isGhostCamActive() == false && (!Registry.Tutorial.doingTutorial || !Registry.Tutorial.hideMap));

        if(Registry.Session.activeRoute != null && !GameSessionManager.inst.isInCompanyManagement()) {
            int busStop = Registry.Session.activeRoute.getNextStopIndex();
            if(busStop != this._lastGoalBusStop) {
                this.setHighlighted(false);
                this._lastGoalBusStop = busStop;
            }

            float timeToStop = Registry.Session.activeRoute.getScheduleTimeToStop(busStop);

            // Both parts truncate toward zero. So 125.7 shows as " 2:05", and -75.4 gives minutes
            // -1 and seconds -15, shown as "-1:15" through Abs and the sign argument.
            int minutes = (int)(timeToStop / 60.0f);
            int seconds = ((int)timeToStop) % 60;
            this.goalText.text = string.Format(Language.Get(BUSLocaKeys.goal_getToNextBusstop) + " | {2}{0}:{1:00}", Mathf.Abs(minutes), Mathf.Abs(seconds), (timeToStop < 0 ? "-" : " "));

            if(timeToStop < 0) {
                this.setHighlighted(true);

                // A non-negative previous value means this run is the first one past zero, so the
                // late message and sound fire once per crossing. The initial 0 lets a first
                // negative reading fire too.
                if(this._lastLeftTime >= 0) {
                    Messenger<GameObject>.InvokeAnonymously(MsgEvent.onBusRunningLate);

                    this.instance<GoalDisplay>().play(UISoundEvent.onBusRunningLate);
                }
            } else {
                foreach(float alertTime in GoalDisplay._goalFlashTimes) {
                    // A threshold t fires when the time left drops from above t+1 to t+1 or less.
                    // With 11.2 and then 10.9, the 10 s entry at index 3 fires. Several thresholds
                    // crossed in one run each start their own flash.
                    if(this._lastLeftTime > alertTime + 1.0f && timeToStop <= alertTime + 1.0f) {
                        StartCoroutine(this.shortlyHighlightCo(GoalDisplay._goalFlashTimes.IndexOf(alertTime)));
                    }
                }
            }

            this._lastLeftTime = timeToStop;
        }
    }

    private void setHighlighted(bool b) {
        this.goalText.color = b ? Color.red : this._normalColor;
    }

    private IEnumerator shortlyHighlightCo(int index) {
        this.setHighlighted(true);

        Messenger<GameObject>.InvokeAnonymously(MsgEvent.onBusRunningLateWarning);

        // With the default of 5, indices 0 to 4 (30 to 8 s) play the warning sound and index 5 (6
        // s) plays the alert. Later indices flash without sound.
        if(index < this.alertSoundIndex) {
            this.instance<GoalDisplay>().play(UISoundEvent.onBusRunningLateWarning);
        } else if(index == this.alertSoundIndex) {
            this.instance<GoalDisplay>().play(UISoundEvent.onBusRunningLateAlert);
        }

        yield return new WaitForSeconds(0.5f);

        this.setHighlighted(false);
    }
}
