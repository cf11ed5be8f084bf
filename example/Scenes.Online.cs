// The start's scene builder, online play (example/): the tablet's Online pages (shareholders, chat, offers, changelog) in the
// online state's own machine with their buttons, the company refresh button, and the dialogues and overlays online play opens
// on the persistent DialogueManager (create job offer, job finished, connection issue, joining company), and the route page's
// rows of others' job offers.
using System;
using CyriTec;
using UnityEngine;
using UnityEngine.UI;

namespace Example
{
	public static partial class Scenes
	{
		static partial void buildGameOnline()
		{
			OnlineMenuStateMachine machine = s_tabletGo.GetComponentsInChildren<OnlineMenuStateMachine>(true)[0];
			GameObject m = machine.gameObject;

			OnlineMenuShareholderState shareholders = state<OnlineMenuShareholderState>(m, "Shareholders");
			ShareholderEntriesController entries = child<ShareholderEntriesController>(shareholders, "shareholderEntriesController");
			set(entries, "entryPrefab", prefab<ShareholderUIEntry>("ShareholderEntry"));
			fill(entries);
			fill(shareholders);

			OnlineMenuChatState chat = state<OnlineMenuChatState>(m, "Chat");
			UIInputField chatField = child<UIInputField>(chat, "inputField");
			set(chat, "chatInput", chatField.GetComponent<InputField>());
			set(chat, "billboardEntryPrefab", prefab<ChatUIEntry>("ChatEntry"));
			fill(chat);

			OnlineMenuOffersState offers = state<OnlineMenuOffersState>(m, "Offers");
			CompanyOffersEntriesController offersList = child<CompanyOffersEntriesController>(offers, "_entriesController");
			set(offersList, "entryPrefab", prefab<CompanyJobOfferEntry>("CompanyJobOfferEntry"));
			fill(offersList);

			OnlineMenuChangelogState changelog = state<OnlineMenuChangelogState>(m, "Changelog");
			set(changelog, "changelogEntryPrefab", prefab<ChangelogUIEntry>("ChangelogEntry"));
			fill(changelog);

			foreach (Type type in new[] { typeof(OnlineMenuShareholderState), typeof(OnlineMenuChatState), typeof(OnlineMenuOffersState), typeof(OnlineMenuChangelogState) })
				stateButton<StateButton>(m, type.Name + "Button", type);

			// The route page's list of others' offers: each row is a toggle of the list's group.
			GameObject offerEntry = template("JobOfferEntry");
			set(add<JobOfferUIEntry>(offerEntry), "listToggle", add<UIToggle>(offerEntry));
			fill(offerEntry.GetComponent<JobOfferUIEntry>());
			TabletMenuRouteState route = s_tabletGo.GetComponentsInChildren<TabletMenuRouteState>(true)[0];
			set(field<JobOfferEntriesController>(route, "jobOffersController"), "entryPrefab", offerEntry);

			// The refresh button sits in the tablet's UI container, next to the status bar.
			GameObject refresh = obj("CompanyRefresh", s_tablet.uiContainer);
			set(add<CompanyRefresh>(refresh), "refreshButton", add<UICompanyRefreshButton>(obj("refreshButton", refresh)));

			// Missions' voice-overs play while the online pages wait in management: the subtitle objects the scene holds.
			fill(s_session.GetComponentsInChildren<VoiceOverSystem>(true)[0]);

			// The drive dialogue opens from an offer's Drive as from a route's (the drives' part of the scene wires it in full).
			foreach (string name in new[] { "_createJobOfferDialogue", "_jobFinishedDialogue", "_connectionIssueDialogue", "_joiningCompanyOverlay", "_driveDialogue" })
				fill(field<Component>(s_dialogues, name));
		}
	}
}
