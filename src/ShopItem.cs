/*
 * Holds one hat's save key, sprite, array index and price.
 */
using UnityEngine;

[System.Serializable]
public struct ShopItem
{
    public string name;
    public Sprite spr;
    public int number_in_array;
    public float price;
}
