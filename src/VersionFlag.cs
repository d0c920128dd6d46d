/*
 * Serializable holder for an integer version number that defaults to 40.
 */
using System;

[System.Serializable]
public class VersionFlag
{
    public int ver = 40;

}
