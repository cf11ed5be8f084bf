/*
 * Refreshes the company offers list each time this menu state is entered; leaving does nothing.
 */
using UnityEngine;
using CyriTec;
using Steamworks;

public class OnlineMenuOffersState : BasicMenuState
{
    [SerializeField]
    private CompanyOffersEntriesController _entriesController;

    protected override void onEnter()
    {
        _entriesController.refreshList();
    }

    protected override void onLeave()
    {

    }
}
