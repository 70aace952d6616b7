/*
 * A serializable holder for the single string field aaa, with no behaviour.
 */
using UnityEngine;

[System.Serializable]
public class FDictionary 
{
    public string aaa;
}
