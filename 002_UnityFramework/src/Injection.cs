/*
 * Serializable pairing of a name with a GameObject reference.
 */
using System;
using UnityEngine;

[Serializable]
public class Injection
{
    public string name;
    public GameObject value;
}
