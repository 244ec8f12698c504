/*
 * Passes the inspector's pool list to PoolManager in Awake, before any Start spawns an object.
 * OnValidate first copies each prefab's name into its entry so that lookups by prefab name match.
 */
using UnityEngine;

[AddComponentMenu("Pool/PoolSetup")]
public class PoolSetup:MonoBehaviour 
{
	[SerializeField] private PoolManager.PoolPart[] pools;

	private void OnValidate()
	{
		for(var i = 0; i < pools.Length;i++)
			if (pools[i].prefab != null)
				pools[i].name = pools[i].prefab.name;
	}

	private void Awake(){ Initialize(); }

	//Инициализируем PoolManager
	private void Initialize() { PoolManager.Initialize(pools); }
}
