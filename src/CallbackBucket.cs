using System.Collections.Generic;

//This is a Special implementation for this particular piece of code. Callbacks can be chained. Count cannot be trusted.
public class CallbackBucket<TKey, TValue>{
   public CallbackBucket(){
		callbacks = new Dictionary<TKey, List<TValue>>();
	}

	private Dictionary<TKey, List<TValue>> callbacks;
	public bool ContainsKey(TKey pKey) {
		return callbacks.ContainsKey(pKey);
	}

	public void Add(TKey pKey, TValue pValue) {
		if(!callbacks.ContainsKey(pKey) || callbacks[pKey] == null){
			callbacks[pKey] = new List<TValue>();
		}
		callbacks[pKey].Add(pValue);
	}
	public int Count(TKey pKey) {
		if(!callbacks.ContainsKey(pKey) || callbacks[pKey] == null){
			return 0;
		}
		return callbacks[pKey].Count;
	}

	/// <summary>
	/// Empties the list but keeps the key, so ContainsKey still returns true after Clear.
	/// </summary>
	public void Clear(TKey pKey) {
		if(callbacks.ContainsKey(pKey) && callbacks[pKey] != null){
			callbacks[pKey].Clear();
		}
	}

	/// <summary>
	/// Hands back the stored list itself, not a copy; null when the key has no list.
	/// </summary>
	public List<TValue> Get(TKey pKey) {
		if(callbacks.ContainsKey(pKey) && callbacks[pKey] != null){
			return callbacks[pKey];
		}
		else{
			return null;
		}
	}
}
