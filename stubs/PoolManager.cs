// Stand-in for PoolManager (namespace PathologicalGames): named pools that the scene holds. A pool
// spawns copies of a prefab, reusing ones it despawned, and despawns them by deactivating them.
using System.Collections.Generic;
using UnityEngine;

namespace PathologicalGames
{
	public class SpawnPoolsDict
	{
		readonly Dictionary<string, SpawnPool> pools = new Dictionary<string, SpawnPool>();

		public SpawnPool this[string key]
		{
			get
			{
				if (!pools.TryGetValue(key, out SpawnPool pool) || pool == null) throw new KeyNotFoundException("A pool with the name '" + key + "' does not exist");
				return pool;
			}
			set { pools[key] = value; }
		}
	}

	public static class PoolManager
	{
		public static readonly SpawnPoolsDict Pools = new SpawnPoolsDict();
	}

	public sealed class SpawnPool : MonoBehaviour
	{
		public string poolName = string.Empty;
		readonly List<Transform> spawned = new List<Transform>();
		readonly List<(Transform prefab, Transform instance)> despawned = new List<(Transform, Transform)>();
		readonly Dictionary<Transform, Transform> prefabOf = new Dictionary<Transform, Transform>();

		void Awake() { PoolManager.Pools[poolName] = this; }

		public int Count { get { return spawned.Count; } }
		public Transform this[int index] { get { return spawned[index]; } }

		public Transform Spawn(Transform prefab)
		{
			Transform instance = null;
			int i = despawned.FindIndex(d => d.prefab == prefab);
			if (i >= 0)
			{
				instance = despawned[i].instance;
				despawned.RemoveAt(i);
			}
			else
			{
				instance = (Transform)Instantiate(prefab);
				instance.name = prefab.name;
				prefabOf[instance] = prefab;
			}
			instance.parent = transform;
			instance.gameObject.SetActive(true);
			spawned.Add(instance);
			return instance;
		}

		public void Despawn(Transform instance)
		{
			if (!spawned.Remove(instance)) return;
			instance.gameObject.SetActive(false);
			instance.parent = transform;
			despawned.Add((prefabOf[instance], instance));
		}

		public void DespawnAll()
		{
			foreach (Transform t in spawned.ToArray()) Despawn(t);
		}
	}
}
