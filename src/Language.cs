/*
 * Lists the two interface languages checked when choosing localized sprites.
 */
using UnityEngine;

public enum Language
{
    ru,
    en
}
