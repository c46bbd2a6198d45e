/*
 * Serializable record of a clan's identifiers, bank, level, capacity, scores and its pending and
 * member lists.
 */
using UnityEngine;
using System;

[Serializable]
public class ClanData
{
    public string clanId;
    public string title;
    public string cl;
    public int bank;
    public int level;
    public int capacity;
    public int score;
    public int totalscore;
    public string[] pending;
    public string[] members;
}
