/*
 * On each enable, picks the management key or the ingame key by mode and localizes the text before
 * the base enable runs.
 */
using UnityEngine.UI;

[UnityEngine.RequireComponent(typeof(Text))]
public class UILocalizationBus : UILocalization {
    [UnityEngine.SerializeField]
    private GARRETRALocaKey _locaKeyWhileIngame;

    private GARRETRALocaKey _inManagementKey;

    protected override void onAwake() {
        base.onAwake();
        // The inspector key is saved at awake because _locaKey is overwritten on every enable.
        _inManagementKey = _locaKey;
    }

    protected override void onEnable() {
        _locaKey = Registry.inManagementMode ? _inManagementKey : _locaKeyWhileIngame;
        Localize();

        base.onEnable();
    }
}
