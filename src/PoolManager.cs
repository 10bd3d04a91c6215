/*
 * Holds the shared named spawn pools, such as Pools["SpawningPool"], for every script.
 */
using UnityEngine;

public static class PoolManager
{
    public static readonly SpawnPoolsDict Pools = new SpawnPoolsDict();
}
