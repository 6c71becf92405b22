/*
 * Recycles Symbol objects. Construct must run first: it creates a holder child and fills a queue
 * with inactive copies of the Symbol prefab. InstantiateSymbol dequeues and reactivates one, or
 * makes a fresh copy when the queue is empty, and resets it. DestroySymbol deactivates an object,
 * queues it and moves it back under the holder.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class SymbolsPool : MonoBehaviour {
	#region Variables
	private Queue<GameObject> queuedSymbols = new Queue<GameObject>();
	private GameObject _parentObject;
	#endregion

	#region Unity methods
	// Use this for initialization
	public void Construct (string resourceRequestTag, int initialPoolSize) {
		this._parentObject = new GameObject("PoolObjectsGroup");
		this._parentObject.transform.parent = this.transform;

		// Create the initial symbol pool
		for( int i=0; i<initialPoolSize; i++ ) {
			GameObject symbolPrefab = ResourceManager.sharedManager.LoadPrefab("Symbol", resourceRequestTag);
			GameObject symbolObject = (GameObject)Instantiate(symbolPrefab);
			symbolObject.transform.parent = this._parentObject.transform;
			symbolObject.SetActive(false);
			this.queuedSymbols.Enqueue(symbolObject);
		}
	}
	#endregion

	#region Public methods
	public Symbol InstantiateSymbol( string resourceRequestTag ) {
		GameObject symbolObject;
		if( this.queuedSymbols.Count == 0 ) {
			// Instantiate a sym
			GameObject goSymbolPrefab = ResourceManager.sharedManager.LoadPrefab("Symbol",resourceRequestTag);
			// Fresh copies get no parent here; they join the holder only when returned through
			// DestroySymbol.
			symbolObject = (GameObject)Instantiate(goSymbolPrefab);
		} else {
			// Reactivate the sym
			symbolObject = this.queuedSymbols.Dequeue();
			symbolObject.SetActive(true);
		}

		// Reset the symbol's sprite and graphics nodes
		Symbol symbol = symbolObject.GetComponent<Symbol>();
		symbol.Reset();

		return symbol;
	}

	public void DestroySymbol( GameObject symbolObject ) {
		// Deactivate and move in queue
		this.queuedSymbols.Enqueue(symbolObject);
		symbolObject.SetActive(false);
		symbolObject.transform.parent = this._parentObject.transform;
	}
	#endregion
}
