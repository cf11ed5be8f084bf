/*
 * One row of the job offer list: fill sets the shown name, job ID and owning controller, and the
 * delete button, wired once in onAwake, asks that controller to delete the stored job.
 */
using UnityEngine;
using UnityEngine.UI;
using CyriTec;

public class CompanyJobOfferEntry : GARRETRAMonoBehaviour {

	[SerializeField]
	private Text offerNameText = null;

	[SerializeField]
	private UIButton deleteButton = null;

	private int _jobId = -1;

	private CompanyOffersEntriesController _controller;

	protected override void onAwake() {
		base.onAwake();
		deleteButton.registerOnInput(onDeleteClicked);
	}

	public void fill( string offerName, int jobId, CompanyOffersEntriesController controller ) {
		offerNameText.text = offerName;
		_controller = controller;
		_jobId = jobId;
	}

	private void onDeleteClicked(byte value) {
		_controller.notifyDelete(_jobId);
	}
}
