/*
 * Plays a randomly chosen sound effect when the sibling MeshAnimatorEvent fires a configured
 * animation event. Awake registers the handler for each entry and copies its candidate ids into a
 * map keyed by event name. The handler picks one candidate uniformly and sends it to
 * SoundFXManager.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using JALVEDOR.ZenriTia.Audio;

/// <summary>
/// Guarantees that the MeshAnimatorEvent fetched in Awake exists on the same object.
/// </summary>
[RequireComponent(typeof(MeshAnimatorEvent))]
public class MeshAnimatorRandomSoundFXPlayer : MonoBehaviour
{
    private MeshAnimatorEvent meshAnimatorEvent;
    public MeshAnimatorSoundFXEvent[] eventList;
    
    private Dictionary<string, List<string>> eventToSoundFXMap;
    private System.Random radomIndexGenerator;
    
    #region MonoBehaviour methods
    
    private void Awake()
    {
        eventToSoundFXMap = new Dictionary<string, List<string>>();
        meshAnimatorEvent = GetComponent<MeshAnimatorEvent>();
        radomIndexGenerator = new System.Random();
        // Entries with the same event name each register the handler, but the later entry's sound
        // list replaces the earlier one in the map.
        foreach (MeshAnimatorSoundFXEvent event_ in eventList)
        {
            meshAnimatorEvent.RegisterEventCallback(event_.EventName, MeshAnimatorEventHandler);
            List<string> aList = new List<string>();
            foreach(string sound in event_.OptionalSoundFXId)
            {
                aList.Add(sound);
            }
            eventToSoundFXMap[event_.EventName] = aList;
        }
    }
    
    #endregion
    #region Events
    /// <summary>
    /// Event names not in the map are ignored, and the animator argument is not used.
    /// </summary>
    public void MeshAnimatorEventHandler(string pEventName, MeshAnimator pAnimator)
    {
        if (eventToSoundFXMap.ContainsKey(pEventName))
        {
            List<string> soundIdList = eventToSoundFXMap[pEventName];
            int count = soundIdList.Count;
            if (count == 0)
                return;
            // The upper bound is exclusive, so any index in the list can be picked; an empty list
            // plays nothing.
            int randomIndex = radomIndexGenerator.Next(0, count);
            string sfxId = soundIdList[randomIndex];
            
            SoundFXManager.Instance.PlaySoundFX(sfxId, 0f);
        }
    }
    
    [System.Serializable]
    public class MeshAnimatorSoundFXEvent
    {
        public string EventName;
        public string[] OptionalSoundFXId;
    }
    #endregion
}
