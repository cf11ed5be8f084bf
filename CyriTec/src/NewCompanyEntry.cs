/*
 * Drives the new-company card. Clicking or selecting the card switches it from its click prompt to
 * a name-entry view, and cancelling or deselecting switches it back. Typed characters are filtered
 * to word characters, digits and spaces, and OK stays disabled until the name has a non-blank
 * character. Confirming writes a fresh save for the company and loads it, unless a save with that
 * name already exists.
 */
using UnityEngine;
using UnityEngine.UI;
using CyriTec;
using System.Text.RegularExpressions;


public class NewCompanyEntry : CompanyEntry 
{

	public enum DisplayState
	{
		EnterName,
		ClickCard
	}

	/// <summary>
	/// Matched against each single typed character, not against the whole name.
	/// </summary>
	private const string nameRegex = @"\w|\d| ";

	[Header("New company card settings")]
	[SerializeField] private UIButton okButton;
	[SerializeField] private UIButton cancelButton;
	[SerializeField] private GameObject clickCardState;
	[SerializeField] private GameObject enterNameState;
	[SerializeField] private UIInputField nameInput;
	[SerializeField] private Toggle realismToggle;

	private InputField nameInputField;
	private Regex companyNameRegex;

	protected override void onAwake() 
	{
		base.onAwake();
		okButton.registerOnInput(handleOkClicked);
		// Starts disabled because the name field begins empty; onValueChange enables it later.
		okButton.setInteractable(false);
		cancelButton.registerOnInput(handleCancelClicked);
		nameInput.registerOnValueChange(onValueChange);
		nameInputField = nameInput.Element;
		nameInputField.onValidateInput = OnValidateInput;
		companyNameRegex = new Regex(nameRegex);
		setDisplayState(DisplayState.ClickCard);
	}

	private char OnValidateInput(string text, int charIndex, char addedChar)
	{
		// Returning '\0' makes the InputField drop the character, so a typed '!' is discarded
		// while 'a' or a space is kept.
		return companyNameRegex.Match(addedChar.ToString()) != Match.Empty ? addedChar : '\0';
	}



	private void handleOkClicked(byte value)
	{
		string newName = nameInput.Element.text;
		// The company name doubles as the save name, so a clash shows a dialogue and nothing is
		// saved or loaded.
		if (BUSSaveGamesManager.existsSave(newName)) {
			GARRETRASingleton<DialogueManager>.inst.openGeneralDialogue(null, GeneralDialogue.DialogueMode.Ok, 
				BUSLocaKeys.dlg_saveGameExists_title, BUSLocaKeys.dlg_saveGameExists_content);
			return;
		}
		Company.CompanyData initialCompanyData = new Company.CompanyData();
		initialCompanyData.name = newName;
		initialCompanyData.creationDate = SteamManager.getCurrentSteamTime();
		initialCompanyData.owner = GARRETRASingleton<SteamManager>.inst.getSteamID();
		initialCompanyData.realisticBankruptcy = realismToggle.isOn;
		initialCompanyData.isNewCompany = true;
		// The save is written first, and loadGame then receives the same name.
		BUSSaveGamesManager.saveToFile(new CompanySaveGame(initialCompanyData));
		GARRETRASingleton<LevelSwitcher>.inst.loadGame(initialCompanyData.name);
	}

	private void handleCancelClicked(byte value)
	{
		setDisplayState(DisplayState.ClickCard);
	}

	protected override void onDestroy()
	{
		okButton.unregisterOnInput(handleOkClicked);
		cancelButton.unregisterOnInput(handleCancelClicked);
		nameInput.unregisterOnValueChange(onValueChange);
	}

	public void setDisplayState(DisplayState dispState)
	{
		if (dispState == DisplayState.ClickCard)
		{
			clickCardState.SetActive(true);
			enterNameState.SetActive(false);
		}
		else if (dispState == DisplayState.EnterName)
		{
			enterNameState.SetActive(true);
			clickCardState.SetActive(false);
			// Selecting and activating the field puts keyboard focus in it so the player can type
			// at once.
			nameInput.Element.Select();
			nameInput.Element.ActivateInputField();
		}
	}

	private void onValueChange(string newName)
	{
		if (string.IsNullOrEmpty(newName)) {
			okButton.setInteractable(false);
			return;
		}
		// A whitespace-only name such as "   " trims to empty and keeps OK disabled.
		okButton.setInteractable(newName.Trim() != string.Empty);
	}

	public override void setSelected(bool selected) 
	{
		base.setSelected(selected);
		if (selected)
			setDisplayState(DisplayState.EnterName);
		else
			setDisplayState(DisplayState.ClickCard);
	}

	protected override void cardButtonClicked(byte value) 
	{
		base.cardButtonClicked(value);
		setDisplayState(DisplayState.EnterName);
	}
}
