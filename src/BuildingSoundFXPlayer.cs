/*
 * Plays the sound effect configured for a building input trigger: PlaySoundForEvent finds the
 * first inspector entry whose trigger matches and passes its id to the shared SoundFXManager. If
 * no entry matches, or no manager exists yet, nothing plays.
 */
using UnityEngine;
using System.Collections.Generic;
using Object = UnityEngine.Object;
using JALVEDOR.ZenriTia.Audio;

[ExecuteInEditMode]
public class BuildingSoundFXPlayer : MonoBehaviour
{
    public List<BuildingInputSoundFXEvent> soundEvents;

    public void PlaySoundForEvent(BuildingInputTrigger pTrigger)
    {
        // Find stops at the first match, so any later entries with the same trigger are ignored.
        BuildingInputSoundFXEvent soundFX = soundEvents.Find(t => t.Trigger == pTrigger);
        if (SoundFXManager.Instance != null && soundFX != null)
        {
            SoundFXManager.Instance.PlaySoundFX(soundFX.SoundFXId, 0f);
        }
    }
}

[System.Serializable]
public class BuildingInputSoundFXEvent
{
    public BuildingInputTrigger Trigger;
    public string SoundFXId;
}
