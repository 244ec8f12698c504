/*
 * Names the biome stages used to pick rock sprites, including two transitions.
 */
using UnityEngine;

public enum Biom
{
    forest,
    forestToCandy,
    candyToSpace
}
