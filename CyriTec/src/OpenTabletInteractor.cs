/*
 * Opens the notepad on its map tab for a player who is driving and not in cashier mode.
 */
using UnityEngine;

public class OpenTabletInteractor : Interactible
{
	private readonly GARRETRALocaKey _openTabletLocaKey = BUSLocaKeys.action_openTablet;

	public override string getActionString(Puppet pup)
	{
		return Language.Get(_openTabletLocaKey);
	}

	public override string getHotkeyAction()
	{
		return "Map";
	}

	public override int getPriority()
	{
		return (int) Priority.OpenTablet;
	}

	public override bool isValidFor(Puppet pup)
	{
		GameSessionManager gsm = GARRETRASingleton<GameSessionManager>.inst;
		// The interaction stays unavailable for 0.2 seconds after the notepad was last closed: if
		// it closed at time 10.0, it is valid again only after 10.2.
		if (gsm.getNotepadState().getLastTimeClosed() + 0.2f > Time.time)
		{
			return false;
		}
		Driver driver = pup as Driver;
		return driver != null && driver.isDriving() && !driver.inCashierMode();
	}

	public override bool interact(Puppet interactor)
	{
		if (!isValidFor(interactor))
		{
			return false;
		}

		GARRETRASingleton<GameSessionManager>.inst.switchToNotepad(NotepadStateController.Tab.Map);
		return true;
	}
}
