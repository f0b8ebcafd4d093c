/*
 * Exposes two scene cameras through static properties that read from whichever instance awoke most
 * recently, so these properties need at least one live instance. Each new instance pushes the
 * current one onto a stack before taking its place. On destruction, the top of the stack becomes
 * current again, or null if the stack is empty.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class SceneProxy: MonoBehaviour {
	[SerializeField] private Camera sceneCamera = null;
	[SerializeField] private Camera selectedBuildingSceneCamera = null;

	private bool sceneCameraListenerActive = false;
	private bool selectedBuildingSceneCameraListenerActive = false;
	
	private static SceneProxy instance = null;
	private static Stack<SceneProxy> inactiveInstanceStack = null;

	public static Camera SceneCamera
	{
		get
		{
			return instance.sceneCamera;
		}
	}
	
	public static Camera SelectedBuildingSceneCamera
	{
		get
		{
			return instance.selectedBuildingSceneCamera;
		}
	}
	
	private void Awake()
	{
		// The stack is created on the first Awake. OnDestroy reads its Count, which relies on
		// Awake having already run.
		if (inactiveInstanceStack == null)
		{
			inactiveInstanceStack = new Stack<SceneProxy>();
		}
		
		if (instance != null)
		{
			inactiveInstanceStack.Push(instance);
			instance.RemoveAllListeners();
		}
		
		// For example, if A awakes and then B, the stack holds A and B is current; destroying B
		// makes A current again.
		instance = this;
		ListenForInitialization();
	}
	
	private void ListenForInitialization()
	{
	}
	
	private void RemoveAllListeners()
	{
	}
	
	private void OnSelectedBuildingSceneCameraLoaded(GameObject pCamera)
	{
		selectedBuildingSceneCamera = pCamera.camera;
	}
	
	private void OnSceneCameraLoaded(GameObject pSceneCamera)
	{
		sceneCamera = pSceneCamera.camera;
	}
	
	private void Start () {
		
	}
	
	private void OnDestroy()
	{
		RemoveAllListeners();
		
		instance = (inactiveInstanceStack.Count > 0) ? inactiveInstanceStack.Pop() : null;
	}
}
