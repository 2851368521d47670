/*
 * Coroutine that lowers a source's volume in equal steps over FadeTime seconds, then stops the
 * source and restores its starting volume so later playback is audible.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public static class AudioFadeOut
{
    public static IEnumerator FadeOut(AudioSource audioSource, float FadeTime)
    {
        float startVolume = audioSource.volume;

        while (audioSource.volume > 0)
        {
            // The drop is in proportion to the frame time: from volume 1 with FadeTime 2, about
            // 0.5 is removed each second.
            audioSource.volume -= startVolume * Time.deltaTime / FadeTime;
            yield return null;
        }

        audioSource.Stop();
        audioSource.volume = startVolume;
    }
}
