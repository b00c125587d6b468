/*
 * Lists menu states, numbered from Menu at 0 in declared order.
 */
using UnityEngine;

public enum state
{
    Menu = 0,
    Settings,
    Audio,
    Video,
    Credits,
    Play,
}
