/*
 * Reuses instances of one prefab: an instance counts as free while it is inactive in the
 * hierarchy, so callers activate it to take it and deactivate it to give it back. When all
 * instances are in use, it instantiates another if addNew is set, and returns null otherwise.
 */
using UnityEngine;
using System.Collections.Generic;

public class NewObjectPoolerScript
{
	private List<GameObject> pooledObjects;
	private GameObject pooledObject;
	private int pooledAmount = 20;
	bool addNew = true;

	public NewObjectPoolerScript(GameObject pooledObject, int pooledAmount, bool addNew, bool populate = false)
	{
		this.addNew = addNew;
		this.pooledAmount = pooledAmount;
		this.pooledObject = pooledObject;
		pooledObjects = new List<GameObject> ();
		if (populate) {
			populatePooler ();
		}
	}

	public int PooledAmount 
	{
		get{ return pooledAmount; }
		set{ pooledAmount = value; }
	}

	private GameObject addObject()
	{
		GameObject obj = Object.Instantiate (pooledObject) as GameObject;
		obj.SetActive (false);
		pooledObjects.Add (obj);
		return obj;
	}

	/// <summary>
	/// Adds pooledAmount new instances on each call, so calling it twice doubles the pool.
	/// </summary>
	public void populatePooler()
	{
		for (int i = 0; i < pooledAmount; i++) {
			addObject ();
		}
	}

	public GameObject GetPooledObject()
	{
		for (int i = 0; i < pooledObjects.Count; i++) {
			if (!pooledObjects [i].activeInHierarchy) {
				return pooledObjects [i];
			}
		}
		if (addNew) {
			return addObject ();
		}
		return null;
	}

	public void ClearPooledObject()
	{
		// Deactivates every pooled instance, which returns them all to the free set without
		// destroying any.
		for (int i = 0; i < pooledObjects.Count; i++) {
			if (pooledObjects [i].activeInHierarchy) {
				pooledObjects [i].SetActive (false);
			}
		}
	}
}
