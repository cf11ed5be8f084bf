using UnityEngine;
using CyriTec;

public class StatisticsMenuStateMachine : BasicMenuStateMachine
{
}
