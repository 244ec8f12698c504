/*
 * Pairs a UI image with one sprite per interface language.
 */
using UnityEngine;
using UnityEngine.UI;

[System.Serializable]
public struct LangItem
{
    public Image Item;
    public Sprite ruItem;
    public Sprite engItem;
}
