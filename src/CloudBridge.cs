/*
 * Serializable data holders with public fields only, shaped for JSON mapping by Unity's
 * JsonUtility or similar serializers; the request, reply and observation messages carry no logic,
 * and cell observations nest as an array.
 */
using System;
using UnityEngine;
using UnityEngine.Scripting;

[Serializable]
public class CloudRequest
{
    public string action;
    public string profileId;
    public string revision;
    public string state;
    public string requestId;
}

[Serializable]
public class CloudReply
{
    public string profileId;
    public string state;
    public string error;
    public string requestId;
    /// <summary>
    /// Unlike CloudRequest, which holds revision as a string, the reply carries it as an int.
    /// </summary>
    public int revision;
}

[Serializable]
public class GameObservation
{
    public string profileId;
    public string phase;
    public string state;
    public string sync;
    public int selected;
    public PointObservation[] cells;
}

[Serializable]
public class PointObservation
{
    public int x;
    public int z;
    public float screenX;
    public float screenY;
}
