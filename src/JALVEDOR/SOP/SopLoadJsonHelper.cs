/*
 * Keeps one MonoBehaviour that starts SopJsonObject requests and relays each result to
 * NotificationCenter under the caller's message id. Each AddUrlAndLoad call takes a new integer
 * id, builds a SopJsonObject that runs its coroutine on this component, and stores it in the
 * hashtable under that id. When the object reports back, OnDeleteUrlObject removes the entry and
 * notifies listeners with the text, where an empty string stands for an error or timeout.
 * getInstance or InitObject must run before use, since Init creates the hashtable.
 */
using UnityEngine;
using System;
using System.Collections;
using JALVEDOR.NC;
namespace JALVEDOR.SOP
{
	//method:create url 's json object
	//important:one object=one url
	//--------------------------------------
	//flow:	addurl->loaded done->delete url
	///SopLoadJsonHelper:
	public class SopLoadJsonHelper : MonoBehaviour{
		
		/// <summary>
		/// Set by getInstance or InitObject; both skip creation when it is already set.
		/// </summary>
		private static SopLoadJsonHelper instance = null;
		private Hashtable hashtableObject;
		/// <summary>
		/// Last id handed out; it is incremented before use, so the first request gets 1.
		/// </summary>
		private int pObjectId = 0;//key

		public SopLoadJsonHelper(){
		}
		
		public static SopLoadJsonHelper getInstance(){
			if (instance == null){
				// Creates a dedicated GameObject when none was supplied through InitObject.
				GameObject pObject = new GameObject("_SopLoadJsonHelper");
				instance = pObject.AddComponent<SopLoadJsonHelper>();
				instance.Init();
			}
			return instance;
		}

		/// <summary>
		/// Attaches the helper to an existing GameObject instead; once instance exists, this call
		/// changes nothing.
		/// </summary>
		public static void InitObject(GameObject pGameObject){
			if (instance == null) {
				instance = pGameObject.AddComponent<SopLoadJsonHelper>();
				instance.Init();
			}
		}

		private void Init(){
			this.pObjectId = 0;
			this.hashtableObject = new Hashtable();
			this.hashtableObject.Clear();
		}

		//send message into datamanager
		private void NotifyMessage(string pId, string pContext){
			JALVEDOR.NC.NotificationCenter.Instance.Notify<string>(pId, pContext);
		}

		private void OnDeleteUrlObject(int pId, string pJsonString, string pMessageId){
			// The notification goes out whether or not the id was found.
			if (this.hashtableObject.Contains(pId)){
				this.hashtableObject.Remove(pId);
			}
			this.NotifyMessage(pMessageId, pJsonString);
		}

		//type1://bytes
		public void AddUrlAndLoad(string pUrl, byte[] pByte, Hashtable pHashtable, string pMessageId){
			this.OnAddUrl(pUrl, pByte, pHashtable, pMessageId);
		}

		private void OnAddUrl(string pUrl, byte[] pByte, Hashtable pHashtable, string pMessageId){
			this.pObjectId++;
			SopJsonObject pObject = new SopJsonObject(pUrl, 
			                                            pByte, 
			                                            pHashtable, 
			                                            this.pObjectId, 
			                                            pMessageId,
			                                            this.OnDeleteUrlObject,
			                                            this);
			this.hashtableObject.Add(this.pObjectId, pObject);
		}

		//type3:
		private void OnAddUrl(string pUrl, string pMessageId){
			// Incremented first so each request gets an id not yet used as a key.
			this.pObjectId++;
			SopJsonObject pObject = new SopJsonObject(this.pObjectId, 
			                                            pUrl, 
			                                            pMessageId,
			                                            this.OnDeleteUrlObject,
			                                            this);
			// Added after the constructor has started the coroutine; StartCoroutine runs it only
			// up to its first yield, and the load reports back only after that yield, so the entry
			// exists before removal.
			this.hashtableObject.Add(this.pObjectId, pObject);
		}

		//type4:
		private void OnAddUrl(string pUrl, string pMessageId, WWWForm pWwwForm){
			this.pObjectId++;
			SopJsonObject pObject = new SopJsonObject(pWwwForm, 
			                                            this.pObjectId, 
			                                            pUrl, 
			                                            pMessageId,
			                                            this.OnDeleteUrlObject,
			                                            this);
			this.hashtableObject.Add(this.pObjectId, pObject);
		}
		
		
		//3:local message url=》only get;
		public void AddUrlAndLoad(string pUrl, string pMsgId){
			// GET; the response text is sent to NotificationCenter under pMsgId.
			this.OnAddUrl(pUrl, pMsgId);
		}

		//4:local message url so wwwfrom=》post
		public void AddUrlAndLoad(string pUrl, string pMsgId, WWWForm pWwwForm){
			// POST with the form; results are reported the same way as the GET overload.
			this.OnAddUrl(pUrl, pMsgId, pWwwForm);
		}

	}//class	
}//namespace
