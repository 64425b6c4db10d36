/*
 * Serializable settings: delivery environment plus game and resource host strings.
 */
using System;
using UnityEngine;


[Serializable]
public class GameConstantsConfig
{
    public DeliverEnvironment environment;
    public string gameHost;
    public string resHost;
}
