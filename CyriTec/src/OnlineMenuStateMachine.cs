/*
 * Adds nothing to BasicMenuStateMachine and serves as a distinct type for the online menu's
 * states.
 */
using UnityEngine;
using CyriTec;

public class OnlineMenuStateMachine : BasicMenuStateMachine
{
}
