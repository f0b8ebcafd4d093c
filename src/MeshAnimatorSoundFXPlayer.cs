/*
 * Plays one fixed sound effect for each configured animation event fired by the sibling
 * MeshAnimatorEvent. Awake builds a map from event name to sound id and registers the handler for
 * each entry. The IgnoreAnimatorEvents flag lets other code mute the component without
 * unregistering.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using JALVEDOR.ZenriTia.Audio;

/// <summary>
/// At most one instance per object, so each animation event triggers this player's sound only once.
/// </summary>
[DisallowMultipleComponent]
public class MeshAnimatorSoundFXPlayer : MonoBehaviour
{
    private MeshAnimatorEvent meshAnimatorEvent;
    public MeshAnimatorSoundFXEvent[] eventList;
    
    private Dictionary<string, string> eventToSoundFXMap;

    public bool IgnoreAnimatorEvents
    {
        get;
        set;
    }
    
    #region MonoBehaviour methods	
    
    private void Awake()
    {
        // Awake resets the flag, so a value set before Awake runs does not survive.
        IgnoreAnimatorEvents = false;

        eventToSoundFXMap = new Dictionary<string, string>();
        meshAnimatorEvent = GetComponent<MeshAnimatorEvent>();
        // Without a configured list, a single placeholder entry is registered and a message is
        // logged, so the loop below still runs.
        if (eventList == null)
        {
            MeshAnimatorSoundFXEvent newEvent = new MeshAnimatorSoundFXEvent();
            newEvent.EventName = "No event given!";
            newEvent.ChannelId = "No Channel ID given!";
            newEvent.SoundFXId = "No SoundFX ID assigned!";
            eventList = new MeshAnimatorSoundFXEvent[1];
            eventList[0] = newEvent;
            Debug.Log("MeshAnimatorSoundFXPlayer.Awake() >>> ERROR! no event and No SoundFX Id were assigned!");
        }
        foreach (MeshAnimatorSoundFXEvent event_ in eventList)
        {
            meshAnimatorEvent.RegisterEventCallback(event_.EventName, MeshAnimatorEventHandler);
            // If event names repeat, the last entry's sound id wins.
            eventToSoundFXMap[event_.EventName] = event_.SoundFXId;
        }
    }
    
    #endregion
    #region Events
    public void MeshAnimatorEventHandler(string pEventName, MeshAnimator pAnimator)
    {
        // While muted, events are dropped, not queued.
        if (IgnoreAnimatorEvents)
        {
            return;
        }
        
        if (eventToSoundFXMap.ContainsKey(pEventName))
        {
            SoundFXManager.Instance.PlaySoundFX(eventToSoundFXMap[pEventName], 0f);
        }
    }
    
    [System.Serializable]
    public class MeshAnimatorSoundFXEvent
    {
        public string EventName;
        /// <summary>
        /// Serialized with each entry but not read by this component.
        /// </summary>
        public string ChannelId;
        public string SoundFXId;
    }
    #endregion
    /// <summary>
    /// Returns the live array, not a copy, so changes by the caller affect this component.
    /// </summary>
    public MeshAnimatorSoundFXEvent[] GetEventList()
    {
        return eventList;
    }
}
