/*
 * One row in the job offer list. fill copies an offer's name and stop count into the texts and
 * keeps the offer and controller; switching the toggle on passes that offer to setSelectedOffer.
 */
using CyriTec;
using UnityEngine;
using UnityEngine.UI;

public class JobOfferUIEntry : GARRETRAMonoBehaviour {
    [SerializeField]
    private Text offerName;
    [SerializeField]
    private Text stops;
    [SerializeField]
    private UIToggle listToggle;

    private JobOfferEntriesController _entriesController;
    private NetworkManager.OnlineJobOffer _offer;

    protected override void onAwake()
    {
        listToggle.registerOnInput(handleItemClicked);
    }

    public void fill(JobOfferEntriesController.JobOffersEntry entry, JobOfferEntriesController entriesController)
    {
        offerName.text = entry.offerName;
        stops.text = entry.stopCount.ToString();
        _offer = entry.jobOffer;
        _entriesController = entriesController;
    }

    public void setToggleGroup(ToggleGroup group)
    {
        // A ToggleGroup lets at most one of its toggles be on, so selecting one row turns the
        // others off.
        GetComponent<Toggle>().group = group;
    }
    
    private void handleItemClicked(bool selected)
    {
        // Only switching on reports a selection; switching off leaves the controller's choice
        // unchanged.
        if (selected)
        {
            _entriesController.setSelectedOffer(_offer);
        }
    }

    protected override void onDestroy()
    {
        listToggle.unregisterOnInput(handleItemClicked);
    }
}
