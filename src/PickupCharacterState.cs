/*
 * Movement states for a pickup character; Idle comes first at zero.
 */
using UnityEngine;

public enum PickupCharacterState
{
    Idle,
    Walking,
    Trotting,
    Running,
    Jumping
}
