/*
 * Hides the listed objects while the notepad is open, and asks the session manager to close the
 * notepad when the tablet menu reports it closed.
 */
using System.Collections.Generic;
using UnityEngine;

public class NotepadBehavior : GARRETRAMonoBehaviour
{

    public List<GameObject> deactivateWhileOpen = new List<GameObject>();

	private TabletMenuStateMachine _menuStateMachine;
	private TabletMenuStateMachine MenuStateMachine {
		get {
			// Looked up lazily on first use and cached.
			if (_menuStateMachine == null)
				_menuStateMachine = CyriTec.SingletonMenuStateMachine<TabletMenuStateMachine>.inst;
			return _menuStateMachine;
		}
	}

	protected override void onStart() {
		MenuStateMachine.registerOnTabletClose(onNotepadClose);
	}

	protected override void onDestroy() {
		// Only unregisters if onStart has fetched the state machine.
		if (_menuStateMachine != null)
			_menuStateMachine.unregisterOnTabletClose(onNotepadClose);
	}

	public void onNotepadClose() {
		GARRETRASingleton<GameSessionManager>.inst.closeNotepad();
	}

    public void show(bool show)
    {
        // Null entries are skipped; show(false) hides each object and show(true) re-enables it.
        foreach (GameObject go in deactivateWhileOpen)
        {
            if (go != null)
                go.SetActive(show);
        }
    }
}
