/*
 * Fills the company card list a tenth of a second after the menu state is entered, and cancels
 * that pending fill when the state is left.
 */
using UnityEngine;
using CyriTec;

public class CompaniesMenuState : BasicMenuState {

	[SerializeField]
	private CompanyEntriesController entriesController;

	protected override void onEnter() {
		this.Invoke(fillEntries, 0.1f);
	}

	private void fillEntries() {
		this.entriesController.fillEntries();
	}

	protected override void onLeave() {
		this.CancelInvoke(fillEntries);
	}
}
