using System;
using System.Collections.Generic;
using UnityEngine;
using System.Text;
using Sirenix.OdinInspector;

/*	Make it possible to add a config script for any list you wish. Lets you add a config scripts in inspector.
	It also uses type casting to get a pool of objects from non-monobehaviours. Pool creation using resource & object pooling is necessary for iOS and favourable for other platforms.
	Implement as a singleton in a config-script for a list of type X and enum KeyType.

Example:
	class EnemyConfig : ListConfig<EnemySpecs,EnemyIds> {}
	class EnemySpecs : IListItem<EnemyIds> { attributes }
	
	void Start() {
		EnemyConfig.createPools(); //optional, should only be used if you use the pooling functionality
		EnemySpecs specs = getSpecs(EnemyIds.cube);
		//Do stuff with specs
	}*/

public class ListConfig<K,T> : MonoBehaviour where T : struct, IConvertible where K : IListItem<T> {

	/// <summary>
	/// One instance for each closed generic type, shared by all the static methods.
	/// </summary>
	protected static ListConfig<K, T> instance;
	protected  Dictionary<int, GameObject[]> pool;
	[Tooltip("If true, when pool is empty null is returned instead of increasing pool size")]
	public bool preventPoolIncrease = false;

	[ListDrawerSettings(ShowIndexLabels = true, ListElementLabelName = "id")]
	public K[] specs;
	[Tooltip("Default return value when using getIdByName in case the name isn't found.")]
	public T defaultId;
	private GameObject _container;

	/// <summary>
	/// Holds the highest pool index handed out for each id. For example, after indices 0, 3 and 1
	/// it holds 3.
	/// </summary>
	[SerializeField]
	public Dictionary<int, int> usedPooledObjects = new Dictionary<int, int> ();

	
	protected virtual void Awake() {
		// The first config becomes the instance and survives scene loads.
		if (!instance) {
			instance = gameObject.GetComponent<ListConfig<K,T>> ();
			DontDestroyOnLoad (gameObject);
		} else {
			if (instance != gameObject)
				Destroy (gameObject);
		}
	}

	
	/// <summary>
	/// With ids null, pools are made for every spec, otherwise only for the listed ids. Each call
	/// makes a new container and replaces the pool dictionary.
	/// </summary>
	public static void createPools(T[] ids = null) {
		ListConfig<K, T> _instance = getInstance();
		_instance._container = new GameObject ();
		_instance._container.name = "PoolContainer_" + typeof(T);
		_instance.pool = new Dictionary<int, GameObject[]> ();

		for (int i = 0; i < _instance.specs.Length; i++) {
			K item = _instance.specs [i];
			bool create = true;
			if (ids != null) {
				create = false;
				for (int j = 0; j < ids.Length; j++) {
					if (item.id.Equals (ids [j])) {
						create = true;
					}
				}
			}
			// If resourcePath is empty or the prefab does not load, the item still gets an array
			// of poolSize nulls.
			if (create && item.poolSize > 0) {
				GameObject[] objects = new GameObject[item.poolSize];
				GameObject prefab = loadPrefab (item);
				for (int j = 0; prefab != null && j < item.poolSize; j++) {
					objects[j] = UnityEngine.Object.Instantiate (prefab) as GameObject;
					objects [j].transform.SetParent (_instance._container.transform);
					objects[j].SetActive(false);
				}
				// Keyed by the enum value as an int. Two specs with the same id make Add throw.
				_instance.pool.Add(Convert.ToInt32(item.id), objects);
			}
		}
	}

	/// <summary>
	/// Fills each spec's name from its id, for inspector labels.
	/// </summary>
	public void SetEditorSpecsNames() {
		for (int i = 0; i < specs.Length; i++) {
			specs [i].SetName ();
		}
	}
	
	public static bool PoolExists(K item) {
		ListConfig<K,T> _instance = getInstance();
		if (_instance.pool != null && _instance.pool.ContainsKey (Convert.ToInt32 (item.id))) {
			return true;
		}
		return false;
	}
	
	/// <summary>
	/// With no pools yet, this creates a pool for this id only. An existing pool grows by poolSize.
	/// </summary>
	public static void AddNewElementsToPool(K item) {
		ListConfig<K,T> _instance = getInstance();
		if (_instance.pool == null) {
			createPools (new T[]{ item.id });
			return;
		}
		int id = Convert.ToInt32 (item.id);
		if (_instance.pool.ContainsKey (id)) {
			_instance.increasePool (item.id, item.poolSize);
			return;
		}
		
		GameObject[] objects = new GameObject[item.poolSize];
		GameObject prefab = loadPrefab (item);
		for (int j = 0; prefab != null && j < item.poolSize; j++) {
			objects[j] = UnityEngine.Object.Instantiate (prefab) as GameObject;
			objects [j].transform.SetParent (_instance._container.transform);
			objects[j].SetActive(false);
		}
		_instance.pool.Add(id, objects);
	}
	
	public static GameObject loadPrefab(K item) {
		// An empty path gives no prefab. A null path throws.
		if (item.resourcePath.Length > 0) {
			return Resources.Load (item.resourcePath) as GameObject;
		}
		return null;
	}
	
	public static void clearPools() {
		ListConfig<K,T> _instance = getInstance();
		if (_instance.pool == null) {
			Debug.LogWarning("Clearing pool that was already null, intentional?", null);
			return;
		}
		foreach (KeyValuePair<int, GameObject[]> entry in _instance.pool) {
			for (int i = 0; i < entry.Value.Length; i++) {
				Destroy (entry.Value [i]);
			}
		}
		_instance.pool.Clear ();
		_instance.pool = null;
	}

	/// <summary>
	/// Copies the existing objects and appends new inactive instances. With the default, 10 grows
	/// to 15. A pool must already exist for id.
	/// </summary>
	protected void increasePool(T id, int nrOfAddedElements = 5) {

		int _id = Convert.ToInt32 (id);
		GameObject[] newPool = new GameObject[pool [_id].Length + nrOfAddedElements];
		GameObject prefab = loadPrefab (getSpecs (id));
		for (int i = 0; i < newPool.Length; i++) {
			if (i < pool [_id].Length) {
				newPool [i] = pool [_id] [i];
			} else {
				newPool [i] = UnityEngine.Object.Instantiate (prefab) as GameObject;
				newPool [i].transform.SetParent (_container.transform);
				newPool [i].SetActive (false);
			}
		}
		pool [_id] = newPool;
		Debug.LogWarning ("IMPORTANT! Increased " + id + " pool size to " + newPool.Length + ". Consider increasing default pool size for this type. Level " + GameData.Instance.getSessionLevel(), null);
	}

	public static GameObject getFromPool(T id) {
		ListConfig<K,T> _instance = getInstance();

		int _id = Convert.ToInt32 (id);
		// Returns null when no pool exists for id.
		if (_instance.pool == null || !_instance.pool.ContainsKey (_id)) { //pool hasn't been created
			return null;
		}
		
		GameObject[] pool = _instance.pool [_id];
		for (int i = 0; i < pool.Length; i++) {
			GameObject obj = pool [i];
			
			// Free means inactive itself. An object hidden only through an inactive parent still
			// counts as in use.
			if (obj != null && !obj.activeSelf) { //Ok, this object is available 

				// Resets run before activation, so OnEnable sees the reset state.
				IResetable[] resets = obj.GetComponents<IResetable>();
				foreach(IResetable res in resets) {
					res.reset();
				}
				
				// Reparented because callers may have moved it elsewhere.
				obj.transform.SetParent (_instance._container.transform);
				obj.SetActive (true);

                //Save the object that is popped and keep it in usedPooledObjects to be able to show in the production log what objects in what list that was popped
                if (_instance.usedPooledObjects.ContainsKey (_id)) {
					int number = _instance.usedPooledObjects [_id];
					if (i > number) {
						_instance.usedPooledObjects [_id] = i;
					}
				} else {
					_instance.usedPooledObjects.Add (_id, i);
				}
				return obj;
			}
		}
		
		// Otherwise the pool grows by 5 and the lookup retries. The new entries are inactive, so
		// the retry finds one.
		if (_instance.preventPoolIncrease) { //Pool is full, don't want more
			return null;
		} else { //Pool is full, need more
			_instance.increasePool (id);
			return getFromPool (id);
		}
	}
	
	public static K[] getSpecsList() {
		return getInstance().specs;
	}
	
	/// <summary>
	/// Linear search that returns the first match. Returns -1 when there is no match or no
	/// instance.
	/// </summary>
	public static int getIndex(T id) {
		ListConfig<K,T> _instance = getInstance();
		if (_instance != null) {
			for (int i = 0; i < _instance.specs.Length; i++) {
				if (_instance.specs [i].id.Equals (id)) {
					return i;
				}
			}
			return -1;
		}
		return -1;
	}

	/// <summary>
	/// default(K) is null for class specs, so callers must check the result.
	/// </summary>
	public static K getSpecs(T id) {
		ListConfig<K,T> _instance = getInstance();
		int index = getIndex (id);
		if (index == -1) {
			return default(K);
		}
		return _instance.specs [index];
	}
	
	/// <summary>
	/// Exact, case-sensitive match on the enum name. Falls back to defaultId.
	/// </summary>
	public static T getIdByStringId(string id) {
		ListConfig<K,T> _instance = getInstance();
		for (int i = 0; i < _instance.specs.Length; i++) {
			if (_instance.specs [i].id.ToString() == id) { 
				return _instance.specs [i].id;
			}
		}	
		return _instance.defaultId;
	}
	
	/// <summary>
	/// Logs an error but still returns null.
	/// </summary>
	protected static ListConfig<K,T> getInstance() {
		if (instance == null) {
			Debug.LogError ("No config added to the scene!");
		}
		return instance;
	}

	// used pooled objects
	void getDic() {
		StringBuilder builder = new StringBuilder ();
		foreach(KeyValuePair<int, int> kvp in usedPooledObjects) { 
			builder.AppendLine ((T)(object)kvp.Key + ": " + kvp.Value);
		}
					
	}
}
