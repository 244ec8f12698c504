/*
 * Names three environment states, one for each kind of scenery.
 */
using UnityEngine;

public enum StateEnvir
{
    forest,
    candy,
    space
}
