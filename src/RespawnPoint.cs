/*
 * A trigger that keeps all default CollectableBase behaviour, so its Action handlers do nothing.
 */
using UnityEngine;

public class RespawnPoint : CollectableBase {
}
