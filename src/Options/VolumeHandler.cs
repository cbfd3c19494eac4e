/*
 * Shows one volume channel as ten image slots that move in steps of 0.1. Init loads the saved
 * level for its VolumeType and builds a reversed copy of FilledSlots. Each increase or decrease
 * rounds the level to the nearest tenth. setFilledSlots then shows the matching slots and writes
 * the decibel value straight to this channel's mixer parameter. Volume exposes the working level,
 * which OptionsHandler saves when Apply is pressed.
 */
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.UI;

namespace Options
{
    public class VolumeHandler : MonoBehaviour
    {
        public enum VolumeType
        {
            Music,
            SFX,
            VO
        }

        public AudioMixer masterMixer;
        public VolumeType CurrentVolumeType;
        /// <summary>
        /// Must hold at least ten images, because Init reads indices 9 down to 0.
        /// </summary>
        public Image[] FilledSlots;

        /// <summary>
        /// FilledSlots in reverse order, so index 0 is the last image set in the inspector. Slots
        /// fill upward from index 0.
        /// </summary>
        private Image[] _filledSlots;

        /// <summary>
        /// The number of lit slots, from 0 to 10, kept in step with _volumeFloat times ten.
        /// </summary>
        private int _volume;
        private float _volumeFloat;
        public float Volume => _volumeFloat;
        
        public void Init()
        {
            if (CurrentVolumeType == VolumeType.Music)
            {
                _volumeFloat = Data.DataManager.Data.MusicVolume;
            }
            else if(CurrentVolumeType == VolumeType.SFX)
            {
                _volumeFloat = Data.DataManager.Data.SFXVolume;
            }
            else
            {
                _volumeFloat = Data.DataManager.Data.VOVolume;
            }

            // The cast truncates toward zero, so a partial tenth lights no extra slot. For
            // example, 0.35 gives 3.
            _volume = (int)(_volumeFloat * 10);

            _filledSlots = new Image[10];
            int i = -1;
            while (++i < 10)
            {
                _filledSlots[i] = FilledSlots[9 - i];
            }

            setFilledSlots();
        }

        public void OnVolumeIncreased()
        {
            // The guard at 1 means a full bar does not write to the mixer again.
            if (_volumeFloat < 1)
            {
                _volumeFloat += 0.1f;
                if (_volumeFloat > 1)
                {
                    _volumeFloat = 1;
                }
                // Rounding to a tenth removes float drift from repeated 0.1 steps. For example, a
                // sum that lands at 0.40000004 becomes 4 slots and a level of 0.4.
                float volumeFloat = Mathf.Round(_volumeFloat * 10);
                _volumeFloat = volumeFloat / 10;
                _volume = (int)(volumeFloat);
                setFilledSlots();
            }
        }

        public void OnVolumeDecreased()
        {
            if (_volumeFloat > 0)
            {
                _volumeFloat -= 0.1f;
                if (_volumeFloat < 0)
                {
                    _volumeFloat = 0;
                }
                // Uses the same snapping as an increase. For example, 0.1 minus 0.1 ends at 0,
                // which empties every slot.
                float volumeFloat = Mathf.Round(_volumeFloat * 10);
                _volumeFloat = volumeFloat / 10;
                _volume = (int)(volumeFloat);
                setFilledSlots();
            }
        }

        private void setFilledSlots()
        {
            int i = -1;
            while (++i < 10)
            {
                // For example, volume 0.3 gives _volume 3 and shows the reversed slots 0, 1 and 2
                // (FilledSlots 9, 8 and 7).
                _filledSlots[i].enabled = i < _volume;
            }

            // Writes to the mixer live on every step, which is why OptionsHandler's Close restores
            // the saved values.
            if (CurrentVolumeType == VolumeType.Music)
            {
                masterMixer.SetFloat("MusicVolume", linearToDecibel(_volumeFloat));
            }
            else if(CurrentVolumeType == VolumeType.SFX)
            {
                masterMixer.SetFloat("SFXVolume", linearToDecibel(_volumeFloat));
            }
            else
            {
                masterMixer.SetFloat("VOVolume", linearToDecibel(_volumeFloat));
            }
        }

        /// <summary>
        /// Anything below 0.1 counts as silent at -144 dB instead of going through the log. 0.1
        /// gives -20 dB and 1 gives 0 dB.
        /// </summary>
        float linearToDecibel(float linear)
        {
            if (linear >= 0.1f)
            {
                return 20f * Mathf.Log10(linear);
            }

            return -144.0f;
        }
    }
}
