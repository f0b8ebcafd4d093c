/*
 * Keeps one lazily created registry mapping string keys to typed data containers, so callers
 * asking for the same key share one container. GetData and CreateData both register a missing key,
 * the first with an empty container and the second with the given value, which it also writes into
 * an existing one; Remove drops the entry and disposes it.
 */
using System.Collections.Generic;
using UnityEngine;
using JALVEDOR.NC;
using JALVEDOR.Util;
using JALVEDOR.Singleton;

namespace JALVEDOR.DC
{
	public class DataCenter {

		private Dictionary<string, IDataContainer> dataMap;

		private static DataCenter instance;
		public static DataCenter Instance {
			get 
			{ 
				if (instance == null)
				{
					instance = new DataCenter();
				}
				return instance;
			}
		}

		private DataCenter() {
			dataMap = new Dictionary<string, IDataContainer>();

			MonoBehaviourUtility.Instance.OnDestroyEvent += OnDestroy;
		}

		/// <summary>
		/// Returns the stored container or registers an empty one; a key stored with a different T
		/// makes the cast throw.
		/// </summary>
		public DataContainer<T> GetData<T>(string pKey) {
			DataContainer<T> outData = null;
			if (dataMap.ContainsKey(pKey)) {
				outData = (DataContainer<T>)dataMap[pKey];
			} else {
				outData = new DataContainer<T>(pKey);
				dataMap[pKey] = outData;
			}
			return outData;
		}

		public DataContainer<T> CreateData<T>(string pKey, T pData) {
			DataContainer<T> outData = null;
			if (!dataMap.ContainsKey(pKey)) {
				outData = new DataContainer<T>(pData, pKey);
				dataMap[pKey] = outData;
			} else {
				outData = dataMap[pKey] as DataContainer<T>;
				outData.Data = pData;
			}
			return outData;
		}

		/// <summary>
		/// The entry leaves the map before disposal, so a later GetData creates a fresh container.
		/// </summary>
		public bool Remove(string pKey) {
			if (!dataMap.ContainsKey(pKey)) {
				return false;
			}

			IDataContainer data = dataMap[pKey];
			dataMap.Remove(pKey);
			data.Dispose();
			return true;
		}

		public string GetAllListeners() {
			string listeners = string.Empty;
			var values = dataMap.Values;
			foreach (var value in values) {
				string valueListeners = value.GetAllListeners();
				if (!string.IsNullOrEmpty(valueListeners)) {
					listeners += valueListeners + "\n";
				}
			}
			return listeners;
		}

		private void OnDestroy() {
		}
	}
}
