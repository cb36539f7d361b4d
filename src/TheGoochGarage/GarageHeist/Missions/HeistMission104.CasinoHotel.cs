/*
 * Dresses a given ped in a fixed look, builds a set of frozen scenery props, spawns three
 * patrolling guards and drives a two-stage scripted camera. The scenery and guard methods work
 * through the class's shared Scenery and Guards lists, clearing each list first and then reading
 * fixed indices, so the order of creation calls decides which entities those indices name.
 * RappelCamControl is a small state machine on RappelCamCase and CutsceneCam. It is meant to be
 * called again and again: one call creates the camera, and a later call moves to the stage that
 * keeps it attached to the player.
 */
using CruelMasterMC.Common;
using CruelMasterMC.Common.CCamera;
using CruelMasterMC.Common.CDEBUG;
using CruelMasterMC.Common.CEntity;
using CruelMasterMC.Common.CInterior;
using CruelMasterMC.Common.CMath;
using CruelMasterMC.Common.CObject;
using CruelMasterMC.Common.CPed;
using CruelMasterMC.Common.CTask;
using GTA;
using GTA.Math;
using GTA.Native;
using System.Linq;
using System.Windows.Forms;

namespace TheGoochGarage.GarageHeist.Missions
{
	public partial class HeistMission104 : Mission
	{
		/// <summary>
		/// Overwrites the ped's appearance in a fixed order: head blend, component drawables, face
		/// features, head overlays, and finally props. Whatever look the ped had before is
		/// replaced, not merged.
		/// </summary>
		public void GetRockOutfit(Ped NonCutscene)
		{
			// Zeroes the head blend before any components are set, so the face starts from a known
			// base and not from the ped's earlier blend.
			Function.Call(Hash.SET_PED_HEAD_BLEND_DATA, NonCutscene, 0, 0, 0, 0, 0, 0, 0f, 0f, 0f, false);
			Function.Call((Hash)0x4CFFC65454C93A49, NonCutscene, 19, 0);
			Function.Call((Hash)0x50B56988B170AFDF, NonCutscene, 1);
			// Sets component slots 0 through 11 one call each. The third and fourth arguments are
			// the drawable and texture for that slot, and the last is the palette.
			Function.Call(Hash.SET_PED_COMPONENT_VARIATION, NonCutscene, 0, 0, 0, 1);
			Function.Call(Hash.SET_PED_COMPONENT_VARIATION, NonCutscene, 1, -1, 0, 1);
			Function.Call(Hash.SET_PED_COMPONENT_VARIATION, NonCutscene, 2, 0, 0, 2);
			Function.Call(Hash.SET_PED_COMPONENT_VARIATION, NonCutscene, 3, 1, 0, 1);
			Function.Call(Hash.SET_PED_COMPONENT_VARIATION, NonCutscene, 4, 37, 0, 1);
			Function.Call(Hash.SET_PED_COMPONENT_VARIATION, NonCutscene, 5, 0, 0, 1);
			Function.Call(Hash.SET_PED_COMPONENT_VARIATION, NonCutscene, 6, 10, 0, 1);
			Function.Call(Hash.SET_PED_COMPONENT_VARIATION, NonCutscene, 7, -1, 0, 1);
			Function.Call(Hash.SET_PED_COMPONENT_VARIATION, NonCutscene, 8, 25, 0, 1);
			Function.Call(Hash.SET_PED_COMPONENT_VARIATION, NonCutscene, 9, 0, 0, 1);
			Function.Call(Hash.SET_PED_COMPONENT_VARIATION, NonCutscene, 10, 0, 0, 1);
			Function.Call(Hash.SET_PED_COMPONENT_VARIATION, NonCutscene, 11, 4, 3, 1);
			// Same native called for indices 0 through 12 in turn, each with its own three
			// trailing values.
			Function.Call((Hash)0x497BF74A7B9CB952, NonCutscene, 0, 0, 0, 0);
			Function.Call((Hash)0x497BF74A7B9CB952, NonCutscene, 1, 1, 19, 0);
			Function.Call((Hash)0x497BF74A7B9CB952, NonCutscene, 2, 1, 19, 0);
			Function.Call((Hash)0x497BF74A7B9CB952, NonCutscene, 3, 0, 0, 0);
			Function.Call((Hash)0x497BF74A7B9CB952, NonCutscene, 4, 2, 0, 0);
			Function.Call((Hash)0x497BF74A7B9CB952, NonCutscene, 5, 2, 0, 0);
			Function.Call((Hash)0x497BF74A7B9CB952, NonCutscene, 6, 0, 0, 0);
			Function.Call((Hash)0x497BF74A7B9CB952, NonCutscene, 7, 0, 0, 0);
			Function.Call((Hash)0x497BF74A7B9CB952, NonCutscene, 8, 2, 0, 0);
			Function.Call((Hash)0x497BF74A7B9CB952, NonCutscene, 9, 0, 0, 0);
			Function.Call((Hash)0x497BF74A7B9CB952, NonCutscene, 10, 1, 0, 0);
			Function.Call((Hash)0x497BF74A7B9CB952, NonCutscene, 11, 0, 0, 0);
			Function.Call((Hash)0x497BF74A7B9CB952, NonCutscene, 12, 0, 0, 0);
			// Resets all twenty face feature indices, 0 to 19, to 0f so no earlier face shaping
			// carries over.
			Function.Call(Hash.SET_PED_FACE_FEATURE, NonCutscene, 0, 0f);
			Function.Call(Hash.SET_PED_FACE_FEATURE, NonCutscene, 1, 0f);
			Function.Call(Hash.SET_PED_FACE_FEATURE, NonCutscene, 2, 0f);
			Function.Call(Hash.SET_PED_FACE_FEATURE, NonCutscene, 3, 0f);
			Function.Call(Hash.SET_PED_FACE_FEATURE, NonCutscene, 4, 0f);
			Function.Call(Hash.SET_PED_FACE_FEATURE, NonCutscene, 5, 0f);
			Function.Call(Hash.SET_PED_FACE_FEATURE, NonCutscene, 6, 0f);
			Function.Call(Hash.SET_PED_FACE_FEATURE, NonCutscene, 7, 0f);
			Function.Call(Hash.SET_PED_FACE_FEATURE, NonCutscene, 8, 0f);
			Function.Call(Hash.SET_PED_FACE_FEATURE, NonCutscene, 9, 0f);
			Function.Call(Hash.SET_PED_FACE_FEATURE, NonCutscene, 10, 0f);
			Function.Call(Hash.SET_PED_FACE_FEATURE, NonCutscene, 11, 0f);
			Function.Call(Hash.SET_PED_FACE_FEATURE, NonCutscene, 12, 0f);
			Function.Call(Hash.SET_PED_FACE_FEATURE, NonCutscene, 13, 0f);
			Function.Call(Hash.SET_PED_FACE_FEATURE, NonCutscene, 14, 0f);
			Function.Call(Hash.SET_PED_FACE_FEATURE, NonCutscene, 15, 0f);
			Function.Call(Hash.SET_PED_FACE_FEATURE, NonCutscene, 16, 0f);
			Function.Call(Hash.SET_PED_FACE_FEATURE, NonCutscene, 17, 0f);
			Function.Call(Hash.SET_PED_FACE_FEATURE, NonCutscene, 18, 0f);
			Function.Call(Hash.SET_PED_FACE_FEATURE, NonCutscene, 19, 0f);
			// Sets head overlay indices 0 through 12 to overlay value 0.
			Function.Call(Hash.SET_PED_HEAD_OVERLAY, NonCutscene, 0, 0, 0);
			Function.Call(Hash.SET_PED_HEAD_OVERLAY, NonCutscene, 1, 0, 0f);
			Function.Call(Hash.SET_PED_HEAD_OVERLAY, NonCutscene, 2, 0, 0f);
			Function.Call(Hash.SET_PED_HEAD_OVERLAY, NonCutscene, 3, 0, 0);
			Function.Call(Hash.SET_PED_HEAD_OVERLAY, NonCutscene, 4, 0, 0);
			Function.Call(Hash.SET_PED_HEAD_OVERLAY, NonCutscene, 5, 0, 0);
			Function.Call(Hash.SET_PED_HEAD_OVERLAY, NonCutscene, 6, 0, 0);
			Function.Call(Hash.SET_PED_HEAD_OVERLAY, NonCutscene, 7, 0, 0);
			Function.Call(Hash.SET_PED_HEAD_OVERLAY, NonCutscene, 8, 0, 0);
			Function.Call(Hash.SET_PED_HEAD_OVERLAY, NonCutscene, 9, 0, 0);
			Function.Call(Hash.SET_PED_HEAD_OVERLAY, NonCutscene, 10, 0, 0);
			Function.Call(Hash.SET_PED_HEAD_OVERLAY, NonCutscene, 11, 0, 0);
			Function.Call(Hash.SET_PED_HEAD_OVERLAY, NonCutscene, 12, 0, 0);
			// Props are cleared last, so the ped ends with no props whatever it wore before.
			Function.Call(Hash.CLEAR_ALL_PED_PROPS, NonCutscene);
		}

        public void SpawnCasinoHotel()
        {
            // Removes the earlier props first, so a second call doesn't stack duplicates and the
            // list indices start again from zero.
            Objects.DeletePropsList(Scenery);
            Objects.CreatePropForList(Scenery, GTA5DEBUG.RequestModel(1257455559), new Vector3(2521.019f, -268.878f, -40.11148f), new Vector3(0f, 0f, 89.76887f), false);
            Objects.CreatePropForList(Scenery, GTA5DEBUG.RequestModel(1257455559), new Vector3(2520.51f, -269.4244f, -40.11148f), new Vector3(0f, 0f, -90.13204f), false);
            Objects.CreatePropForList(Scenery, GTA5DEBUG.RequestModel(1257455559), new Vector3(2520.764f, -256.8484f, -40.11153f), new Vector3(0f, 0f, 88.63819f), false);
            Objects.CreatePropForList(Scenery, GTA5DEBUG.RequestModel(1257455559), new Vector3(2520.428f, -256.9025f, -40.11153f), new Vector3(0f, 0f, -90.0293f), false);
            Objects.CreatePropForList(Scenery, GTA5DEBUG.RequestModel(2031491832), new Vector3(2509.225f, -290.2415f, -40.12468f), new Vector3(0f, 0f, -89.06246f), false);
            Objects.CreatePropForList(Scenery, GTA5DEBUG.RequestModel(2031491832), new Vector3(2511.42f, -289.3669f, -40.12468f), new Vector3(9.760327E-14f, 2.321875E-07f, 89.48811f), false);
            // This prop and the next share one position and rotation. The attach step below moves
            // the second one 1.4 units above the first.
            Objects.CreatePropForList(Scenery, GTA5DEBUG.RequestModel(-264895802), new Vector3(2494.378f, -267.6985f, -40.00816f), new Vector3(0f, 0f, 0.1105622f), false);
            Objects.CreatePropForList(Scenery, GTA5DEBUG.RequestModel("m23_2_prop_m32_shaftdoor_01a"), new Vector3(2494.378f, -267.6985f, -40.00816f), new Vector3(0f, 0f, 0.1105622f), false);
            // The attach step reads Scenery[6] and Scenery[7], which relies on props being stored
            // in creation order. Inserting or reordering a create call above changes which two
            // props get joined.
            if (Scenery.Count > 0)
            {
                if (Scenery[6] != null && Scenery[7] != null)
                {
                    // Attaches before freezing, so the upper prop is already fixed to the lower
                    // one when both are frozen.
                    Scenery[7].AttachTo(Scenery[6], new Vector3(0f, 0f, 1.4f), new Vector3(0f, 0f, 0f));
                }
                // Iterates over a ToList snapshot, so the loop doesn't enumerate the live Scenery
                // list directly.
                foreach (Prop p in Scenery.ToList<Prop>())
                {
                    if (p != null)
                    {
                        p.IsPositionFrozen = true;
                    }
                }
            }
        }

        public void SpawnCasinoHotelGuards()
        {
            // Clearing first makes Guards[0], [1] and [2] below refer to the guards this call
            // adds, in the order they are added.
            ClearGuardsList();
            // The Vector4's W holds the spawn heading. The patrol nodes below sit one unit higher
            // in Z than this spawn point.
            AddGuardToList(unchecked((PedHash)(-1094177627)), new Vector4(2523.573f, -238.6356f, -40.12292f, 357.5863f), 10f, 10f, 10f, false, AiTeam);
            // A route is built as open, add nodes, add links, close, create. The links run 0 to 1
            // and 1 to 0, so the guard walks back and forth between the two stand points, pausing
            // 3000 at each.
            Tasks.OpenPatrolRoute("miss_Guard01");
            Tasks.AddPatrolRouteNode(0, "WORLD_HUMAN_GUARD_STAND", new Vector3(2523.493f, -235.9064f, -39.12285f), new Vector3(0f, 0f, 0.04583014f), 3000);
            Tasks.AddPatrolRouteNode(1, "WORLD_HUMAN_GUARD_STAND", new Vector3(2523.452f, -286.5106f, -39.12288f), new Vector3(0f, 0f, 179.7526f), 3000);
            Tasks.AddPatrolRouteLink(0, 1);
            Tasks.AddPatrolRouteLink(1, 0);
            Tasks.ClosePatrolRoute();
            Tasks.CreatePatrolRoute();
            // Index 0 is valid only because exactly one guard has been added since the clear. Each
            // later block reads the next index right after adding its guard.
            if (Guards[0].handle != null)
            {
                Tasks.TaskPatrol(Guards[0].handle, "miss_Guard01", Tasks.PatrolAlertState.PATROL_ALERT_SKEPTIC, false, true);
            }
            AddGuardToList(unchecked((PedHash)(-1094177627)), new Vector4(2503.757f, -233.5991f, -40.12288f, 178.8552f), 10f, 10f, 10f, false, AiTeam);
            Tasks.OpenPatrolRoute("miss_Guard02");
            // For this guard, node 0 is the spawn point itself, so the patrol starts where the
            // guard stands.
            Tasks.AddPatrolRouteNode(0, "WORLD_HUMAN_GUARD_STAND", new Vector3(2503.757f, -233.5991f, -39.12288f), new Vector3(0f, 0f, 178.8552f), 3000);
            Tasks.AddPatrolRouteNode(1, "WORLD_HUMAN_GUARD_STAND", new Vector3(2503.747f, -254.7545f, -39.12324f), new Vector3(0f, 0f, 181.0998f), 3000);
            Tasks.AddPatrolRouteLink(0, 1);
            Tasks.AddPatrolRouteLink(1, 0);
            Tasks.ClosePatrolRoute();
            Tasks.CreatePatrolRoute();
            if (Guards[1].handle != null)
            {
                Tasks.TaskPatrol(Guards[1].handle, "miss_Guard02", Tasks.PatrolAlertState.PATROL_ALERT_SKEPTIC, false, true);
            }
            AddGuardToList(unchecked((PedHash)(-1094177627)), new Vector4(2488.163f, -257.612f, -40.12292f, 182.1753f), 10f, 10f, 10f, false, AiTeam);
            Tasks.OpenPatrolRoute("miss_Guard03");
            Tasks.AddPatrolRouteNode(0, "WORLD_HUMAN_GUARD_STAND", new Vector3(2488.163f, -257.612f, -39.12292f), new Vector3(0f, 0f, 182.1753f), 3000);
            Tasks.AddPatrolRouteNode(1, "WORLD_HUMAN_GUARD_STAND", new Vector3(2488.083f, -288.2998f, -39.12288f), new Vector3(0f, 0f, 178.9814f), 3000);
            Tasks.AddPatrolRouteLink(0, 1);
            Tasks.AddPatrolRouteLink(1, 0);
            Tasks.ClosePatrolRoute();
            Tasks.CreatePatrolRoute();
            if (Guards[2].handle != null)
            {
                Tasks.TaskPatrol(Guards[2].handle, "miss_Guard03", Tasks.PatrolAlertState.PATROL_ALERT_SKEPTIC, false, true);
            }
            // Blip, vision cone and weapon are given only after all three routes exist.
            // SetCasinoGuardStatus then runs once over the finished list.
            if (Guards.Count > 0)
            {
                foreach (StealthPed g in Guards.ToList<StealthPed>())
                {
                    if (g.handle != null)
                    {
                        g.SetPedBlip(BlipSprite.Enemy, BlipColor.Red, "Security", 0.7f, true, BlipDisplayType.BothMapSelectable);
                        g.SetPedCone(true, 11);
                        g.GivePedWeapon(WeaponHash.SpecialCarbineMk2, true, true);
                    }
                }
                SetCasinoGuardStatus();
            }
            // The relationship is set in both directions, so the guards and the player's team are
            // hostile to each other.
            Peds.SetRelationshipBetweenGroups(Peds.RelationshipTypes.Hate, AiTeam, playersTeam);
            Peds.SetRelationshipBetweenGroups(Peds.RelationshipTypes.Hate, playersTeam, AiTeam);
        }

        public void RappelCamControl()
        {
            // Read on every call, so stage 1 works from the player's position on this tick.
            Vector3 PlayerLoc = Entities.GetEntityCoords(Game.Player.Character, true);
            // Offsets and rotations are locals rebuilt on every call, so the bone adjustment in
            // stage 1 starts from these constants each tick and doesn't build up.
            Vector3 InteriorHeliLoc = new Vector3(823.1989f, -2204.03f, 29.88204f);
            Vector3 RappelCamInteriorOffSet = new Vector3(0.1772f, -1.044f, 4.12f);
            Vector3 RappelCamInteriorRot = new Vector3(-76.443f, -0.1192f, 90f);
            Vector3 RappelCamExteriorOffset = new Vector3(-0.0545f, -0.715f, -2.8879f);
            Vector3 RappelCamExteriorRot = new Vector3(81.6971f, 0.022f, 90.3895f);
            switch (RappelCamCase)
            {
                // Create Cam
                case 0: if (Interiors.GetInteriorFromEntity(Game.Player.Character) != 0 && Interiors.IsInteriorReady(Interiors.GetInteriorFromEntity(Game.Player.Character)))
                    {
                        if (CutsceneCam == null)
                        {
                            CutsceneCam = Cameras.CreateCamWithParams("DEFAULT_SCRIPTED_CAMERA", InteriorHeliLoc, RappelCamInteriorRot, 30f, true, 2);
                            while (CutsceneCam == null)
                            {
                                Wait(0);
                            }
                            Cameras.RenderScriptCams(true, false, 3000, true, false, 0);
                        }
                        else
                        {
                            RappelCamCase = 1;
                        }
                    }
                    break;
                // Set Camera
                case 1:
                    Cameras.SetCamRot(CutsceneCam, RappelCamInteriorRot, 2);
                    // Measures how far the player's reported coordinates sit from bone 23553 and
                    // feeds that difference into the attach offset.
                    Vector3 HeliPosAdjustment = Peds.GetPedBoneCoords(Game.Player.Character, 23553, 0f, 0f, 0f);
                    Vector3 HeliCamAdjustment = PlayerLoc - HeliPosAdjustment;
                    // The difference's X goes into the offset's Y and its Y into the offset's X.
                    // Example: a difference of (0.2, -0.1) gives X = 0.1772 - 0.1 = 0.0772 and Y =
                    // -1.044 + 0.2 = -0.844, while Z stays 4.12.
                    RappelCamInteriorOffSet.Y = RappelCamInteriorOffSet.Y + HeliCamAdjustment.X;
                    RappelCamInteriorOffSet.X = RappelCamInteriorOffSet.X + HeliCamAdjustment.Y;
                    // The camera is re-attached on every stage 1 call, so the offset follows the
                    // latest bone position.
                    Cameras.AttachCamToEntity(CutsceneCam, Game.Player.Character, RappelCamInteriorOffSet, true);
                    // Shake starts only when the player is moving and the camera isn't already
                    // shaking, so it isn't restarted on every tick.
                    if (Entities.GetEntitySpeed(Game.Player.Character) != 0f && Cameras.IsCamShaking(CutsceneCam) == false)
                    {
                        Cameras.ShakeCam(CutsceneCam, "HAND_SHAKE", 0.5f);
                    }
                    break;
            }
        }
    }
}
