using GTA;
using GTA.Math;
using GTA.Native;

namespace CruelMasterMC.Common.CAudio
{
    /// <summary>Game audio: frontend and positional sounds, script audio banks, music events, ped speech and audio scenes.</summary>
    public static class Audios
    {
        /// <summary>The kind of pain sound PLAY_PAIN plays.</summary>
        public enum AudDamageReason
        {
            Unspecified = 0,
            SmallWithNoise = 2,
            Medium = 3,
        }

        /// <summary>Speech parameters; each stands for the game's "SPEECH_PARAMS_..." string of the same name.</summary>
        public enum SpeechParams
        {
            Shouted_Clear,
        }

        /// <summary>Triggers a music event; true when the game accepted it (callers retry once when it did not).</summary>
        public static bool TRIGGER_MUSIC_EVENT(string eventName) => Function.Call<bool>(Hash.TRIGGER_MUSIC_EVENT, eventName);

        /// <summary>Stops whatever mission music is playing.</summary>
        public static void Stop_Music_Event() => Function.Call<bool>(Hash.TRIGGER_MUSIC_EVENT, "GLOBAL_KILL_MUSIC");

        public static void PlaySoundFrontend(int soundId, string audioName, string audioRef = null, bool p3 = true)
            => Function.Call(Hash.PLAY_SOUND_FRONTEND, soundId, audioName, audioRef, p3);

        public static void PlaySoundFromEntity(int soundId, string audioName, Entity entity, string audioRef, bool isNetwork = false, int p5 = 0)
            => Function.Call(Hash.PLAY_SOUND_FROM_ENTITY, soundId, audioName, entity.Handle, audioRef, isNetwork, p5);

        public static void PlaySoundFromCoord(int soundId, string audioName, Vector3 pos, string audioRef, bool isNetwork = false, int range = 0, bool p8 = false)
            => Function.Call(Hash.PLAY_SOUND_FROM_COORD, soundId, audioName, pos.X, pos.Y, pos.Z, audioRef, isNetwork, range, p8);

        public static int GetSoundId() => Function.Call<int>(Hash.GET_SOUND_ID);

        public static bool HasSoundFinished(int soundId) => Function.Call<bool>(Hash.HAS_SOUND_FINISHED, soundId);

        public static void StopSound(int soundId) => Function.Call(Hash.STOP_SOUND, soundId);

        public static void ReleaseSoundId(int soundId) => Function.Call(Hash.RELEASE_SOUND_ID, soundId);

        /// <summary>Requests a script audio bank once; true when it is loaded (callers that need it loop on this).</summary>
        public static bool RequestScriptAudioBank(string bankName, bool overNetwork = false, int playerBits = -1)
            => Function.Call<bool>(Hash.REQUEST_SCRIPT_AUDIO_BANK, bankName, overNetwork, playerBits);

        public static void ReleaseNamedScriptAudioBank(string bankName) => Function.Call(Hash.RELEASE_NAMED_SCRIPT_AUDIO_BANK, bankName);

        public static void DisablePedPainAudio(Entity ped, bool toggle) => Function.Call(Hash.DISABLE_PED_PAIN_AUDIO, ped.Handle, toggle);

        public static void StopPedSpeaking(Entity ped, bool shaking) => Function.Call(Hash.STOP_PED_SPEAKING, ped.Handle, shaking);

        public static void PlayPedAmbientSpeechWithVoiceNative(Ped ped, string speechName, string voiceName, SpeechParams speechParam)
            => Function.Call(Hash.PLAY_PED_AMBIENT_SPEECH_WITH_VOICE_NATIVE, ped.Handle, speechName, voiceName, "SPEECH_PARAMS_" + speechParam.ToString().ToUpperInvariant(), false);

        public static void PlayPain(Ped ped, AudDamageReason reason, float p2, bool p3) => Function.Call(Hash.PLAY_PAIN, ped.Handle, (int)reason, p2, p3);

        public static void SetAmbientVoiceName(Ped ped, string voiceName) => Function.Call(Hash.SET_AMBIENT_VOICE_NAME, ped.Handle, voiceName);

        /// <summary>Gives the ped its full voice (pain and speech) instead of a limited one.</summary>
        public static void SetPedVoiceFull(Ped ped) => Function.Call(Hash.SET_PED_VOICE_FULL, ped.Handle);

        public static void SetStaticEmitterEnabled(string emitterName, bool toggle) => Function.Call(Hash.SET_STATIC_EMITTER_ENABLED, emitterName, toggle);

        public static void SetAmbientZoneStatePersistent(string zoneName, bool enabled, bool forceUpdate)
            => Function.Call(Hash.SET_AMBIENT_ZONE_STATE_PERSISTENT, zoneName, enabled, forceUpdate);

        public static void SetVehicleHasMutedSirens(Vehicle vehicle, bool toggle) => Function.Call(Hash.SET_VEHICLE_HAS_MUTED_SIRENS, vehicle.Handle, toggle);

        public static void StartAudioScene(string scene) => Function.Call<bool>(Hash.START_AUDIO_SCENE, scene);

        public static void StopAudioScene(string scene) => Function.Call(Hash.STOP_AUDIO_SCENE, scene);

        public static bool IsAudioSceneActive(string scene) => Function.Call<bool>(Hash.IS_AUDIO_SCENE_ACTIVE, scene);

        /// <summary>Loads an audio stream and waits until it is ready to play (the caller plays it at once with PLAY_STREAM_FRONTEND).</summary>
        public static void LoadStream(string streamName, string soundSet)
        {
            while (!Function.Call<bool>(Hash.LOAD_STREAM, streamName, soundSet))
                Script.Wait(0);
        }

        public static bool IsStreamPlaying() => Function.Call<bool>(Hash.IS_STREAM_PLAYING);
    }
}
