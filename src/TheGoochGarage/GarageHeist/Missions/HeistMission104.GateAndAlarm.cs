/*
 * Raises a roller door with a looping shutter sound, and turns every guard hostile once any one of
 * them is alerted. OpenPodiumGarageGate02 starts the shutter loop once while SlideObject returns
 * false, then stops and releases it when SlideObject returns true; DoorSID2 holds -1 whenever no
 * shutter sound is held. CasinoAlertControl sets the shared GuardsAlerted flag on the first
 * alerted guard, which SetCasinoGuardStatus then uses to reapply combat orders. After that, each
 * call to CasinoAlertControl keeps the alarm zone active and starts the klaxon if it is not yet
 * playing.
 */
using CruelMasterMC.Common.CAudio;
using CruelMasterMC.Common.CDEBUG;
using CruelMasterMC.Common.CGraphic;
using CruelMasterMC.Common.CObject;
using CruelMasterMC.Common.CPed;
using CruelMasterMC.Common.CPlayer;
using GTA;
using GTA.Math;
using System.Linq;

namespace TheGoochGarage.GarageHeist.Missions
{
    public partial class HeistMission104 : Mission
    {
        public void OpenPodiumGarageGate02()
        {
            // Searches within 100 units of the gate point for props of the rollerdoor model.
            var props = World.GetNearbyProps(new Vector3(828.5869f, -2257.858f, -48.99995f), 100f, new Model[] { GTA5DEBUG.RequestModel("m23_2_prop_m32_rollerdoor_main") });

            foreach (var prop in props)
            {
                if (prop != null)
                {
                    // Only Z changes, to -46.8288, while X and Y stay the same; the step vector
                    // has a Z component alone.
                    if (!Objects.SlideObject(prop, new Vector3(prop.Position.X, prop.Position.Y, -46.8288f), new Vector3(0f, 0f, 0.004f), true))
                    {
                        // The -1 check means one sound id is taken per slide rather than one per
                        // call.
                        if (DoorSID2 == -1)
                        {
                            DoorSID2 = Audios.GetSoundId();
                            Audios.PlaySoundFromCoord(DoorSID2, "METAL_SHUTTER_RAISE_LOOP", new Vector3(828.5869f, -2257.858f, -48.99995f), "GTAO_Script_Doors_Faded_Screen_Sounds", false, 0, false);
                        }
                    }
                    else
                    {
                        if (DoorSID2 != -1)
                        {
                            Audios.StopSound(DoorSID2);
                            Audios.ReleaseSoundId(DoorSID2);
                            // Resetting to -1 lets a later slide start a fresh sound.
                            DoorSID2 = -1;
                        }
                    }
                }
            }
        }

        public void SetCasinoGuardStatus()
        {
            if (GuardsAlerted)
            {
                if (Guards.Count > 0)
                {
                    for (int i = 0; i < Guards.Count; i++)
                    {
                        if (Guards[i] != null && Guards[i].handle != null)
                        {
                            Guards[i].SetPedCone(false, 11);
                            // Keeps the fight task from being dropped in favour of other
                            // behaviour.
                            Guards[i].handle.AlwaysKeepTask = true;
                            Guards[i].handle.Task.FightAgainst(Game.Player.Character);
                        }
                    }
                }
            }
        }

        public void CasinoAlertControl()
        {
            if (Guards.Count > 0)
            {
                for (int i = 0; i < Guards.Count; i++)
                {
                    if (Guards[i] != null && Guards[i].handle != null)
                    {
                        if (Guards[i].Alerted)
                        {
                            // Only the first alerted guard triggers this block, because the flag
                            // set below skips it afterwards.
                            if (!GuardsAlerted)
                            {
                                foreach (StealthPed ped in Guards.ToList())
                                {
                                    if (ped != null && ped.handle != null)
                                    {
                                        ped.SetPedCone(false, 11);
                                        ped.handle.AlwaysKeepTask = true;
                                        ped.handle.Task.FightAgainst(Game.Player.Character);
                                    }
                                }

                                Audios.TRIGGER_MUSIC_EVENT("HEI4_GUNFIGHT");
                                // Shows five wanted stars while police radar blips and cop
                                // dispatch are switched off.
                                HudHandler.Set_Fake_Wanted_Level(5);
                                Players.SetPoliceRadarBlips(false);
                                Players.SetDispatchCopsForPlayer(false);
                                GuardsAlerted = true;
                            }
                        }
                    }
                }
            }

            if (GuardsAlerted)
            {
                // Runs on every call once alerted, so the zone state is applied again each time.
                Audios.SetAmbientZoneStatePersistent("AZ_H3_Casino_Alarm_Zone_02_Interior", true, true);

                if (AlarmSID == -1)
                {
                    // If the bank is not ready, AlarmSID stays -1 and the request is retried on
                    // the next call.
                    if (Audios.RequestScriptAudioBank("SCRIPT/ALARM_KLAXON_05", false, -1))
                    {
                        AlarmSID = Audios.GetSoundId();
                        Audios.PlaySoundFromCoord(AlarmSID, "Klaxon_05", new Vector3(828.65f, -2229.3f, -45f), "ALARMS_SOUNDSET", false, 0, false);
                    }
                }
            }
        }

        public override void StartMission()
        {
            base.StartMission();
        }
    }
}
