/*
 * Displays one driver row and forwards its buttons to the owning DriverEntriesController by driver
 * ID. fill must be called before any button is pressed, because the handlers use the stored entry
 * and controller. From the list state it chooses which buttons and level-up widgets are visible.
 * It then writes the name, localized CV, cost per tick, portrait, skill description and level-up
 * progress.
 */
using UnityEngine;
using UnityEngine.UI;
using CyriTec;

public class DriverUIEntry : GARRETRAMonoBehaviour
{
    #region members

    [SerializeField]
    private UIButton hireButton;
    [SerializeField]
    private UIButton fireButton;
    [SerializeField]
    private UIButton editDriverNameButton;
    [SerializeField]
    private Text     driverName;
    [SerializeField]
    private Text     shortCV;
    [SerializeField]
    private Text     costPerTick;
    [SerializeField]
    private Text     efficiency;
    [SerializeField]
    private Image    portrait;
    [SerializeField]
    private Slider   levelUpSlider;
    [SerializeField]
    private Text     levelUpText;
    
    DriverEntriesController.DriverEntry _entry;
    DriverEntriesController             _controller;
    #endregion
   
    #region interface

    public void fill(DriverEntriesController.EntriesState state, DriverEntriesController.DriverEntry entry, DriverEntriesController controller)
    {
        // Applicants get only the hire button. Hired drivers get the fire and rename buttons and
        // the level-up slider.
        if (state == DriverEntriesController.EntriesState.Application)
        {
            hireButton.gameObject.SetActive(true);
            fireButton.gameObject.SetActive(false);
            //don't display levelUpInfo for NPCs not already employed
            levelUpSlider.gameObject.SetActive(false);
            editDriverNameButton.gameObject.SetActive(false);
        }
        else if (state == DriverEntriesController.EntriesState.Hired)
        {
            fireButton.gameObject.SetActive(true);
            hireButton.gameObject.SetActive(false);
            //only display LevelUp-related info for already employed drivers
            levelUpSlider.gameObject.SetActive(true);
            editDriverNameButton.gameObject.SetActive(true);
        }

        _entry = entry;
        _controller = controller;
        
        fireButton.registerOnInput(handleFireButton);
        hireButton.registerOnInput(handleHireButton);
        editDriverNameButton.registerOnInput(handleEditDriverNameButton);

        // name
        driverName.text = entry.name;
        // short cv
        string displayText = string.Empty;
        foreach(string key in entry.cv)
        {
            // Each CV key is localized and followed by a space, so the text ends with a trailing
            // space.
            displayText += Language.Get(key) + " ";
        }
        shortCV.text = displayText;
        // tick cost
        costPerTick.text = ((int)Mathf.RoundToInt(entry.tickCost)).toCurrency()
                           + " / "
                           + Language.Get(BUSLocaKeys.ui_driverPreview_tick);
        // image
        portrait.sprite = entry.portrait;
        // efficiency
        efficiency.text = BUSHelper.getSkillLevelDescFrom(entry.efficiency);
        
        //only display levelUp when already hired
        if (entry.ticksToLevelUp < 0)
        {
            // A negative tick count fills the slider and hides the countdown text.
            levelUpSlider.value = 1f;
            levelUpText.gameObject.SetActive(false);
        }
        else
        {
            // Progress is 1 minus remaining ticks over the total ticks for this efficiency,
            // clamped to 0..1. For example, 30 remaining of 120 gives 0.75.
            levelUpSlider.value = 1 - Mathf.Clamp01((float)entry.ticksToLevelUp / (float)Company.getTicksToNextLevelUp(entry.efficiency));
            levelUpText.gameObject.SetActive(true);
            var textComp = levelUpText.GetComponent<UIText>();
            if (textComp != null)
            {
                // The remaining tick count is passed as a parameter into the localized level-up
                // text.
                textComp.setSubstituteParam(entry.ticksToLevelUp);
            }
        }
    }
    #endregion
    
    #region events
    /// <summary>
    /// The byte argument is ignored; only the stored entry's ID is forwarded.
    /// </summary>
    private void handleFireButton(byte value)
    {
        _controller.fireDriver(_entry.ID);
    }
    
    private void handleHireButton(byte value)
    {
        _controller.hireDriver(_entry.ID);
    }
    private void handleEditDriverNameButton(byte value)
    {
        _controller.editDriverName(_entry.ID);
    }
    #endregion
}
