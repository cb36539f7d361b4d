/*
 * Places a frozen closed container prop at a given position and heading, and lets the player
 * search it once when Update is polled each tick. A search starts when the player presses the
 * context control near a point offset from the crate. It then runs synchronized scenes for the
 * player and crate, with a keycard prop held in the right hand. Afterwards it spawns a hidden,
 * frozen open-model prop at the same spot, removes the blip and hands control back. Update and the
 * constructor block with Script.Wait, so both must run on a script thread, and Dispose deletes
 * whatever props, blip or scene ID remain.
 */
using System.Drawing;
using System.Linq;
using System.Threading.Tasks;
using GTA;
using CruelMasterMC.Common.CEntity;
using GTA.Math;
using LemonUI.Menus;
using CruelMasterMC.Common.CDEBUG;
using CruelMasterMC.Common.CMath;
using static CruelMasterMC.Common.CPed.Peds;
using System.Windows.Forms;
using CruelMasterMC.Common.CGraphic;
using static CruelMasterMC.Common.CPlayer.Players;
using static CruelMasterMC.Common.CTask.Tasks;
using GTA.Native;
using static System.Net.Mime.MediaTypeNames;
using CruelMasterMC.Common.CPed;

namespace TheGoochGarage.CashGrabs
{
    public class MilitaryContainer
    {
        /// <summary>
        /// X, Y and Z give the spot and H the heading; the constructor stores it after spawning,
        /// and the search reuses it to place the open-model prop exactly over the crate.
        /// </summary>
        public Vector4 Pos;

        public Prop MilCrate;
        /// <summary>
        /// Spawned only after a completed search; it is frozen and invisible, while the closed
        /// crate has its collision turned off.
        /// </summary>
        public Prop MilCrateColl;
        /// <summary>
        /// Non-null only during the search animation; it is deleted once the scene phase reaches 1.
        /// </summary>
        public Prop Keycard;
        public Blip MilCrateBlip;

        /// <summary>
        /// Starts true and is set false at the end of a search, so the prompt and interaction never
        /// run again for this instance.
        /// </summary>
        public bool CanCheck = true;

        public const string CrateModel = "m23_1_prop_m31_container_01a";
        public const string CrateModelOpen = "m23_1_prop_m31_container_01b";

        /// <summary>
        /// Holds the second synchronized scene ID while it plays; zero means none, which Dispose
        /// checks before taking ownership.
        /// </summary>
        public int AnimID = 0;
        public string AnimDict = "anim@scripted@freemode@ig1_open_container@male@";

        /// <summary>
        /// Prop creation is retried every frame until it returns non-null, so construction blocks
        /// until the model is ready; only pos.H is used as Z rotation.
        /// </summary>
        public MilitaryContainer(Vector4 pos)
        {
            MilCrate = World.CreatePropNoOffset(GTA5DEBUG.RequestModel(CrateModel), new Vector3(pos.X, pos.Y, pos.Z), new Vector3(0, 0, pos.H), false);
            while (MilCrate == null) 
            {
                Script.Wait(0);
                MilCrate = World.CreatePropNoOffset(GTA5DEBUG.RequestModel(CrateModel), new Vector3(pos.X, pos.Y, pos.Z), new Vector3(0, 0, pos.H), false);
            }
            MilCrate.IsPositionFrozen = true;

            Pos = pos;
        }

        /// <summary>
        /// The blip is added on the first call only, and every call restyles it; nothing happens
        /// while MilCrate is null.
        /// </summary>
        public void SetContBlip(BlipSprite blipSprite, BlipColor blipColor, string blipName, float blipScale = 0.7f, bool isShortRange = true, BlipDisplayType displayType = BlipDisplayType.MiniMapOnly)
        {
            if (MilCrate != null)
            {
                if (MilCrateBlip == null)
                {
                    MilCrateBlip = MilCrate.AddBlip();
                    while (MilCrateBlip == null)
                        Script.Wait(0);
                }


                if (MilCrateBlip != null)
                {
                    MilCrateBlip.Sprite = blipSprite;
                    MilCrateBlip.Color = blipColor;
                    MilCrateBlip.Name = blipName;
                    MilCrateBlip.Scale = blipScale;
                    MilCrateBlip.IsShortRange = isShortRange;
                    MilCrateBlip.DisplayType = displayType;
                }
            }
        }

        /// <summary>
        /// Marked unsafe because the address of the local sceneID is passed to natives.
        /// </summary>
        public unsafe void Update()
        {
            if (CanCheck)
            {
                if (MilCrate != null)
                {
                    // Keeps the blip's rotation matched to the crate's heading each tick.
                    if (MilCrateBlip != null)
                        MilCrateBlip.RotationFloat = MilCrate.Heading;

                    // The interaction point is 4 units along the crate's local negative Y axis, so
                    // rotating the crate moves the point with it.
                    Vector3 checkPos = MilCrate.GetOffsetPosition(new Vector3(0, -4, 0));

                    if (GTA5DEBUG.GTADEBUG)
                        HudHandler.DrawMissionMarker(checkPos, 10, new Vector3(0.3f, 0.3f, 0.3f), Color.Blue);


                    // Only a player within 1.5 units of that point sees the prompt; at 2 units
                    // nothing is shown.
                    if (Game.Player.Character.Position.DistanceTo(checkPos) < 1.5f)
                    {
                        HudHandler.DisplayHelpTextFrame("Press ~INPUT_CONTEXT~ to search the container.");

                        if (Game.IsControlJustPressed(GTA.Control.Context))
                        {
                            SetPedStealthMovement(Game.Player.Character, false, "DEFAULT_ACTION");
                            SetPedUsingActionMode(Game.Player.Character, false, -1, "DEFAULT_ACTION");
                            // Movement input is blocked here and is only restored near the end,
                            // after both scenes finish.
                            SetPlayerControl(false, PlayerControlFlags.IgnoreAllMovementInput);
                            Function.Call((Hash)0x8EEDA153AD141BA4, Game.Player, true);


                            // The animation dictionary and both crate models are requested before
                            // any scene is built, followed by a short 50 ms wait.
                            LoadDict(AnimDict);


                            GTA5DEBUG.RequestModel(CrateModel);
                            GTA5DEBUG.RequestModel(CrateModelOpen);

                            Script.Wait(50);

                            // The start offset of the "action" clip is computed from the crate's
                            // position and rotation; the Z of the second native's result is used
                            // as the heading at the next step.
                            Vector3 animPos = Function.Call<Vector3>(Hash.GET_ANIM_INITIAL_OFFSET_POSITION, AnimDict, "action", MilCrate.Position.X, MilCrate.Position.Y, MilCrate.Position.Z, MilCrate.Rotation.X, MilCrate.Rotation.Y, MilCrate.Rotation.Z, 0f, 2);
                            Vector3 animRot = Function.Call<Vector3>((Hash)0x4B805E6046EE9E47, AnimDict, "action", MilCrate.Position.X, MilCrate.Position.Y, MilCrate.Position.Z, MilCrate.Rotation.X, MilCrate.Rotation.Y, MilCrate.Rotation.Z, 0f, 2);

                            // Passed by address to natives that write or read the scene handle.
                            int sceneID = 0;

                            Function.Call((Hash)0xE8854A4326B9E12B, (void*)&sceneID);
                            Function.Call((Hash)0xD04FE6765D990A06, 0, animPos.X, animPos.Y, animPos.Z, animRot.Z, 8.0f);
                            Function.Call((Hash)0x39E72BC99E6360CB, sceneID);
                            Function.Call((Hash)0x5ABA3986D90D8A3B, Game.Player.Character, sceneID);
                            Function.Call((Hash)0x3841422E9C488D8C, (void*)&sceneID);
                            // Gives the first scene time to begin before the loop polls for its
                            // end.
                            Script.Wait(500);


                            while (!(Function.Call<int>((Hash)0x00A9010CFE1E3533, Game.Player.Character) == -1)) //While loop makes it wait until the action is complete then moves to the next action.
                            {
                                Script.Wait(0);
                            }

                            Script.Wait(1000);

                            Game.Player.Character.Weapons.Select(WeaponHash.Unarmed);
                            HudHandler.HudandRadar(false, false);


                            // Retried every frame like the crate; the card is then attached to the
                            // right-hand bone with no offset and a 90 degree X rotation.
                            Keycard = World.CreatePropNoOffset(GTA5DEBUG.RequestModel("m23_1_prop_m31_swipe_card_01a"), MilCrate.Position, false);
                            while (Keycard == null)
                            {
                                Script.Wait(0);
                                Keycard = World.CreatePropNoOffset(GTA5DEBUG.RequestModel("m23_1_prop_m31_swipe_card_01a"), MilCrate.Position, false);
                            }
                            Keycard.AttachTo(Game.Player.Character.Bones[Bone.PH_R_Hand], new Vector3(0, 0, 0), new Vector3(90, 0, 0));



                            Entities.ForceEntityAiAndAnimationUpdate(Keycard);


                            // The scene is anchored at the crate's position and rotation. The
                            // player plays "action" and the crate plays "action_container" from
                            // the same dictionary at rate 1.0, so they stay in step.
                            AnimID = CreateSynchronizedScene(MilCrate.Position, MilCrate.Rotation);
                            TaskSynchronizedScene(Game.Player.Character, AnimID, AnimDict, "action", 1.0f, -1.0f, 2, 0, 8.0f, 0);
                            Entities.PlaySynchronizedEntityAnim(MilCrate, AnimID, "action_container", AnimDict, 1.0f, -1.0f, 2, 8.0f);


                            // Blocks until the phase reaches 1.0; if the scene never advances,
                            // this loop never exits.
                            while (GetSynchronizedScenePhase(AnimID) < 1.0f)
                            {
                                Script.Wait(0);
                            }

                            Keycard.Delete(); //delete keycard prop
                            Keycard = null;

                            //create second prop
                            MilCrate.IsCollisionEnabled = false;
                            // The closed crate stays visible but loses collision, and this
                            // open-model prop is placed at the same spot and heading. Creation is
                            // retried every frame until it succeeds.
                            MilCrateColl = World.CreatePropNoOffset(GTA5DEBUG.RequestModel(CrateModelOpen), new Vector3(Pos.X, Pos.Y, Pos.Z), new Vector3(0, 0, Pos.H), false);
                            while (MilCrateColl == null)
                            {
                                Script.Wait(0);
                                MilCrateColl = World.CreatePropNoOffset(GTA5DEBUG.RequestModel(CrateModelOpen), new Vector3(Pos.X, Pos.Y, Pos.Z), new Vector3(0, 0, Pos.H), false);
                            }
                            MilCrateColl.IsPositionFrozen = true;
                            MilCrateColl.IsVisible = false;


                            // The scene is released and AnimID is reset to 0, so Dispose does not
                            // release it a second time.
                            TakeOwnershipOfSynchronizedScene(AnimID);
                            AnimID = 0;


                            if (MilCrateBlip != null)
                            {
                                MilCrateBlip.Delete();
                                MilCrateBlip = null;
                            }

                            // Repeats the call made before the search with false as the flag, then
                            // restores movement, clears tasks and shows the HUD and radar again.
                            Function.Call((Hash)0x8EEDA153AD141BA4, Game.Player, false);
                            SetPlayerControl(true, PlayerControlFlags.IgnoreAllMovementInput);
                            Game.Player.Character.Task.ClearAll(); //stops taskg sequnce at the end.
                            HudHandler.HudandRadar(true, true);

                            // Setting this last means the interaction cannot retrigger while the
                            // search is still running.
                            CanCheck = false;
                        }

                    }
                }
            }
        }

        /// <summary>
        /// Each handle is set to null after deletion, so a second call finds nothing left to
        /// delete.
        /// </summary>
        public void Dispose()
        {
            if (MilCrate != null)
            {
                MilCrate.Delete();
                MilCrate = null;
            }
            if (MilCrateColl != null)
            {
                MilCrateColl.Delete();
                MilCrateColl = null;
            }
            if (Keycard != null)
            {
                Keycard.Delete();
                Keycard = null;
            }
            if (MilCrateBlip != null)
            {
                MilCrateBlip.Delete();
                MilCrateBlip = null;
            }
            if (AnimID != 0)
            {
                TakeOwnershipOfSynchronizedScene(AnimID);
                AnimID = 0;
            }
        }
    }
}
