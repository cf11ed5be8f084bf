/*
 * Settings menu state machine with no behaviour beyond BasicMenuStateMachine.
 */
using CyriTec;

public class SettingsMenuStateMachine : BasicMenuStateMachine
{ }
