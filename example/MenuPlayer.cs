// The player's part in the start (example/): reads the main menu's company cards as a player sees them and enters what the
// command line asks for through the cards' own handlers: a listed company is selected and loaded, any other name is typed
// into the new-company card and confirmed.
using System.Linq;
using CyriTec;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Example
{
	public class MenuPlayer
	{
		readonly string _company;
		bool _done;

		public MenuPlayer(string company) { _company = company; }

		public void act()
		{
			if (Application.loadedLevelName == Scenes.first) skipIntro();
			if (_done || Application.loadedLevelName != Scenes.mainMenu) return;
			// The menu fills its cards 0.1 s after it comes up; the new-company card is always the last one.
			NewCompanyEntry newCard = Object.FindObjectOfType<NewCompanyEntry>();
			if (newCard == null) return;
			_done = true;
			LoadedCompanyEntry match = null;
			foreach (LoadedCompanyEntry card in Object.FindObjectsOfType<LoadedCompanyEntry>().OrderBy(c => c.getItemIndex()))
			{
				string name = Scenes.field<Text>(card, "companyName").text;
				Debug.Log("Player: the main menu lists company \"" + name + "\"");
				if (name == _company) match = card;
			}
			if (_company == null) return;
			if (match != null)
			{
				Debug.Log("Player: selecting and loading \"" + _company + "\"");
				click(Scenes.field<UIButton>(match, "cardButton"));
				click(Scenes.field<UIButton>(match, "loadButton"));
				return;
			}
			Debug.Log("Player: entering the new company \"" + _company + "\"");
			click(Scenes.field<UIButton>(newCard, "cardButton"));
			InputField input = Scenes.field<UIInputField>(newCard, "nameInput").Element;
			foreach (char typed in _company)
				input.text += typed;
			click(Scenes.field<UIButton>(newCard, "okButton"));
		}

		/// <summary>Presses the skip key for one frame while the intro video plays.</summary>
		void skipIntro()
		{
			VideoObject video = Object.FindObjectOfType<VideoObject>();
			bool skip = video != null && video.isPlaying() && !Input.GetKey(Config.data.skipKey);
			if (skip) Debug.Log("Player: skips the intro video (" + Config.data.skipKey + ")");
			Host.setKey(Config.data.skipKey, skip);
		}

		/// <summary>A left click on the button's object, as the event system delivers it.</summary>
		public static void click(UIButton button)
		{
			if (!button.Element.IsActive() || !button.Element.IsInteractable())
				Debug.LogWarning("Player: \"" + button.name + "\" cannot be clicked now");
			foreach (IPointerClickHandler handler in button.GetComponents<IPointerClickHandler>())
				handler.OnPointerClick(new PointerEventData(EventSystem.current) { button = PointerEventData.InputButton.Left });
		}
	}
}
