/*
 * Runs its list of items one after another in a coroutine. Each item is started by a separate
 * itemExecutor coroutine, and executeCo waits frame by frame until that clears _itemRunning before
 * advancing. When the list is exhausted the cursor resets to zero, so the sequence can be started
 * again.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class ScriptedSequence : GARRETRAMonoBehaviour {
	
	[HideInInspector]
	public List<ScriptedSequenceItem> sequence = new List<ScriptedSequenceItem>();
	
	[HideInInspector]
	public string assetFile = string.Empty;
	
	public bool runOnStart = false;
	
	private bool _running = false;
	private int _nextItemToFire = 0;
	private bool _itemRunning = false;
	
	public bool isRunning() { return _running; }
	
	public int getNextItemToFire() {
		return _nextItemToFire;
	}
	
	public void setNextItemToFire(int next) {
		_nextItemToFire = next;
	}
	
	protected override void onStart () {
		_running = false;
		if(runOnStart == true) {
			startSequence();
		}
	}
	
	public void startSequence() {
		startSequenceRPC();
	}
	
	protected void startSequenceRPC() {
		StartCoroutine(executeCo());
	}
	
	IEnumerator executeCo() {
		_running = true;
		while(_nextItemToFire < sequence.Count) {
			_itemRunning = true;
			
			executeItemRPC(_nextItemToFire);
			
			while(_itemRunning == true) {
				yield return null;
			}
			
			_nextItemToFire++;
		}
		_running = false;
		_nextItemToFire = 0;
	}
	
	protected void executeItemRPC(int itemToFire) {
		if(_running == false) {
			Debug.LogError(name + ": expected to execute a certain item in scripted sequence, but the sequence has not even started yet!", gameObject);
		}
		// Items between the cursor and the requested index are started without waiting: jumping
		// from 0 to 3 starts items 1 and 2 in parallel, then item 3 runs through itemExecutor.
		while(_nextItemToFire+1 < itemToFire) {
			StartCoroutine(sequence[++_nextItemToFire].executeItem());
		}
		StopCoroutine("itemExecutor");
		_nextItemToFire = itemToFire;
		_itemRunning = true;
		StartCoroutine("itemExecutor");
	}
	
	IEnumerator itemExecutor() {
		yield return StartCoroutine(sequence[_nextItemToFire].executeItem());
		_itemRunning = false;
	}
}
