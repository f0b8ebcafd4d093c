/*
 * Fetches the text at one URL, by GET or by a WWWForm POST, in a coroutine run on a
 * caller-supplied MonoBehaviour, and passes it to the callback set up by whichever constructor or
 * InitData overload was used. Each load coroutine creates the WWW, starts the timer, waits for the
 * download, then passes either the response text or an empty string on error. It then disposes the
 * WWW and calls Dispose to stop the timer. If the timer's Elapsed fires first, OnTimeout stops the
 * coroutine, sends empty strings to every callback still set, and disposes. Errors and timeouts
 * both arrive as an empty string, just like an empty body.
 */
using UnityEngine;
using System;
using System.Collections;
using JALVEDOR.Timers;
using JALVEDOR.Network;
namespace JALVEDOR.SOP
{
	//loads the json text of one url and returns it through a callback
	public class SopJsonObject{

		/// <summary>
		/// Coroutine started for this request, kept so HandleResponse can stop just this one
		/// instead of every coroutine on the MonoBehaviour.
		/// </summary>
		private IEnumerator IELoading;
		/// <summary>
		/// Callback for the constructor paths; it receives the object id, the text and the message
		/// id, and NotifyCallBack clears it after its first call.
		/// </summary>
		private Action<int, string, string> pCallBack;
		/// <summary>
		/// Each of these three callbacks serves certain InitData overloads, and each load coroutine
		/// clears its callback after calling it.
		/// </summary>
		private Action<string> pCallBackOnlyReturnString;
		private Action<string, MonoBehaviour> pCallBackReturnStringWithMono;
		private Action<string, string> pCallBackReturnStringWithString;
		private int pObjectId;
		private WWW pWww;
		private Timer timer;
		private MonoBehaviour m_pMonoBehaviour;
		private string pJsonUrl = string.Empty;
		private string pMessageId = string.Empty;
		private string pJsonString = string.Empty;
		/// <summary>
		/// Field initializers run before constructor bodies, so the parameterless constructor
		/// builds the timer with this value; assigning pTimeOut later does not change the float
		/// already passed to the timer.
		/// </summary>
		public float pTimeOut = NetworkSettings.PingerResponseWait;

		public SopJsonObject(){
			// Every other path reaches StartTimer, so the parameterless constructor must run
			// first; the other constructors chain to it and the InitData overloads rely on an
			// object made with it.
			this.timer = new Timer(this.pTimeOut);
			this.timer.Elapsed += this.OnTimeout;
		}

		//type1://bytes
		public SopJsonObject(string pUrl, byte[] pByte, Hashtable pHashtable, int pId, string messageId, Action<int, string, string> pJsonObjectCallBack, MonoBehaviour pMonoBehaviour) : this(){
			this.m_pMonoBehaviour = pMonoBehaviour;
			this.pObjectId = pId;
			this.pJsonUrl = pUrl;
			this.pMessageId = messageId;
			this.pCallBack = pJsonObjectCallBack;
			this.IELoading = this.Load(pByte, pHashtable);
			pMonoBehaviour.StartCoroutine(this.IELoading);
		}

		//post with wwwform
		public SopJsonObject(WWWForm form, int pId, string pUrl, string messageId, Action<int, string, string> pJsonObjectCallBack, MonoBehaviour pMonoBehaviour) : this(){
			this.m_pMonoBehaviour = pMonoBehaviour;
			this.pObjectId = pId;
			this.pJsonUrl = pUrl;
			this.pMessageId = messageId;
			this.pCallBack = pJsonObjectCallBack;
			// IELoading is assigned before StartCoroutine so a timeout can stop exactly this
			// coroutine.
			this.IELoading = this.Load(form);
			pMonoBehaviour.StartCoroutine(this.IELoading);
		}

		//only get
		public SopJsonObject(int pId, string pUrl, string messageId, Action<int, string, string> pJsonObjectCallBack, MonoBehaviour pMonoBehaviour) : this(){
			this.m_pMonoBehaviour = pMonoBehaviour;
			this.pObjectId = pId;
			this.pJsonUrl = pUrl;
			this.pMessageId = messageId;
			this.pCallBack = pJsonObjectCallBack;
			this.IELoading = this.Load();
			pMonoBehaviour.StartCoroutine(this.IELoading);
		}

		/// <summary>
		/// HandleResponse must run before Dispose, since Dispose clears the MonoBehaviour used to
		/// stop the coroutine.
		/// </summary>
		private void OnTimeout(Timer pTimer){
			this.HandleResponse();
			this.Dispose();
		}

		//timeout:stop loading and return empty string
		private void HandleResponse(){
			// If IELoading was never set, the fallback stops every coroutine on that
			// MonoBehaviour, which for the shared helper includes other requests' loads.
			if (this.IELoading != null){
				this.m_pMonoBehaviour.StopCoroutine(this.IELoading);
			}else{
				this.m_pMonoBehaviour.StopAllCoroutines();
			}
			// Every callback still set gets an empty string, the same value the load coroutines
			// send on a network error.
			if (this.pCallBack != null){
				this.NotifyCallBack(string.Empty);
			}
			if (this.pCallBackOnlyReturnString != null){
				this.pCallBackOnlyReturnString(string.Empty);
			}
			if (this.pCallBackReturnStringWithMono != null){
				this.pCallBackReturnStringWithMono(string.Empty, this.m_pMonoBehaviour);
			}
			if (this.pCallBackReturnStringWithString != null){
				this.pCallBackReturnStringWithString(string.Empty, string.Empty);
			}
		}

		/// <summary>
		/// Called by each load coroutine right after its WWW is created, so the timeout covers the
		/// download.
		/// </summary>
		private void StartTimer(){
			this.timer.Stop();
			this.timer.Start();
		}

		/// <summary>
		/// Runs at the end of every completed load and after a timeout; stopping the timer keeps
		/// OnTimeout from firing for a finished request.
		/// </summary>
		public void Dispose(){
			this.timer.Stop();
			if (this.m_pMonoBehaviour != null){
				this.m_pMonoBehaviour = null;
			}
		}

		/// <summary>
		/// pReturnString is not sent; it comes back unchanged as the callback's second argument,
		/// letting the caller pair each reply with a tag of its choosing.
		/// </summary>
		public void InitData(string pUrl, WWWForm form, string pReturnString, Action<string, string> pJsonObjectCallBack, MonoBehaviour pMonoBehaviour){
			this.m_pMonoBehaviour = pMonoBehaviour;
			this.pJsonUrl = pUrl;
			this.pCallBackReturnStringWithString = pJsonObjectCallBack;
			this.IELoading = this.LoadFormWithReturnString(form, pReturnString);
			pMonoBehaviour.StartCoroutine(this.IELoading);
		}

		public IEnumerator LoadFormWithReturnString(WWWForm pWwwForm, string pReturnString){
			this.pWww = new WWW(this.pJsonUrl, pWwwForm);
			this.StartTimer();
			// Waits until the WWW download finishes; the timeout may stop this coroutine before it
			// resumes.
			yield return this.pWww;
			// A non-null error gives the callback an empty string; otherwise it gets the raw text,
			// e.g. a body of {"a":1} arrives as that string along with the tag.
			if (this.pWww.error != null){
				if (this.pCallBackReturnStringWithString != null){
					this.pCallBackReturnStringWithString(string.Empty, pReturnString);
					this.pCallBackReturnStringWithString = null;
				}
			}else{
				this.pJsonString = this.pWww.text;
				if (this.pCallBackReturnStringWithString != null){
					this.pCallBackReturnStringWithString(this.pJsonString, pReturnString);
					this.pCallBackReturnStringWithString = null;
				}
			}
			// Disposed after either branch, then Dispose stops the timer.
			this.pWww.Dispose();
			this.Dispose();
		}

		public void InitData(string pUrl, string pReturnString, Action<string, string> pJsonObjectCallBack, MonoBehaviour pMonoBehaviour){
			this.m_pMonoBehaviour = pMonoBehaviour;
			this.pJsonUrl = pUrl;
			this.pCallBackReturnStringWithString = pJsonObjectCallBack;
			this.IELoading = this.LoadReturnStringWithString(pReturnString);
			pMonoBehaviour.StartCoroutine(this.IELoading);
		}

		/// <summary>
		/// GET counterpart of LoadFormWithReturnString, with the same tag handling.
		/// </summary>
		public IEnumerator LoadReturnStringWithString(string pString){
			this.pWww = new WWW(this.pJsonUrl);
			this.StartTimer();
			yield return this.pWww;
			if (this.pWww.error != null){
				if (this.pCallBackReturnStringWithString != null){
					this.pCallBackReturnStringWithString(string.Empty, pString);
					this.pCallBackReturnStringWithString = null;
				}
			}else{
				this.pJsonString = this.pWww.text;
				if (this.pCallBackReturnStringWithString != null){
					this.pCallBackReturnStringWithString(this.pJsonString, pString);
					this.pCallBackReturnStringWithString = null;
				}
			}
			this.pWww.Dispose();
			this.Dispose();
		}

		public void InitData(string pUrl, WWWForm form, Action<string> pJsonObjectCallBack, MonoBehaviour pMonoBehaviour){
			this.m_pMonoBehaviour = pMonoBehaviour;
			this.pJsonUrl = pUrl;
			this.pCallBackOnlyReturnString = pJsonObjectCallBack;
			this.IELoading = this.LoadFormOnlyReturnString(form);
			pMonoBehaviour.StartCoroutine(this.IELoading);
		}

		public IEnumerator LoadFormOnlyReturnString(WWWForm pWwwForm){
			this.pWww = new WWW(this.pJsonUrl, pWwwForm);
			this.StartTimer();
			yield return this.pWww;
			if (this.pWww.error != null){
				if (this.pCallBackOnlyReturnString != null){
					this.pCallBackOnlyReturnString(string.Empty);
					this.pCallBackOnlyReturnString = null;
				}
			}else{
				this.pJsonString = this.pWww.text;
				if (this.pCallBackOnlyReturnString != null){
					this.pCallBackOnlyReturnString(this.pJsonString);
					this.pCallBackOnlyReturnString = null;
				}
			}
			this.pWww.Dispose();
			this.Dispose();
		}

		public void InitData(string pUrl, Action<string, MonoBehaviour> pJsonObjectCallBack, MonoBehaviour pMonoBehaviour){
			this.m_pMonoBehaviour = pMonoBehaviour;
			this.pJsonUrl = pUrl;
			this.pCallBackReturnStringWithMono = pJsonObjectCallBack;
			this.IELoading = this.LoadReturnStringWithMono(pMonoBehaviour);
			pMonoBehaviour.StartCoroutine(this.IELoading);
		}

		/// <summary>
		/// Hands back the MonoBehaviour received as a parameter rather than m_pMonoBehaviour, which
		/// Dispose clears.
		/// </summary>
		public IEnumerator LoadReturnStringWithMono(MonoBehaviour pMonoBehaviour){
			this.pWww = new WWW(this.pJsonUrl);
			this.StartTimer();
			yield return this.pWww;
			if (this.pWww.error != null){
				if (this.pCallBackReturnStringWithMono != null){
					this.pCallBackReturnStringWithMono(string.Empty, pMonoBehaviour);
					this.pCallBackReturnStringWithMono = null;
				}
			}else{
				this.pJsonString = this.pWww.text;
				if (this.pCallBackReturnStringWithMono != null){
					this.pCallBackReturnStringWithMono(this.pJsonString, pMonoBehaviour);
					this.pCallBackReturnStringWithMono = null;
				}
			}
			this.pWww.Dispose();
			this.Dispose();
		}

		public void InitData(string pUrl, Action<string> pJsonObjectCallBack, MonoBehaviour pMonoBehaviour){
			this.m_pMonoBehaviour = pMonoBehaviour;
			this.pJsonUrl = pUrl;
			this.pCallBackOnlyReturnString = pJsonObjectCallBack;
			this.IELoading = this.LoadOnlyReturnString();
			pMonoBehaviour.StartCoroutine(this.IELoading);
		}

		public IEnumerator LoadOnlyReturnString(){
			this.pWww = new WWW(this.pJsonUrl);
			this.StartTimer();
			yield return this.pWww;
			if (this.pWww.error != null){
				if (this.pCallBackOnlyReturnString != null){
					this.pCallBackOnlyReturnString(string.Empty);
					this.pCallBackOnlyReturnString = null;
				}
			}else{
				this.pJsonString = this.pWww.text;
				if (this.pCallBackOnlyReturnString != null){
					this.pCallBackOnlyReturnString(this.pJsonString);
					this.pCallBackOnlyReturnString = null;
				}
			}
			this.pWww.Dispose();
			this.Dispose();
		}

		public IEnumerator Load(byte[] pByte, Hashtable pHashtable){
			this.StartTimer();
			this.Dispose();
			yield break;
		}

		/// <summary>
		/// Used by the constructor paths and by HandleResponse; clearing pCallBack after the call
		/// makes any later call do nothing.
		/// </summary>
		private void NotifyCallBack(string pContext){
			if (this.pCallBack != null){
				this.pCallBack(this.pObjectId, pContext, this.pMessageId);
				this.pCallBack = null;
			}
		}

		/// <summary>
		/// Same flow as the InitData loads, but reports through NotifyCallBack, which adds the
		/// object id and message id the helper uses to drop its entry.
		/// </summary>
		public IEnumerator Load(WWWForm pWwwForm){
			this.pWww = new WWW(this.pJsonUrl, pWwwForm);
			this.StartTimer();
			yield return this.pWww;
			if (this.pWww.error != null){
				this.NotifyCallBack(string.Empty);
			}else{
				this.pJsonString = this.pWww.text;
				this.NotifyCallBack(this.pJsonString);
			}
			this.pWww.Dispose();
			this.Dispose();
		}

		/// <summary>
		/// GET variant of the form overload above.
		/// </summary>
		public IEnumerator Load(){
			this.pWww = new WWW(this.pJsonUrl);
			this.StartTimer();
			yield return this.pWww;
			if (this.pWww.error != null){
				this.NotifyCallBack(string.Empty);
			}else{
				this.pJsonString = this.pWww.text;
				this.NotifyCallBack(this.pJsonString);
			}
			this.pWww.Dispose();
			this.Dispose();
		}

	}//class
}//namespace
