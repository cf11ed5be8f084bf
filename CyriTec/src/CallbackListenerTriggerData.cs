/*
 * Asset that holds a list of callback names as editable data.
 */
using System.Collections.Generic;
using UnityEngine;


public class CallbackListenerTriggerData : ScriptableObject
{
    public List<string> callbackNames = new List<string>();
}
