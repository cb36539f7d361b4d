/*
 * Runs one heist-prep mission as a numbered state machine. UpdateMission moves MissionCase through
 * stages that send the player to one of three parking lots picked at random, where the player
 * sabotages a target car, knocks out the Yeti ped and loads him into its trunk, delivers the car,
 * then raids an interior for rappelling equipment and brings it back. UpdateStats does the side
 * work for the current stage: respawn point, failure check, density and wanted settings, and the
 * Yeti's per-call behaviour. RandomLocation is picked once and indexes every per-lot table and
 * switch, so all of them must keep the same lot order. Many stages block inside UpdateMission on
 * Wait loops for fades, voice lines, animations and timers, and EndMission always runs
 * MissionCleanup to release whatever those stages left behind.
 */
using System.Collections.Generic;
using CruelMasterMC.Common.CAudio;
using CruelMasterMC.Common.CGraphic;
using CruelMasterMC.Common.CMisc;
using CruelMasterMC.Common.CCamera;
using CruelMasterMC.Common.CCutscene;
using CruelMasterMC.Common.CPlayer;
using CruelMasterMC.Common.CEntity;
using CruelMasterMC.Common.CPed;
using CruelMasterMC.Common.CTask;
using CruelMasterMC.Common.CVehicle;
using CruelMasterMC.Common.CWeapon;
using CruelMasterMC.Common.CObject;
using CruelMasterMC.Common.CInterior;
using CruelMasterMC.Common.CMath;
using CruelMasterMC.Common.CDEBUG;
using GTA;
using GTA.Math;
using GTA.Native;
using GTA.UI;
using TheGoochGarage.GarageBusiness;
using TheGoochGarage.GarageHeist;
using Control = GTA.Control;

namespace TheGoochGarage.GarageHeist.Missions
{
    /// <summary>
    /// Every piece of mission state is a public field. MissionCase is the stage number, and
    /// UpdateMission, UpdateStats, SpawnControl and FailControl all switch on it, so adding or
    /// renumbering a stage means updating all four. Stage -7 is a side stage between 6 and 7. It is
    /// used when the Yeti reaches his car without the player having been noticed.
    /// </summary>
    public class HeistMission101: Mission
    {
        /* ************************************************************
                    Variables
        ************************************************************** */
        // Main Variables
        public int MissionCase = 0;
        /// <summary>
        /// Handle of the synchronized scene in use, with 0 meaning none. EnterYetiGarage and stage
        /// 4 hand the scene back and reset this to 0 themselves, and MissionCleanup only releases
        /// it while it is non-zero.
        /// </summary>
        public int AnimID = 0;
        /// <summary>
        /// Lot index picked once per mission object, one of 0, 1 or 2. It matches the three entries
        /// of ParkingLotLocations, ParkingLotRespawns, StakeOutLocations and the trunk cutscene
        /// tables, and the case labels in SpawnParkingLot, ParkingLotSearchAreaBlipControl and
        /// SpawnYeti. Stage 14 overwrites it with a rappel prop spot from 0 to 3, and from that
        /// stage on only stage 16 reads it.
        /// </summary>
        public int RandomLocation = Maths.GetRandomIntInRange(0, 3);
        /// <summary>
        /// The single stage blip. Each stage creates it while it is null and deletes and nulls it
        /// when moving on, so the null test doubles as the first-call check of a stage. A stage
        /// entered with the previous blip still set would reuse that blip.
        /// </summary>
        public Blip missionBlip;
        public Vehicle missionVehicle;
        public Camera CutsceneCam;
        public Camera CutsceneCam2;
        /// <summary>
        /// Hash of the relationship group made in SpawnYeti and SpawnYeti2, and 0 until then. Stage
        /// 6 sets Hate both ways between it and playersTeam. Stage 7 and MissionCleanup remove it
        /// only while the game still reports it as existing.
        /// </summary>
        public Hash AiTeam = 0;
        /// <summary>
        /// Hash of the group name "PLAYER", computed with GET_HASH_KEY when the object is built. It
        /// is the player's side of the two Hate relationships set in stage 6.
        /// </summary>
        public Hash playersTeam = Function.Call<Hash>(Hash.GET_HASH_KEY, "PLAYER");
        /// <summary>
        /// Filled by RunPlateNumber inside SpawnParkingLot. It is written onto the target car and
        /// shown in the notification at the end of stage 1's first lot voice line.
        /// </summary>
        public string LicensePlate = "";
        public Ped Yeti;
        /// <summary>
        /// Sound id for the Yeti's roar, grunt and damage sounds, with -1 meaning none held. Every
        /// play first stops and releases a held id and then fetches a new one. That keeps at most
        /// one Yeti sound playing and leaves no id unreleased.
        /// </summary>
        public int YetiSID = -1;
        public Prop RappEquip;
        /// <summary>
        /// Sound id of the alarm bell started in stage 14, with -1 meaning none. It is stopped and
        /// released when stage 17 is left and again in MissionCleanup.
        /// </summary>
        public int AlarmSID = -1;
        public Pickup RappEquipPickup;
        /// <summary>
        /// Movement clip set given to the Yeti. Both spawn methods request it, wait for it to load,
        /// apply it and remove the request. MissionCleanup removes it once more if it is still
        /// loaded.
        /// </summary>
        public string YetiClipSet = "move_characters@orleans@core@";

        // Extra Variables
        public List<Ped> Guards = new List<Ped>();
        public List<Prop> Scenery = new List<Prop>();
        public List<Vehicle> SceneCars = new List<Vehicle>();
        public MissionShard missionShard = null;
        public CutsceneCreation missionCutscene = null;
        /// <summary>
        /// Voice-line player for the current line. Every use waits on Finished, then calls Stop and
        /// clears the field. A non-null value therefore means a line is under way, and FailControl
        /// and MissionCleanup stop it.
        /// </summary>
        public SoundPlayerEx missionAudio = null;
        /// <summary>
        /// Centre of each lot, in RandomLocation order. Stage 1 uses it as the first blip and the
        /// 150-unit approach target, and SpawnParkingLot uses it as the centre of ClearArea.
        /// </summary>
        public List<Vector3> ParkingLotLocations = new List<Vector3>()
        {
        new Vector3(-825.9781f, -762.4871f, 21.84002f),
        new Vector3(-330.8812f, -932.3124f, 31.07958f),
        new Vector3(54.74305f, -615.3001f, 31.59896f)
        };

        /// <summary>
        /// Two respawn points per lot, given as x, y, z with the heading in W. SpawnControl picks
        /// one of the pair for the current lot during stages -7 and 1 to 9, and during stage 10
        /// when the target car no longer exists.
        /// </summary>
        public Dictionary<int, List<Vector4>> ParkingLotRespawns = new Dictionary<int, List<Vector4>>()
        {
            [0] = new List<Vector4>()
            {
            new Vector4(-848.7061f, -771.0237f, 20.09985f, 0.1525515f),
            new Vector4(-850.7694f, -731.3439f, 23.86241f, 179.8974f)
            },
            [1] = new List<Vector4>()
            {
            new Vector4(-286.1015f, -877.2502f, 30.68167f, 251.5952f),
            new Vector4(-271.796f, -904.8965f, 30.20151f, 85.82889f)
            },
            [2] = new List<Vector4>()
            {
            new Vector4(0.3846391f, -652.3435f, 34.86147f, 253.4141f),
            new Vector4(74.03364f, -605.5939f, 30.67891f, 156.1384f)
            }
        };

        /// <summary>
        /// Stake-out point for each lot. Stage 5 puts its blip here and moves to stage 6 once the
        /// player is within 3 units of it.
        /// </summary>
        public List<Vector3> StakeOutLocations = new List<Vector3>()
        {
        new Vector3(-850.8467f, -738.3822f, 24.1631f),
        new Vector3(-264.1956f, -899.7531f, 32.31079f),
        new Vector3(68.02574f, -616.4484f, 31.70451f)
        };

        /// <summary>
        /// Origin of the trunk cutscene in stage 9, one per lot. It is paired index for index with
        /// YetiTrunkCutsceneRotations.
        /// </summary>
        public List<Vector3> YetiTrunkCutscenePositions = new List<Vector3>()
        {
        new Vector3(-837.7173f, -749.0849f, 22.11099f),
        new Vector3(-282.9636f, -904.5463f, 30.08055f),
        new Vector3(43.19352f, -611.0903f, 30.62864f)
        };

        /// <summary>
        /// Rotation of the trunk cutscene, in the same lot order. Stage 9 passes it when the
        /// cutscene is created and applies it again on every frame until the cutscene ends.
        /// </summary>
        public List<Vector3> YetiTrunkCutsceneRotations = new List<Vector3>()
        {
        new Vector3(-0.0082f, -5.6383f, 90.1609f),
        new Vector3(0f, 0f, -24.2625f),
        new Vector3(0f, 0f, -131.0493f)
        };
        /* ************************************************************
                    Main Case Functions
        ************************************************************** */
        public void RunPlateNumber()
        {
            // Builds a random plate into LicensePlate. For each slot, a random pick of 0 or 1
            // chooses case 0, which stores an entry of GTA5DEBUG.Letter, or case 1, which stores a
            // digit from GTA5DEBUG.Number converted to text. Slots 0 to 7 are then joined. For
            // example, slots A, 7, Q, K, 2, M, 9, Z give "A7QK2M9Z".
            string[] sString = new string[9];

            for (int i = 0; i < sString.Length; i++)
            {
                switch (Maths.GetRandomIntInRange(0, 2))
                {
                    case 0:
                        sString[i] = GTA5DEBUG.Letter[Maths.GetRandomIntInRange(0, GTA5DEBUG.Letter.Count)];
                        break;
                    case 1:
                        // String interpolation turns the Number entry into text, so it joins with
                        // the letters the same way.
                        sString[i] = $"{GTA5DEBUG.Number[Maths.GetRandomIntInRange(0, GTA5DEBUG.Number.Count)]}";
                        break;
                    default: break;
                }
            }

            LicensePlate = sString[0] + sString[1] + sString[2] +
                sString[3] + sString[4] + sString[5] + sString[6] +
                sString[7];
        }


        /// <summary>
        /// Clears the chosen lot, spawns filler cars into SceneCars and places the target car,
        /// always a SuperD, in one of a few fixed bays. Lot 0 uses one of three layouts of six
        /// filler cars. Lots 1 and 2 always get the same 27 and 21 filler bays, with the target in
        /// one of four bays. Filler models come from Vehicles.RunRandomVehicle(3), and every car is
        /// locked for the player at the end, so the player has to find the target by its plate.
        /// </summary>
        public void SpawnParkingLot()
        {
            switch (RandomLocation)
            {
                case 0:
                    // Clears 75 units around the lot centre before any car is placed; lot 1 uses
                    // 100 instead.
                    Miscs.ClearArea(ParkingLotLocations[RandomLocation], 75.0f, false, false, false, false);
                    // Three layouts for lot 0. Each fills six bays and puts the target in a bay
                    // that layout leaves free. For example, layout 0 puts the target at (-822.5,
                    // -757.0), a bay none of its fillers uses.
                    switch (Maths.GetRandomIntInRange(0, 3))
                    {
                        case 0:
                            Vehicles.CreateVehForList(SceneCars, Vehicles.RunRandomVehicle(3), new Vector3(-841.0294f, -764.5707f, 20.36425f), -90.62557f);
                            Vehicles.CreateVehForList(SceneCars, Vehicles.RunRandomVehicle(3), new Vector3(-829.344f, -756.9389f, 20.97275f), -90.43255f);
                            Vehicles.CreateVehForList(SceneCars, Vehicles.RunRandomVehicle(3), new Vector3(-829.4954f, -768.0901f, 19.93176f), -90.53486f);
                            Vehicles.CreateVehForList(SceneCars, Vehicles.RunRandomVehicle(3), new Vector3(-822.3047f, -764.2998f, 20.34997f), 91.36145f);
                            Vehicles.CreateVehForList(SceneCars, Vehicles.RunRandomVehicle(3), new Vector3(-810.3474f, -768.1765f, 19.59995f), -89.64378f);
                            Vehicles.CreateVehForList(SceneCars, Vehicles.RunRandomVehicle(3), new Vector3(-810.3702f, -757.0801f, 20.88767f), -90.41664f);
                            missionVehicle = World.CreateVehicle(VehicleHash.SuperD, new Vector3(-822.4989f, -757.0118f, 20.73508f), 90.09849f);
                            break;
                        case 1:
                            Vehicles.CreateVehForList(SceneCars, Vehicles.RunRandomVehicle(3), new Vector3(-840.5754f, -771.9908f, 19.60803f), -93.12712f);
                            Vehicles.CreateVehForList(SceneCars, Vehicles.RunRandomVehicle(3), new Vector3(-840.9368f, -760.56f, 20.66489f), -90.37616f);
                            Vehicles.CreateVehForList(SceneCars, Vehicles.RunRandomVehicle(3), new Vector3(-829.4702f, -757.0614f, 20.9188f), 90.61132f);
                            Vehicles.CreateVehForList(SceneCars, Vehicles.RunRandomVehicle(3), new Vector3(-822.5438f, -760.6476f, 20.74082f), 88.81053f);
                            Vehicles.CreateVehForList(SceneCars, Vehicles.RunRandomVehicle(3), new Vector3(-810.174f, -764.3723f, 20.34012f), -92.13512f);
                            Vehicles.CreateVehForList(SceneCars, Vehicles.RunRandomVehicle(3), new Vector3(-810.3474f, -768.1765f, 19.59995f), -89.64378f);
                            missionVehicle = World.CreateVehicle(VehicleHash.SuperD, new Vector3(-829.5772f, -768.142f, 19.70205f), -88.5482f);
                            break;
                        case 2:
                            Vehicles.CreateVehForList(SceneCars, Vehicles.RunRandomVehicle(3), new Vector3(-840.933f, -768.2947f, 19.91626f), -90.49557f);
                            Vehicles.CreateVehForList(SceneCars, Vehicles.RunRandomVehicle(3), new Vector3(-829.4526f, -761.0102f, 20.68587f), -91.41534f);
                            Vehicles.CreateVehForList(SceneCars, Vehicles.RunRandomVehicle(3), new Vector3(-822.5438f, -760.6476f, 20.74082f), 88.81053f);
                            Vehicles.CreateVehForList(SceneCars, Vehicles.RunRandomVehicle(3), new Vector3(-822.704f, -768.1099f, 19.93288f), -91.90228f);
                            Vehicles.CreateVehForList(SceneCars, Vehicles.RunRandomVehicle(3), new Vector3(-810.1974f, -757.3498f, 20.86223f), -88.47195f);
                            Vehicles.CreateVehForList(SceneCars, Vehicles.RunRandomVehicle(3), new Vector3(-809.9407f, -753.3547f, 20.96805f), -91.43339f);
                            missionVehicle = World.CreateVehicle(VehicleHash.SuperD, new Vector3(-809.9055f, -764.4119f, 20.02435f), -90.6319f);
                            break;
                        default: break;
                    }
                    break;
                case 1:
                    Miscs.ClearArea(ParkingLotLocations[RandomLocation], 100.0f, false, false, false, false);
                    Vehicles.CreateVehForList(SceneCars, Vehicles.RunRandomVehicle(3), new Vector3(-311.9212f, -908.673f, 29.40731f), -13.28102f);
                    Vehicles.CreateVehForList(SceneCars, Vehicles.RunRandomVehicle(3), new Vector3(-315.286f, -907.7366f, 29.40753f), 166.2717f);
                    Vehicles.CreateVehForList(SceneCars, Vehicles.RunRandomVehicle(3), new Vector3(-318.9796f, -907.2676f, 29.40827f), -12.46188f);
                    Vehicles.CreateVehForList(SceneCars, Vehicles.RunRandomVehicle(3), new Vector3(-326.1772f, -905.4521f, 29.40866f), -11.02914f);
                    Vehicles.CreateVehForList(SceneCars, Vehicles.RunRandomVehicle(3), new Vector3(-329.8459f, -904.6377f, 29.40859f), 166.7841f);
                    Vehicles.CreateVehForList(SceneCars, Vehicles.RunRandomVehicle(3), new Vector3(-337.0711f, -903.4315f, 29.40651f), -13.58824f);
                    Vehicles.CreateVehForList(SceneCars, Vehicles.RunRandomVehicle(3), new Vector3(-340.7982f, -902.3843f, 29.40512f), 168.5224f);
                    Vehicles.CreateVehForList(SceneCars, Vehicles.RunRandomVehicle(3), new Vector3(-306.9651f, -947.4855f, 29.41042f), -109.2363f);
                    Vehicles.CreateVehForList(SceneCars, Vehicles.RunRandomVehicle(3), new Vector3(-308.2126f, -951.0644f, 29.41035f), -110.9812f);
                    Vehicles.CreateVehForList(SceneCars, Vehicles.RunRandomVehicle(3), new Vector3(-309.5857f, -954.3733f, 29.41000f), -110.5171f);
                    Vehicles.CreateVehForList(SceneCars, Vehicles.RunRandomVehicle(3), new Vector3(-311.1499f, -957.8140f, 29.41023f), -110.2070f);
                    Vehicles.CreateVehForList(SceneCars, Vehicles.RunRandomVehicle(3), new Vector3(-312.4162f, -961.3521f, 29.41108f), -109.6997f);
                    Vehicles.CreateVehForList(SceneCars, Vehicles.RunRandomVehicle(3), new Vector3(-313.6472f, -964.8538f, 29.41027f), -110.0062f);
                    Vehicles.CreateVehForList(SceneCars, Vehicles.RunRandomVehicle(3), new Vector3(-326.7766f, -956.3002f, 29.41021f), -109.0746f);
                    Vehicles.CreateVehForList(SceneCars, Vehicles.RunRandomVehicle(3), new Vector3(-324.3072f, -949.4356f, 29.41074f), 68.8137f);
                    Vehicles.CreateVehForList(SceneCars, Vehicles.RunRandomVehicle(3), new Vector3(-321.9233f, -942.2651f, 29.41067f), -109.0746f);
                    Vehicles.CreateVehForList(SceneCars, Vehicles.RunRandomVehicle(3), new Vector3(-319.2904f, -935.3519f, 29.41048f), 69.53193f);
                    Vehicles.CreateVehForList(SceneCars, Vehicles.RunRandomVehicle(3), new Vector3(-316.5777f, -928.4557f, 29.40998f), 69.89762f);
                    Vehicles.CreateVehForList(SceneCars, Vehicles.RunRandomVehicle(3), new Vector3(-327.4953f, -924.4776f, 29.41031f), -111.4887f);
                    Vehicles.CreateVehForList(SceneCars, Vehicles.RunRandomVehicle(3), new Vector3(-328.7174f, -927.8553f, 29.41037f), -110.2161f);
                    Vehicles.CreateVehForList(SceneCars, Vehicles.RunRandomVehicle(3), new Vector3(-330.0859f, -931.5717f, 29.41029f), -110.2161f);
                    Vehicles.CreateVehForList(SceneCars, Vehicles.RunRandomVehicle(3), new Vector3(-332.5577f, -938.5145f, 29.41047f), -109.3885f);
                    Vehicles.CreateVehForList(SceneCars, Vehicles.RunRandomVehicle(3), new Vector3(-335.0241f, -945.3063f, 29.41079f), -109.7036f);
                    Vehicles.CreateVehForList(SceneCars, Vehicles.RunRandomVehicle(3), new Vector3(-337.3782f, -952.2108f, 29.41045f), -109.3885f);
                    Vehicles.CreateVehForList(SceneCars, Vehicles.RunRandomVehicle(3), new Vector3(-345.1581f, -931.8801f, 29.41051f), -113.5297f);
                    Vehicles.CreateVehForList(SceneCars, Vehicles.RunRandomVehicle(3), new Vector3(-343.8358f, -928.7373f, 29.41021f), 69.53601f);
                    Vehicles.CreateVehForList(SceneCars, Vehicles.RunRandomVehicle(3), new Vector3(-341.5322f, -921.6171f, 29.40986f), -110.7147f);
                    // Range (0, 4) feeds cases 0 to 3, so the target lands in one of four fixed
                    // bays of this lot.
                    switch (Maths.GetRandomIntInRange(0, 4))
                    {
                        case 0:
                            missionVehicle = World.CreateVehicle(VehicleHash.SuperD, new Vector3(-342.7362f, -925.158f, 29.6217f), 70.07263f);
                            break;
                        case 1:
                            missionVehicle = World.CreateVehicle(VehicleHash.SuperD, new Vector3(-336.2545f, -949.007f, 29.62322f), 69.86496f);
                            break;
                        case 2:
                            missionVehicle = World.CreateVehicle(VehicleHash.SuperD, new Vector3(-322.8208f, -945.984f, 29.62314f), -110.5885f);
                            break;
                        case 3:
                            missionVehicle = World.CreateVehicle(VehicleHash.SuperD, new Vector3(-333.5876f, -904.3705f, 29.6184f), 165.3705f);
                            break;
                        default: break;
                    }
                    break;
                case 2:
                    Miscs.ClearArea(ParkingLotLocations[RandomLocation], 75.0f, false, false, false, false);
                    Vehicles.CreateVehForList(SceneCars, Vehicles.RunRandomVehicle(3), new Vector3(7.751333f, -596.4539f, 29.95821f), 71.57613f);
                    Vehicles.CreateVehForList(SceneCars, Vehicles.RunRandomVehicle(3), new Vector3(10.16699f, -589.627f, 29.95776f), 68.76191f);
                    Vehicles.CreateVehForList(SceneCars, Vehicles.RunRandomVehicle(3), new Vector3(15.38603f, -575.4276f, 29.95805f), 70.55278f);
                    Vehicles.CreateVehForList(SceneCars, Vehicles.RunRandomVehicle(3), new Vector3(35.563f, -581.4124f, 29.95825f), -19.80259f);
                    Vehicles.CreateVehForList(SceneCars, Vehicles.RunRandomVehicle(3), new Vector3(39.04597f, -582.8108f, 29.95870f), -18.93234f);
                    Vehicles.CreateVehForList(SceneCars, Vehicles.RunRandomVehicle(3), new Vector3(45.96826f, -585.1585f, 29.95799f), -19.85354f);
                    Vehicles.CreateVehForList(SceneCars, Vehicles.RunRandomVehicle(3), new Vector3(49.63866f, -586.4277f, 29.95859f), 160.9097f);
                    Vehicles.CreateVehForList(SceneCars, Vehicles.RunRandomVehicle(3), new Vector3(56.38412f, -588.8315f, 29.95813f), 159.0231f);
                    Vehicles.CreateVehForList(SceneCars, Vehicles.RunRandomVehicle(3), new Vector3(68.28736f, -577.0823f, 29.95809f), -21.63808f);
                    Vehicles.CreateVehForList(SceneCars, Vehicles.RunRandomVehicle(3), new Vector3(74.07542f, -586.0130f, 29.95848f), 71.44794f);
                    Vehicles.CreateVehForList(SceneCars, Vehicles.RunRandomVehicle(3), new Vector3(71.16724f, -593.2675f, 29.95762f), -108.3425f);
                    Vehicles.CreateVehForList(SceneCars, Vehicles.RunRandomVehicle(3), new Vector3(68.39847f, -600.2756f, 29.95841f), -111.2071f);
                    Vehicles.CreateVehForList(SceneCars, Vehicles.RunRandomVehicle(3), new Vector3(64.64993f, -611.1962f, 30.00845f), -114.7887f);
                    Vehicles.CreateVehForList(SceneCars, Vehicles.RunRandomVehicle(3), new Vector3(52.19071f, -601.3631f, 29.95857f), 160.3259f);
                    Vehicles.CreateVehForList(SceneCars, Vehicles.RunRandomVehicle(3), new Vector3(45.17684f, -599.5924f, 29.95800f), 158.9919f);
                    Vehicles.CreateVehForList(SceneCars, Vehicles.RunRandomVehicle(3), new Vector3(34.97203f, -594.9153f, 29.95854f), 159.1484f);
                    Vehicles.CreateVehForList(SceneCars, Vehicles.RunRandomVehicle(3), new Vector3(27.90664f, -592.7409f, 29.95869f), -19.1823f);
                    Vehicles.CreateVehForList(SceneCars, Vehicles.RunRandomVehicle(3), new Vector3(53.53535f, -641.8282f, 29.96676f), 70.11573f);
                    Vehicles.CreateVehForList(SceneCars, Vehicles.RunRandomVehicle(3), new Vector3(52.05527f, -645.2208f, 29.96000f), -111.0504f);
                    Vehicles.CreateVehForList(SceneCars, Vehicles.RunRandomVehicle(3), new Vector3(49.95089f, -652.2844f, 29.95973f), 71.49788f);
                    Vehicles.CreateVehForList(SceneCars, Vehicles.RunRandomVehicle(3), new Vector3(46.72299f, -659.0806f, 29.95873f), -111.0503f);
                    switch (Maths.GetRandomIntInRange(0, 4))
                    {
                        case 0:
                            missionVehicle = World.CreateVehicle(VehicleHash.SuperD, new Vector3(48.56614f, -655.7574f, 30.17025f), 69.94071f);
                            break;
                        case 1:
                            missionVehicle = World.CreateVehicle(VehicleHash.SuperD, new Vector3(64.47624f, -576.5648f, 30.16649f), 159.0429f);
                            break;
                        case 2:
                            missionVehicle = World.CreateVehicle(VehicleHash.SuperD, new Vector3(13.34023f, -582.5414f, 30.16922f), -111.9499f);
                            break;
                        case 3:
                            missionVehicle = World.CreateVehicle(VehicleHash.SuperD, new Vector3(42.74015f, -583.4387f, 30.17111f), -18.08571f);
                            break;
                        default: break;
                    }
                    break;
                default:
                    break;
            }
            // If no case set missionVehicle, either because RandomLocation is outside 0 to 2 or
            // because creation returned null, creation is retried every frame at one of lot 2's
            // bays. The code below can then assume the car exists.
            while (missionVehicle == null)
            {
                Wait(0);
                missionVehicle = World.CreateVehicle(VehicleHash.SuperD, new Vector3(42.74015f, -583.4387f, 30.17111f), -18.08571f);
            }

            // The mod kit is installed before the paint and plate are written through Mods. All
            // three paint layers are metallic black whatever bay the car ends up in.
            missionVehicle.Mods.InstallModKit();
            missionVehicle.Mods.PrimaryColor = VehicleColor.MetallicBlack;
            missionVehicle.Mods.SecondaryColor = VehicleColor.MetallicBlack;
            missionVehicle.Mods.PearlescentColor = VehicleColor.MetallicBlack;

            // The plate is generated just before being written, so LicensePlate always matches the
            // text on this car.
            RunPlateNumber();

            missionVehicle.Mods.LicensePlate = LicensePlate;
            // The target and every non-null filler are locked for the player. Stage 9 switches the
            // target to CanBeBrokenInto only after the trunk cutscene, so until then the player
            // cannot enter it.
            missionVehicle.LockStatus = VehicleLockStatus.LockedForPlayer;

            foreach (Vehicle v in SceneCars)
            {
                if (v != null)
                {
                    v.LockStatus = VehicleLockStatus.LockedForPlayer;
                }
            }

        }

        /// <summary>
        /// Called on every loop pass of the search in stages 1 and 2. The first call places an area
        /// blip over the lot, 70 by 70 (100 by 100 for lot 2), and blocks until the field is set.
        /// Each later call styles it again: yellow, alpha 150, short-range, off the legend, and
        /// turned by a per-lot angle. The blip is deleted when the car is found.
        /// </summary>
        public void ParkingLotSearchAreaBlipControl()
        {
            if (missionBlip == null)
            {
                switch (RandomLocation)
                {
                    case 0:
                        missionBlip = HudHandler.AddBlipForArea(new Vector3(-820.7186f, -759.761f, 22.09583f), new Vector2(70f, 70f));
                        break;
                    case 1:
                        missionBlip = HudHandler.AddBlipForArea(new Vector3(-332.2791f, -929.2792f, 30.08048f), new Vector2(70f, 70f));
                        break;
                    case 2:
                        missionBlip = HudHandler.AddBlipForArea(new Vector3(38.97466f, -615.4227f, 30.62863f), new Vector2(100f, 100f));
                        break;
                    default: break;
                }
                while (missionBlip == null)
                {
                    Wait(0);
                }
            }
            else
            { 
                // Styling runs on every call after the first. The rotation turns the rectangle by
                // 0, 247.99 or 250.46 degrees for lots 0, 1 and 2.
                missionBlip.Color = BlipColor.Yellow;
                missionBlip.IsHiddenOnLegend = true;
                missionBlip.IsShortRange = true;
                missionBlip.Alpha = 150;
                switch (RandomLocation)
                {
                    case 0:
                        HudHandler.SetBlipRotationWithFloat(missionBlip, 0.0000f);
                        break;
                    case 1:
                        HudHandler.SetBlipRotationWithFloat(missionBlip, 247.9904f);
                        break;
                    case 2:
                        HudHandler.SetBlipRotationWithFloat(missionBlip, 250.4606f);
                        break;
                    default: break;
                }
            }
            
        }

        /// <summary>
        /// Spawns the Yeti near the chosen lot for the stake-out. It makes a relationship group and
        /// waits for it, then creates the ped invisible. It sets his damage, combat, flee, ragdoll
        /// and config options and applies the walking clip set. Finally it fades him in, adds a
        /// flashing minimap-only blip and plays a roar. Stage 6 requests the audio bank first and,
        /// after this returns, sets the Hate relations and hands him the walk-to-car sequence.
        /// </summary>
        public void SpawnYeti()
        {
            OutputArgument outGroup = new OutputArgument();
            Peds.AddRelationshipGroup("rgFM_AiHatePlyrLikeCops", outGroup);
            // The group hash comes back through the output argument. The loop waits until the game
            // reports the group as existing before the ped is assigned to it.
            AiTeam = outGroup.GetResult<Hash>();
            while (!Peds.DoesRelationshipGroupExist(AiTeam))
            {
                Wait(0);
            }
            switch (RandomLocation)
            {
                case 0:
                    Yeti = World.CreatePed(new Model(-1931041674), new Vector3(-828.3674f, -732.3207f, 27.05492f), 181.4607f);
                    break;
                case 1:
                    Yeti = World.CreatePed(new Model(-1931041674), new Vector3(-283.0455f, -939.9634f, 30.21786f), 32.4883f);
                    break;
                case 2:
                    Yeti = World.CreatePed(new Model(-1931041674), new Vector3(-0.6054607f, -616.2764f, 34.72415f), 339.3898f);
                    break;
                default: break;
            }
            // Same fallback as the target car: with no matching case, or a failed creation, the
            // ped is created again every frame at lot 2's spot.
            while (Yeti == null)
            {
                Wait(0);
                Yeti = World.CreatePed(new Model(-1931041674), new Vector3(-0.6054607f, -616.2764f, 34.72415f), 339.3898f);
            }

            // Starts fully transparent. The loop below raises opacity by 5 each frame, so reaching
            // 255 takes 255 / 5 = 51 frames.
            Yeti.Opacity = 0;

            Weapons.GiveWeaponToPed(Yeti, GTA5DEBUG.joaat("GADGET_PARACHUTE"), 0, false, false);
            Peds.SetPedDefaultComponentVariation(Yeti);
            Peds.SetPedHighlyPerceptive(Yeti, true);
            Peds.SetPedCombatAttributes(Yeti, Peds.CombatAttributes.DisableCombatAudio, true);
            Entities.SetEntityOnlyDamagedByPlayer(Yeti, true);
            Entities.SetEntityHealth(Yeti, 1300, 0);
            Weapons.SetPedDropsWeaponsWhenDead(Yeti, false);
            Peds.SetPedMoney(Yeti, 0);
            Peds.SetRagdollBlockingFlags(Yeti, 8339);
            Peds.SetPedRelationshipGroupHash(Yeti, AiTeam);
            Peds.SetPedAsEnemy(Yeti, true);
            Entities.SetEntityOnlyDamagedByPlayer(Yeti, true);
            Peds.SetPedSeeingRange(Yeti, 20.0f);
            Peds.SetPedHearingRange(Yeti, 20.0f);
            Entities.SetEntityMaxHealth(Yeti, 1000);
            Peds.SetPedConfigFlag(Yeti, Peds.PedConfigFlags.DisableShockingEvents, true);
            Peds.SetPedConfigFlag(Yeti, Peds.PedConfigFlags.DisablePanicInVehicle, true);
            Peds.SetPedConfigFlag(Yeti, Peds.PedConfigFlags.DisableHomingMissileLockon, true);
            Peds.SetPedDiesWhenInjured(Yeti, false);
            Peds.SetPedConfigFlag(Yeti, Peds.PedConfigFlags.DisableLockonToRandomPeds, true);
            Peds.SetPedDiesInWater(Yeti, false);
            Peds.SetPedConfigFlag(Yeti, Peds.PedConfigFlags.CowerInsteadOfFlee, true);
            Peds.SetPedConfigFlag(Yeti, Peds.PedConfigFlags.NoCriticalHits, true);
            Peds.SetPedConfigFlag(Yeti, Peds.PedConfigFlags.GetOutBurningVehicle, true);
            Peds.SetPedConfigFlag(Yeti, Peds.PedConfigFlags.DisablePedAvoidance, true);
            Peds.SetPedFleeAttributes(Yeti, Peds.FleeAttributes.DisableNonFlee, true);
            Peds.SetPedCombatAttributes(Yeti, Peds.CombatAttributes.DisableChasingEnemies, true);
            Peds.SetPedTargetLossResponse(Yeti, Peds.CombatTargetLossRespoonseFlags.SearchForTargetInDefensiveAreaFirst);
            Peds.SetPedHelmet(Yeti, false);
            Peds.SetPedSuffersCriticalHits(Yeti, false);
            Audios.StopPedSpeaking(Yeti, true);
            // The clip set has to be loaded before SetPedMovementClipset can use it. The request
            // is removed right after it is applied to the ped.
            Peds.RequestClipSet(YetiClipSet);
            while (!Peds.HasClipSetLoaded(YetiClipSet))
            {
                Wait(0);
            }
            Peds.SetPedMovementClipset(Yeti, YetiClipSet, 0.25f);
            Peds.RemoveClipSet(YetiClipSet);
            Peds.SetPedConfigFlag(Yeti, Peds.PedConfigFlags.NoCriticalHits, true);
            Peds.SetPedMinGroundTimeForStungun(Yeti, 0);
            Audios.DisablePedPainAudio(Yeti, true);
            while (Yeti.Opacity < 255)
            {
                Yeti.Opacity += 5;
                Wait(0);
            }
            // ResetOpacity removes the alpha override once the fade-in has reached full opacity.
            Yeti.ResetOpacity();
            Yeti.AddBlip();
            // The blip made by AddBlip is read back through AttachedBlip. The loop waits until it
            // is there before styling it.
            while (Yeti.AttachedBlip == null)
            {
                Wait(0);
            }
            Yeti.AttachedBlip.Sprite = (BlipSprite)543;
            Yeti.AttachedBlip.Color = (BlipColor)53;
            Yeti.AttachedBlip.Name = "Yeti";
            Yeti.AttachedBlip.Scale = 0.7f;
            Yeti.AttachedBlip.DisplayType = BlipDisplayType.MiniMapOnly;
            Yeti.AttachedBlip.IsShortRange = true;
            Peds.SetPedSeeingRange(Yeti, 20.0f);
            Peds.SetPedHearingRange(Yeti, 20.0f);
            // The blip flashes at a 250 ms interval for 7000 ms, and the minimap flashes once when
            // the Yeti appears.
            HudHandler.SetBlipFlashes(Yeti.AttachedBlip, true);
            HudHandler.SetBlipFlashInterval(Yeti.AttachedBlip, 250);
            HudHandler.SetBlipFlashTimer(Yeti.AttachedBlip, 7000);
            HudHandler.FlashMinimapDisplay();
            // A held sound id is stopped and released before a new one is fetched. The roar then
            // plays from the ped using the Xmas collectables sound set.
            if (YetiSID != -1)
            {
                Audios.StopSound(YetiSID);
                Audios.ReleaseSoundId(YetiSID);
                YetiSID = -1;
            }
            //Play Roar
            if (YetiSID == -1)
            {
                YetiSID = Audios.GetSoundId();
            }
            Audios.PlaySoundFromEntity(YetiSID, "Spawn_Roar", Yeti, "DLC_23_2_Xmas_Collectables_Sounds", false, 0);
        }

        /// <summary>
        /// Per-call Yeti behaviour, run by UpdateStats in stages 6, 7, -7 and 17. While the ped is
        /// alive, it sets reset flags again and mutes pain and speech on every call. When the
        /// player damages him, it plays a damage sound. When the player is hurt, either by the
        /// first weapon check or by an unarmed hit within 1.5 units of the Yeti, it ragdolls and
        /// pushes the player and takes 25 health.
        /// </summary>
        public void YetiController()
        {
            if (Yeti != null)
            {
                if (!Yeti.IsDead)
                {
                    // Ped reset flags only last one frame, so they are set on every call rather
                    // than once at spawn. The numbers are passed as they stand.
                    Peds.SetPedResetFlag(Yeti, 155, true);
                    Peds.SetPedResetFlag(Yeti, 438, true);
                    Peds.SetPedResetFlag(Yeti, 187, true);
                    Peds.SetPedResetFlag(Yeti, 63, true);
                    Audios.DisablePedPainAudio(Yeti, true);
                    Audios.StopPedSpeaking(Yeti, true);
                    Peds.SetPedUsingActionMode(Yeti, false, -1, 0);
                    // Player damage is read from the ped's last-damage record. Clearing the record
                    // afterwards makes one hit play one damage sound, not a sound on every later
                    // call.
                    if (Entities.HasEntityBeenDamagedByEntity(Yeti, Game.Player.Character, false))
                    {
                        if (YetiSID != -1)
                        {
                            Audios.StopSound(YetiSID);
                            Audios.ReleaseSoundId(YetiSID);
                            YetiSID = -1;
                        }
                        //Play Damage
                        if (YetiSID == -1)
                        {
                            YetiSID = Audios.GetSoundId();
                        }
                        Audios.PlaySoundFromEntity(YetiSID, "Damage", Yeti, "DLC_23_2_Xmas_Collectables_Sounds", false, 0);
                        Entities.ClearEntityLastDamageEntity(Yeti);
                    }
                    // The player counts as hit by the Yeti when the first weapon check matches. An
                    // unarmed hit also counts, but only while the two are within 1.5 units in 3D,
                    // measured by GetDistanceBetweenYeti with useZ true.
                    if (Weapons.HasEntityBeenDamagedByWeapon(Game.Player.Character, 0, 1) || (Weapons.HasEntityBeenDamagedByWeapon(Game.Player.Character, GTA5DEBUG.joaat("WEAPON_UNARMED"), 0) 
                        && GetDistanceBetweenYeti(Yeti, Game.Player.Character, true) < 1.5f))
                    {
                        Entities.IsEntityDead(Game.Player.Character, false);
                        // Force 50 is halved to 25 before Maths.FtoV. The direction is the unit
                        // vector from the bone read into origin to the bone read into
                        // handPosition. For example, a hand 0.6 units straight ahead of the origin
                        // bone gives a push straight ahead.
                        float Force = 50f;
                        Vector3 handPosition = Peds.GetPedBoneCoords(Yeti, 57005, 0.0f, 0.0f, 0.0f);
                        Vector3 origin = Peds.GetPedBoneCoords(Yeti, 28252, 0f, 0f, 0f);
                        Vector3 forceV = Vector3.Multiply(UnitVector(handPosition - origin), Maths.FtoV(Force / 2f));

                        OutputArgument outImpulseRelPos = new OutputArgument();
                        // The player's last weapon impact coordinate comes back through an output
                        // argument. It becomes the point where the impulse is applied to the
                        // player.
                        Weapons.GetPedLastWeaponImpactCoord(Game.Player.Character, outImpulseRelPos);

                        // The player is ragdolled for 2000 ms only when not already injured. The
                        // impulse is applied either way.
                        if (!Peds.IsPedInjured(Game.Player.Character))
                        {
                            Peds.SetPedToRagdoll(Game.Player.Character, 0, 2000, 2, false, false, false);
                        }
                        Entities.ApplyForceToEntity(Game.Player.Character, 3, forceV, outImpulseRelPos.GetResult<Vector3>(), 0, false, false, true, false, true);
                        // Clearing the player's last-damage record keeps the checks above from
                        // firing again on the same hit at the next call.
                        Entities.ClearEntityLastDamageEntity(Game.Player.Character);
                        // Health drops by 25 and is clamped at 0. For example, 200 becomes 175,
                        // while 10 would give -15 and is set to 0.
                        int health = Entities.GetEntityHealth(Game.Player.Character);
                        health -= 25;
                        if (health < 0)
                        {
                            health = 0;
                        }
                        Entities.SetEntityHealth(Game.Player.Character, health, 0);
                        if (YetiSID != -1)
                        {
                            Audios.StopSound(YetiSID);
                            Audios.ReleaseSoundId(YetiSID);
                            YetiSID = -1;
                        }
                        //Play Grunt
                        if (YetiSID == -1)
                        {
                            YetiSID = Audios.GetSoundId();
                        }
                        Audios.PlaySoundFromEntity(YetiSID, "Attack_Grunt", Yeti, "DLC_23_2_Xmas_Collectables_Sounds", false, 0);
                    }
                }
            }
        }

        /// <summary>
        /// Distance between two entities, in 3D when useZ is true and on the ground plane
        /// otherwise. Each position is read with the coords flag true while the entity is alive and
        /// false once it is dead, then passed to Miscs.GetDistanceBetweenCoords.
        /// </summary>
        public float GetDistanceBetweenYeti(Entity first, Entity second, bool useZ)
        {
            Vector3 firstPosition;
            if (!Entities.IsEntityDead(first, false))
            {
                firstPosition = Entities.GetEntityCoords(first, true);
            }
            else
            {
                firstPosition = Entities.GetEntityCoords(first, false);
            }
            Vector3 secondPosition;

            if (!Entities.IsEntityDead(second, false))
            {
                secondPosition = Entities.GetEntityCoords(second, true);
            }
            else
            {
                secondPosition = Entities.GetEntityCoords(second, false);
            }
            return Miscs.GetDistanceBetweenCoords(firstPosition.X, firstPosition.Y, firstPosition.Z, secondPosition.X, secondPosition.Y, secondPosition.Z, useZ);
        }

        /// <summary>
        /// Scales a vector to length 1 by multiplying each component by 1 divided by Maths.VMag of
        /// the vector. A zero-length input comes back as the zero vector, so there is no division
        /// by zero. For example, (3, 4, 0) has length 5 and gives (0.6, 0.8, 0).
        /// </summary>
        Vector3 UnitVector(Vector3 vector)
        {
            float length = Maths.VMag(vector);
            if (length != 0f)
            {
                float inverseLength = 1f / length;
                vector = Vector3.Multiply(vector, new Vector3(inverseLength, inverseLength, inverseLength));
            }
            else
            {
                vector.X = 0f;
                vector.Y = 0f;
                vector.Z = 0f;
            }
            return vector;
        }

        /// <summary>
        /// Takes the player into the Yeti's garage. It plays a door-charge animation with an
        /// animated camera at the outside door, fades out, and sets the interior's entity sets. It
        /// then moves the player inside and fades back in. Stages 13, 15 and 16 call it, and the
        /// caller only continues after the fade-in.
        /// </summary>
        public void EnterYetiGarage()
        {
            // Loads the door animation dictionary, and the 50 ms wait comes before anything uses
            // it.
            Tasks.LoadDict("anim@door_trans@hinge_l@");
            Wait(50);
            CutsceneCam = Cameras.CreateCam("DEFAULT_ANIMATED_CAMERA", true);
            while (CutsceneCam == null)
            {
                Wait(0);
            }
            Game.Player.Character.Weapons.Select(WeaponHash.Unarmed);
            HudHandler.HudandRadar(false, false);
            // The player is put at the outside door first. The synchronized scene is built at an
            // offset of (-0.6, 1.0, 0.3) from him, so it lines up with that door.
            Players.SetPlayerPos(-285.423f, 280.937f, 88.88796f, 359.9511f);
            Vector3 pedPosition = Function.Call<Vector3>(Hash.GET_OFFSET_FROM_ENTITY_IN_WORLD_COORDS, Game.Player.Character, -0.6000f, 1.0000f, 0.3f);
            AnimID = Peds.CreateSynchronizedScene(pedPosition, new Vector3(0f, 0f, 360f));
            Tasks.TaskSynchronizedScene(Game.Player.Character, AnimID, "anim@door_trans@hinge_l@", "charge_player1", 1000f, 1000f, 2, 0, 1000f, 0);  
            Cameras.PlaySynchronizedCamAnim(CutsceneCam, AnimID, "charge_cam_left", "anim@door_trans@hinge_l@");
            World.RenderingCamera = CutsceneCam;
            Audios.PlaySoundFromEntity(-1, "Barge_Door_Glass", Game.Player.Character, "dlc_h4_Prep_FC_Sounds", false, 0);
            // Blocks until the scene phase reaches 1.0, that is, until both the player animation
            // and the camera animation have ended.
            while (Peds.GetSynchronizedScenePhase(AnimID) < 1.0f)
            {
                Wait(0);
            }
            if (CutsceneCam != null)
            {
                CutsceneCam.Delete();
                CutsceneCam = null;
            }
            // The camera is deleted, and the HUD and gameplay view are given back behind the black
            // screen.
            Screen.FadeOut(1000);
            Script.Wait(1000);
            HudHandler.HudandRadar(true, true);
            World.RenderingCamera = null;
            // The scene is handed back through TakeOwnershipOfSynchronizedScene and AnimID is
            // zeroed, so MissionCleanup does not do it a second time.
            Peds.TakeOwnershipOfSynchronizedScene(AnimID);
            AnimID = 0;
            // The interior found at (520, -2625, -50) is the one the player is moved into. Stages
            // 15 and 16 compare the player's interior against the same coordinates to tell whether
            // he is inside.
            uint interiorID = Function.Call<uint>(Hash.GET_INTERIOR_AT_COORDS, 520.0f, -2625.0f, (float)-50.0f);
            // Every listed set is switched off first, and then only numbers_01, shell_03 and
            // tint_01 with tint index 0 are switched on. The look no longer depends on what was
            // active before. RefreshInterior applies the change.
            Interiors.DeactivateInteriorEntitySet(interiorID, "entity_set_numbers_01");
            Interiors.DeactivateInteriorEntitySet(interiorID, "entity_set_numbers_02");
            Interiors.DeactivateInteriorEntitySet(interiorID, "entity_set_numbers_03");
            Interiors.DeactivateInteriorEntitySet(interiorID, "entity_set_numbers_04");
            Interiors.DeactivateInteriorEntitySet(interiorID, "entity_set_numbers_05");
            Interiors.DeactivateInteriorEntitySet(interiorID, "entity_set_shell_01");
            Interiors.DeactivateInteriorEntitySet(interiorID, "entity_set_shell_02");
            Interiors.DeactivateInteriorEntitySet(interiorID, "entity_set_shell_03");
            Interiors.DeactivateInteriorEntitySet(interiorID, "entity_set_tint_01");
            Interiors.ActivateInteriorEntitySet(interiorID, "entity_set_numbers_01");
            Interiors.ActivateInteriorEntitySet(interiorID, "entity_set_shell_03");
            Interiors.ActivateInteriorEntitySet(interiorID, "entity_set_tint_01");
            Interiors.SetInteriorEntitySetTintIndex(interiorID, "entity_set_tint_01", 0);
            Interiors.RefreshInterior(interiorID);
            Game.Player.Character.Task.ClearAll();
            // The teleport happens while the screen is black. The 3000 ms wait comes between the
            // interior refresh and the fade-in.
            Players.SetPlayerPos(532.1555f, -2637.703f, -49.99995f, 90.33496f);
            Wait(3000);
            Screen.FadeIn(1000);
        }

        /// <summary>
        /// Fades out, clears the player's tasks and moves him just outside the garage door at
        /// heading about 184, against about 0 when entering. It then waits 3000 ms and fades in.
        /// Stage 17 uses it when the player reaches the exit marker inside.
        /// </summary>
        public void ExitYetiGarage()
        {
            Screen.FadeOut(1000);
            Script.Wait(1000);
            Game.Player.Character.Task.ClearAll();
            Players.SetPlayerPos(-285.5451f, 280.0429f, 88.88877f, 183.6982f);
            Wait(3000);
            Screen.FadeIn(1000);
        }

        /// <summary>
        /// Second Yeti encounter, inside the garage. The ped setup matches SpawnYeti, with these
        /// differences: it requests the audio bank itself, spawns him at one fixed spot, uses
        /// 200-unit seeing and hearing ranges, adds a blip that does not flash, and ends by
        /// ordering him to fight the player. Stage 16 calls it after the gear is picked up.
        /// UpdateStats and stage 17 then deal with his death or release.
        /// </summary>
        public void SpawnYeti2()
        {
            Audios.RequestScriptAudioBank("DLC_23_2/DLC_23_2_Freemode_1", false, -1);
            Wait(500);
            OutputArgument outGroup = new OutputArgument();
            Peds.AddRelationshipGroup("rgFM_AiHatePlyrLikeCops", outGroup);
            AiTeam = outGroup.GetResult<Hash>();
            while (!Peds.DoesRelationshipGroupExist(AiTeam))
            {
                Wait(0);
            }
            // This spot is about 2.3 units from the exit marker stage 17 places, so he stands by
            // the way out.
            Yeti = World.CreatePed(new Model(-1931041674), new Vector3(529.5909f, -2637.233f, -49.99987f), 91.73695f);
            while (Yeti == null)
            {
                Wait(0);
                Yeti = World.CreatePed(new Model(-1931041674), new Vector3(529.5909f, -2637.233f, -49.99987f), 91.73695f);
            }

            Yeti.Opacity = 0;

            Weapons.GiveWeaponToPed(Yeti, GTA5DEBUG.joaat("GADGET_PARACHUTE"), 0, false, false);
            Peds.SetPedDefaultComponentVariation(Yeti);
            Peds.SetPedHighlyPerceptive(Yeti, true);
            Peds.SetPedCombatAttributes(Yeti, Peds.CombatAttributes.DisableCombatAudio, true);
            Entities.SetEntityOnlyDamagedByPlayer(Yeti, true);
            Entities.SetEntityHealth(Yeti, 1300, 0);
            Weapons.SetPedDropsWeaponsWhenDead(Yeti, false);
            Peds.SetPedMoney(Yeti, 0);
            Peds.SetRagdollBlockingFlags(Yeti, 8339);
            Peds.SetPedRelationshipGroupHash(Yeti, AiTeam);
            Peds.SetPedAsEnemy(Yeti, true);
            Entities.SetEntityOnlyDamagedByPlayer(Yeti, true);
            Peds.SetPedSeeingRange(Yeti, 200.0f);
            Peds.SetPedHearingRange(Yeti, 200.0f);
            Entities.SetEntityMaxHealth(Yeti, 1000);
            Peds.SetPedConfigFlag(Yeti, Peds.PedConfigFlags.DisableShockingEvents, true);
            Peds.SetPedConfigFlag(Yeti, Peds.PedConfigFlags.DisablePanicInVehicle, true);
            Peds.SetPedConfigFlag(Yeti, Peds.PedConfigFlags.DisableHomingMissileLockon, true);
            Peds.SetPedDiesWhenInjured(Yeti, false);
            Peds.SetPedConfigFlag(Yeti, Peds.PedConfigFlags.DisableLockonToRandomPeds, true);
            Peds.SetPedDiesInWater(Yeti, false);
            Peds.SetPedConfigFlag(Yeti, Peds.PedConfigFlags.CowerInsteadOfFlee, true);
            Peds.SetPedConfigFlag(Yeti, Peds.PedConfigFlags.NoCriticalHits, true);
            Peds.SetPedConfigFlag(Yeti, Peds.PedConfigFlags.GetOutBurningVehicle, true);
            Peds.SetPedConfigFlag(Yeti, Peds.PedConfigFlags.DisablePedAvoidance, true);
            Peds.SetPedFleeAttributes(Yeti, Peds.FleeAttributes.DisableNonFlee, true);
            Peds.SetPedCombatAttributes(Yeti, Peds.CombatAttributes.DisableChasingEnemies, true);
            Peds.SetPedTargetLossResponse(Yeti, Peds.CombatTargetLossRespoonseFlags.SearchForTargetInDefensiveAreaFirst);
            Peds.SetPedHelmet(Yeti, false);
            Peds.SetPedSuffersCriticalHits(Yeti, false);
            Audios.StopPedSpeaking(Yeti, true);
            Peds.RequestClipSet(YetiClipSet);
            while (!Peds.HasClipSetLoaded(YetiClipSet))
            {
                Wait(0);
            }
            Peds.SetPedMovementClipset(Yeti, YetiClipSet, 0.25f);
            Peds.RemoveClipSet(YetiClipSet);
            Peds.SetPedConfigFlag(Yeti, Peds.PedConfigFlags.NoCriticalHits, true);
            Peds.SetPedMinGroundTimeForStungun(Yeti, 0);
            Audios.DisablePedPainAudio(Yeti, true);
            while (Yeti.Opacity < 255)
            {
                Yeti.Opacity += 5;
                Wait(0);
            }
            Yeti.ResetOpacity();
            Yeti.AddBlip();
            while (Yeti.AttachedBlip == null)
            {
                Wait(0);
            }
            Yeti.AttachedBlip.Sprite = (BlipSprite)543;
            Yeti.AttachedBlip.Color = (BlipColor)53;
            Yeti.AttachedBlip.Name = "Yeti";
            Yeti.AttachedBlip.Scale = 0.7f;
            Yeti.AttachedBlip.DisplayType = BlipDisplayType.MiniMapOnly;
            Yeti.AttachedBlip.IsShortRange = true;
            if (YetiSID != -1)
            {
                Audios.StopSound(YetiSID);
                Audios.ReleaseSoundId(YetiSID);
                YetiSID = -1;
            }
            //Play Roar
            if (YetiSID == -1)
            {
                YetiSID = Audios.GetSoundId();
            }
            Audios.PlaySoundFromEntity(YetiSID, "Spawn_Roar", Yeti, "DLC_23_2_Xmas_Collectables_Sounds", false, 0);
            // Combat starts at once through FightAgainst, with no sight check first as in stage 6.
            Yeti.Task.FightAgainst(Game.Player.Character);
        }

        /* ************************************************************
                    Overrides
        ************************************************************** */
        public override void StartMission()
        {
            // Nothing is added on start. All setup happens in stage 0 of UpdateMission.
            base.StartMission();
        }

        /// <summary>
        /// Advances the stage machine one step per call. Each case either checks a condition and
        /// returns, or runs a blocking sequence of fades, voice lines, animations and timers built
        /// on Wait, then sets the next MissionCase and breaks. Because of the blocking cases, a
        /// single call can last several seconds.
        /// </summary>
        public override void UpdateMission()
        {
            base.UpdateMission();
            switch (MissionCase)
            {
                // Stage 0 runs once. Behind a fade it leaves the heist table, clears the wanted
                // level and turns off wanted and flight music, gang hassle and normal respawn, all
                // of which MissionCleanup turns back on. It then puts the player outside the Gooch
                // garage walking forward, shows the intro shard and plays the first voice line.
                case 0:
                    Screen.FadeOut(1000);
                    HeistTableScaleform.DrawTableTimed(1000);
                    HeistTable.ExitTable();
                    Game.Player.WantedLevel = 0;
                    // MaxWantedLevel is a base field that UpdateStats passes to the game on each
                    // call. Setting it to 0 here keeps the player unwanted until MissionCleanup
                    // sets 5 again.
                    MaxWantedLevel = 0;
                    Audio.SetAudioFlag(AudioFlags.WantedMusicDisabled, true);
                    Audio.SetAudioFlag(AudioFlags.DisableFlightMusic, true);
                    GangHassle(false);
                    Respawn.SetRespawnStat(false);
                    Audios.PlaySoundFrontend(-1, "Garage_Door_Close", "GTAO_Script_Doors_Faded_Screen_Sounds", true);
                    Audios.TRIGGER_MUSIC_EVENT("CH_IDLE_START");
                    Audios.TRIGGER_MUSIC_EVENT("MPSUM2_EXEC_MED_INTENSITY");
                    Wait(5000);
                    Peds.GetPedDuffelBagOff(Game.Player.Character);
                    Players.SetPlayerPos(-1286.606f, -793.6342f, 16.59347f, 128.8591f);
                    Players.ResetPlayerInputGait();
                    // Forward input is simulated for 2000 ms and the motion state is forced, so
                    // the player comes out of the fade already walking.
                    Players.SimulatePlayerInputGait(1.0f, 2000, 0f, true, false);
                    Peds.ForcePedMotionState(Game.Player.Character, (Peds.MotionStates)(unchecked((int)0xD827C3DB)), false, 0, false);
                    Screen.FadeIn(1000);
                    Wait(1000);
                    // The shard is shown and the reference dropped straight away. MissionCleanup
                    // only cleans a shard that is still held in the field.
                    missionShard = new MissionShard(false);
                    missionShard.Shard_In("HEIST PREP", "Rappeling Equipment", 0, 0.3f);
                    missionShard = null;
                    // Every voice line uses the same pattern: start playback, yield a frame at a
                    // time until Finished, then Stop and clear the field. The path is relative to
                    // the process's current directory.
                    missionAudio = new SoundPlayerEx(@"./scripts/TGGAssets/Voicelines/HeistMission101/HM101_01.wav");
                    missionAudio.PlayAsync();
                    while (!missionAudio.Finished)
                    {
                        Wait(0);
                    }
                    if (missionAudio != null)
                    {
                        missionAudio.Stop();
                        missionAudio = null;
                    }
                    MissionCase = 1;
                    break;
                // Stage 1 puts a blip on the lot centre. Within 150 units it removes the blip,
                // spawns the lot and plays the first lot voice line, keeping the search blip up
                // during the line. Finding the car during the line jumps straight to stage 3.
                // Otherwise, when the line ends, the plate is shown in a notification and stage 2
                // continues the search.
                case 1:
                    if (this.missionBlip == null)
                    {
                        missionBlip = HudHandler.CreateMissionBlip(ParkingLotLocations[RandomLocation], BlipSprite.Standard, BlipColor.Yellow);
                    }
                    else
                    {
                        HudHandler.ShowSubtitle("Go to the ~y~Parking Lot.~w~", 2500, true);
                        if (Game.Player.Character.Position.DistanceTo(this.missionBlip.Position) < 150.0f)
                        {
                            // endOfLoop carries an early find out of the while loop. The inner
                            // break only leaves that loop, and the check after it is what skips
                            // the notification and keeps MissionCase at 3.
                            bool endOfLoop = false;
                            this.missionBlip.Delete();
                            this.missionBlip = null;
                            HudHandler.CLEAR_GPS_ROUTE();
                            SpawnParkingLot();
                            missionAudio = new SoundPlayerEx(@"./scripts/TGGAssets/Voicelines/HeistMission101/HM101_02_01.wav");
                            missionAudio.PlayAsync();
                            while (!missionAudio.Finished)
                            {
                                ParkingLotSearchAreaBlipControl();
                                if (missionVehicle != null)
                                {
                                    // Coming within 5 units of the car counts as finding it, the
                                    // same distance stage 2 uses.
                                    if (Game.Player.Character.Position.DistanceTo(missionVehicle.Position) < 5.0f)
                                    {
                                        endOfLoop = true;
                                        if (missionBlip != null)
                                        {
                                            missionBlip.Delete();
                                            missionBlip = null;
                                            HudHandler.CLEAR_GPS_ROUTE();
                                        }
                                        // The target car gets its own flashing blue blip, shown
                                        // through stage 10 and deleted with the car.
                                        missionVehicle.AddBlip();
                                        while (missionVehicle.AttachedBlip == null)
                                        {
                                            Wait(0);
                                        }
                                        missionVehicle.AttachedBlip.Sprite = (BlipSprite)812;
                                        missionVehicle.AttachedBlip.Color = BlipColor.Blue;
                                        missionVehicle.AttachedBlip.Name = "Yeti's Car";
                                        HudHandler.SetBlipFlashes(missionVehicle.AttachedBlip, true);
                                        HudHandler.SetBlipFlashInterval(missionVehicle.AttachedBlip, 250);
                                        HudHandler.SetBlipFlashTimer(missionVehicle.AttachedBlip, 4000);
                                        HudHandler.FlashMinimapDisplay();
                                        // The lot line still playing is stopped before the
                                        // follow-up line starts, so the two never overlap.
                                        if (missionAudio != null)
                                        {
                                            missionAudio.Stop();
                                            missionAudio = null;
                                        }
                                        missionAudio = new SoundPlayerEx(@"./scripts/TGGAssets/Voicelines/HeistMission101/HM101_02_02.wav");
                                        missionAudio.PlayAsync();
                                        while (!missionAudio.Finished)
                                        {
                                            Wait(0);
                                        }
                                        if (missionAudio != null)
                                        {
                                            missionAudio.Stop();
                                            missionAudio = null;
                                        }
                                        Audios.TRIGGER_MUSIC_EVENT("CH_MED_INTENSITY");
                                        MissionCase = 3;
                                        break;
                                    }
                                }
                                Wait(0);
                            }
                            if (endOfLoop)
                            {
                                break;
                            }
                            if (missionAudio != null)
                            {
                                missionAudio.Stop();
                                missionAudio = null;
                            }
                            // The plate shown here is the same LicensePlate text written onto the
                            // target car in SpawnParkingLot.
                            HudHandler.ShowNotificationLong("License: " + LicensePlate,
                                "", "", "char_gooch", "char_gooch", "The Gooch", "", false);

                            Audios.TRIGGER_MUSIC_EVENT("CH_SUSPENSE");
                            MissionCase = 2;
                        }
                    }
                    break;
                // Stage 2 keeps the search blip styled on each call until the player is within 5
                // units of the car, then swaps it for the car's own blip. missionBlip is never
                // null at the Delete call, because ParkingLotSearchAreaBlipControl runs first and
                // blocks until it exists.
                case 2:
                    HudHandler.ShowSubtitle("Find the ~y~Yeti's Car.~w~", 2500, true);
                    ParkingLotSearchAreaBlipControl();
                    if (missionVehicle != null)
                    {
                        if (Game.Player.Character.Position.DistanceTo(missionVehicle.Position) < 5.0f)
                        {
                            missionBlip.Delete();
                            missionBlip = null;
                            HudHandler.CLEAR_GPS_ROUTE();
                            missionVehicle.AddBlip();
                            while (missionVehicle.AttachedBlip == null)
                            {
                                Wait(0);
                            }
                            missionVehicle.AttachedBlip.Sprite = (BlipSprite)812;
                            missionVehicle.AttachedBlip.Color = BlipColor.Blue;
                            missionVehicle.AttachedBlip.Name = "Yeti's Car";
                            HudHandler.SetBlipFlashes(missionVehicle.AttachedBlip, true);
                            HudHandler.SetBlipFlashInterval(missionVehicle.AttachedBlip, 250);
                            HudHandler.SetBlipFlashTimer(missionVehicle.AttachedBlip, 4000);
                            HudHandler.FlashMinimapDisplay();
                            Audios.TRIGGER_MUSIC_EVENT("CH_MED_INTENSITY");
                            MissionCase = 3;
                        }
                    }
                    break;
                // Stage 3 marks a point at offset (0, 3, -0.5) from the car: 3 units along its
                // forward axis and half a unit down, in front of the hood that stage 4 opens.
                // Within 1.5 units of it, the context key starts stage 4.
                case 3:
                    if (missionBlip == null)
                    {
                        missionBlip = HudHandler.CreateMissionBlip(missionVehicle.GetOffsetPosition(new Vector3(0f, 3f, -0.5f)), 
                            BlipSprite.Standard, BlipColor.Yellow);
                        missionBlip.Scale = 0.7f;
                        HudHandler.CLEAR_GPS_ROUTE();
                    }
                    else
                    {
                        HudHandler.ShowSubtitle("Sabotage the ~y~Yeti's Car.~w~", 2500, true);
                        HudHandler.DrawMissionMarker(missionVehicle.GetOffsetPosition(new Vector3(0f, 3f, -0.5f)),
                            10f, new Vector3(0.8f, 0.8f, 0.2f), System.Drawing.Color.Yellow);
                        if (Game.Player.Character.Position.DistanceTo(missionVehicle.GetOffsetPosition(new Vector3(0f, 3f, -0.5f))) < 1.5f)
                        {
                            HudHandler.DisplayHelpTextFrame("Press ~INPUT_CONTEXT~ to sabotage the engine.");
                            if (Game.IsControlJustPressed(Control.Context))
                            {
                                missionBlip.Delete();
                                missionBlip = null;
                                HudHandler.CLEAR_GPS_ROUTE();
                                HudHandler.ClearHelp(true);
                                MissionCase = 4;
                            }
                        }
                    }
                    break;
                // Stage 4 is the blocking sabotage sequence. The player is set in front of the car
                // facing it and the hood is opened. An oil cable prop is animated together with
                // the player in a synchronized scene. Then the prop, cameras and scene are removed
                // and control is given back.
                case 4:
                {
                    Tasks.LoadDict("anim_heist@hs4f@ig14_open_car_trunk@male@");
                    Tasks.LoadDict("anim@scripted@cbr5@ig2_sabotage_engine@driverside@male@");
                    Wait(50);
                    // Stealth and action mode are turned off and the player is made unarmed, so
                    // the scripted animations start from a plain pose.
                    Peds.SetPedStealthMovement(Game.Player.Character, false, "DEFAULT_ACTION");
                    Peds.SetPedUsingActionMode(Game.Player.Character, false, -1, "DEFAULT_ACTION");
                    Game.Player.Character.Weapons.Select(WeaponHash.Unarmed);
                    HudHandler.HudandRadar(false, false);
                    // Control is taken away with this flag for the sequence and given back with
                    // the same flag at the end of the stage.
                    Players.SetPlayerControl(false, (Players.PlayerControlFlags)(1 << 8));
                    Game.Player.Character.Task.ClearAllImmediately();
                    // The player stands 3.2 units in front of the car, at the ground height of
                    // that spot. His heading is the car's heading minus 180, so he faces the car.
                    Players.SetPlayerPos(missionVehicle.GetOffsetPosition(new Vector3(0f, 3.2f, 0.1f)).X,
                        missionVehicle.GetOffsetPosition(new Vector3(0f, 3.2f, 0f)).Y, World.GetGroundHeight(new Vector2(missionVehicle.GetOffsetPosition(new Vector3(0f, 3.2f, 0.1f)).X,
                        missionVehicle.GetOffsetPosition(new Vector3(0f, 3.2f, 0f)).Y)), missionVehicle.Heading - 180f);
                    Tasks.TaskPlayAnimAdvanced(Game.Player.Character, "anim_heist@hs4f@ig14_open_car_trunk@male@",
                        "open_trunk_stealth", missionVehicle.GetOffsetPosition(new Vector3(0f, 3.2f, 0f)), 
                        new Vector3(0f, 0f, missionVehicle.Heading - 180f), -1f, 8f, -1, Tasks.AnimFlags.WaitForFireEventBeforeBlending,
                        -1f, 2, Tasks.IkControlFlags.None);
                    // Two cutscene cameras are attached to the car and aimed at the player.
                    // SetCamActiveWithInterp blends from the first to the second over 5000 ms, and
                    // RenderScriptCams switches to them with a 1000 ms ease.
                    CutsceneCam = Cameras.CreateCutsceneCam();
                    Cameras.SetCutsceneCamAttach(CutsceneCam, missionVehicle, Game.Player.Character, new Vector3(-1.5f, 2.3f, 0.4f), new Vector3(0f, 0f, 0f), true, true, 30f, 0, 0.5f);
                    CutsceneCam2 = Cameras.CreateCutsceneCam();
                    Cameras.SetCutsceneCamAttach(CutsceneCam2, missionVehicle, Game.Player.Character, new Vector3(-1.5f, 2.5f, 0.4f), new Vector3(0f, 0f, 0f), true, true, 32f, 0, 0.5f);
                    Cameras.SetCamActiveWithInterp(CutsceneCam2, CutsceneCam, 5000, Cameras.CamGraphType.Slow, Cameras.CamGraphType.Slow);
                    Cameras.RenderScriptCams(true, false, 1000, true, false, 0);
                    // Fixed 3000 ms of game time for the first animation before the hood opens.
                    int gameTime3 = Game.GameTime + 3000;
                    while (Game.GameTime < gameTime3)
                    {
                        Wait(0);
                    }
                    missionVehicle.Doors[VehicleDoorIndex.Hood].Open(false, false);
                    // The audio bank is released and requested again before the scene, with a 1500
                    // ms wait. It is released after the scene and again in MissionCleanup.
                    Function.Call(Hash.RELEASE_NAMED_SCRIPT_AUDIO_BANK, "DLC_23_2/DLC_23_2_XM4_CBR5");
                    Function.Call(Hash.REQUEST_SCRIPT_AUDIO_BANK, "DLC_23_2/DLC_23_2_XM4_CBR5", false, -1);
                    Wait(1500);
                    // The cable prop spawns at the car with collision off and its position frozen,
                    // so only the synchronized scene moves it.
                    Prop Rope = World.CreateProp(GTA5DEBUG.RequestModel("m23_2_prop_m32_oilcable_01a"), missionVehicle.Position, false, false);
                    Rope.IsCollisionEnabled = false;
                    Rope.IsPositionFrozen = true;
                    // The scene origin is at offset (0, -1.5, 0.5) from the car, with the car's
                    // rotation. The player and cable animations share this origin and so stay
                    // aligned.
                    this.AnimID = Peds.CreateSynchronizedScene(missionVehicle.GetOffsetPosition(new Vector3(0f, -1.5f, 0.5f)), missionVehicle.Rotation);
                    Tasks.TaskSynchronizedScene(Game.Player.Character, AnimID, "anim@scripted@cbr5@ig2_sabotage_engine@driverside@male@", 
                        "action", -1f, 8f, 0, 0, 1000f, 0);
                    Entities.PlaySynchronizedEntityAnim(Rope, AnimID, "action_oilcable", "anim@scripted@cbr5@ig2_sabotage_engine@driverside@male@", -1f, 8f, 0, 1000f);
                    
                    // Both cameras are aimed again, closer in, for the engine work, and the same
                    // 5000 ms blend starts over.
                    Cameras.SetCutsceneCamAttach(CutsceneCam, missionVehicle, Game.Player.Character, new Vector3(0.5f, 2.5f, 0.8f), new Vector3(0f, 0f, 0.5f), true, true, 30f, 0, 0.5f);
                    Cameras.SetCutsceneCamAttach(CutsceneCam2, missionVehicle, Game.Player.Character, new Vector3(0.8f, 1.8f, 0.8f), new Vector3(0f, 0f, 0.4f), true, true, 29f, 0, 0.5f);
                    Cameras.SetCamActiveWithInterp(CutsceneCam2, CutsceneCam, 5000, Cameras.CamGraphType.Slow, Cameras.CamGraphType.Slow);
                    Cameras.RenderScriptCams(true, false, 1000, true, false, 0);
                    // Blocks until the sabotage scene's phase reaches 1.0.
                    while (Peds.GetSynchronizedScenePhase(AnimID) < 1.0f)
                    {
                        Wait(0);
                    }
                    Rope.Delete();
                    Function.Call(Hash.RELEASE_NAMED_SCRIPT_AUDIO_BANK, "DLC_23_2/DLC_23_2_XM4_CBR5");
                    missionVehicle.Doors[VehicleDoorIndex.Hood].Close(false);
                    if (CutsceneCam != null)
                    {
                        CutsceneCam.Delete();
                        CutsceneCam = null;
                    }
                    if (CutsceneCam2 != null)
                    {
                        CutsceneCam2.Delete();
                        CutsceneCam2 = null;
                    }
                    // The scene is handed back and AnimID zeroed so MissionCleanup skips it. Then
                    // RenderScriptCams(false, ...) and ResetGamplayCam give the view back to the
                    // gameplay camera.
                    Peds.TakeOwnershipOfSynchronizedScene(AnimID);
                    AnimID = 0;
                    Game.Player.Character.Task.ClearAll();
                    HudHandler.HudandRadar(true, true);
                    Players.SetPlayerControl(true, (Players.PlayerControlFlags)(1 << 8));
                    Cameras.RenderScriptCams(false, false, 1000, true, false, 0);
                    Cameras.ResetGamplayCam();
                    MissionCase = 5;
                    break;
                }
                // Stage 5 leads the player to the lot's stake-out point, and within 3 units the
                // stake-out begins.
                case 5:
                    if (missionBlip == null)
                    {
                        missionBlip = HudHandler.CreateMissionBlip(StakeOutLocations[RandomLocation], BlipSprite.Standard, BlipColor.Yellow);
                        missionBlip.Scale = 0.8f;
                        HudHandler.CLEAR_GPS_ROUTE();
                    }
                    else
                    {
                        HudHandler.ShowSubtitle("Go to the ~y~Stake Out Spot.~w~", 2500, true);
                        if (Game.Player.Character.Position.DistanceTo(missionBlip.Position) < 3.0f)
                        {
                            missionBlip.Delete();
                            missionBlip = null;
                            HudHandler.CLEAR_GPS_ROUTE();
                            Audios.TRIGGER_MUSIC_EVENT("CH_SUSPENSE");
                            MissionCase = 6;
                        }
                    }
                    break;
                // Stage 6 blocks for a random 10 to 20 s, then spawns the Yeti and sends him to
                // his car. While he is more than 25 units from the car, seeing the player in front
                // of him or being damaged by the player starts the fight, plays the warning line
                // and moves to stage 7. If he gets within 25 units first, stage -7 keeps watching
                // for the same trigger.
                case 6:
                {
                    bool endOfLoop2 = false;
                    // The deadline is GameTime plus 10000 to 20000 ms. For example, GameTime 50000
                    // and a roll of 14000 wait until 64000.
                    int gameTime2 = Game.GameTime + Maths.GetRandomIntInRange(10000, 20000);
                    while (Game.GameTime < gameTime2)
                    {
                        HudHandler.ShowSubtitle("Wait for the ~b~Yeti~w~ to come out.", 2500, true);
                        Wait(0);
                    }
                    // The audio bank is requested 500 ms before SpawnYeti plays the roar.
                    Audios.RequestScriptAudioBank("DLC_23_2/DLC_23_2_Freemode_1", false, -1);
                    Wait(500);
                    SpawnYeti();
                    // Hate is set in both directions between the Yeti's group and the player's
                    // group.
                    Peds.SetRelationshipBetweenGroups(Peds.RelationshipTypes.Hate, AiTeam, playersTeam);
                    Peds.SetRelationshipBetweenGroups(Peds.RelationshipTypes.Hate, playersTeam, AiTeam);
                    // The sequence has three steps. He walks to the point 3.2 units in front of
                    // the car, the spot where the player stood during the sabotage. He turns to
                    // the car for 2000 ms, then looks at a point 2 units in front of it. The
                    // sequence is closed before use and disposed once handed to him.
                    TaskSequence sequence = new TaskSequence();
                    sequence.AddTask.GoTo(missionVehicle.GetOffsetPosition(new Vector3(0f, 3.2f, 0.1f)));
                    sequence.AddTask.TurnTo(missionVehicle, 2000);
                    sequence.AddTask.LookAt(missionVehicle.GetOffsetPosition(new Vector3(0f, 2f, 0.1f)));
                    sequence.Close();
                    Yeti.Task.PerformSequence(sequence);
                    sequence.Dispose();
                    Audios.TRIGGER_MUSIC_EVENT("CH_MED_INTENSITY");
                    while (Yeti.Position.DistanceTo(missionVehicle.Position) > 25.0f)
                    {
                        // The clear line-of-sight check only counts the player when he is in front
                        // of the Yeti, so staying behind him or out of sight keeps the stake-out
                        // going.
                        if (Entities.HasEntityClearLosToEntityInFront(Yeti, Game.Player.Character) ||
                            Entities.HasEntityBeenDamagedByEntity(Yeti, Game.Player.Character, true))
                        {
                            endOfLoop2 = true;
                            Yeti.Task.FightAgainst(Game.Player.Character);
                            missionAudio = new SoundPlayerEx(@"./scripts/TGGAssets/Voicelines/HeistMission101/HM101_03.wav");
                            missionAudio.PlayAsync();
                            while (!missionAudio.Finished)
                            {
                                Wait(0);
                            }
                            if (missionAudio != null)
                            {
                                missionAudio.Stop();
                                missionAudio = null;
                            }
                            Audios.TRIGGER_MUSIC_EVENT("CH_VEHICLE_ACTION");
                            MissionCase = 7;
                            break;
                        }
                        HudHandler.ShowSubtitle("Wait for the ~b~Yeti~w~ to check his car.", 2500, true);
                        Wait(0);
                    }
                    if (endOfLoop2)
                    {
                        break;
                    }
                    Audios.TRIGGER_MUSIC_EVENT("CH_VEHICLE_ACTION");
                    MissionCase = -7;
                    break;
                }
                // Stage -7 is only reached when the Yeti got within 25 units of the car unseen. On
                // each call it checks the same sight-or-damage trigger, and when it is met it
                // starts the fight and plays the warning line before stage 7. The music cue was
                // already sent at the end of stage 6.
                case -7:
                    HudHandler.ShowSubtitle("Knock that ~b~Yeti~w~ bitch out.", 2500, true);
                    if (Entities.HasEntityClearLosToEntityInFront(Yeti, Game.Player.Character) ||
                            Entities.HasEntityBeenDamagedByEntity(Yeti, Game.Player.Character, true))
                    {
                        Yeti.Task.FightAgainst(Game.Player.Character);
                        missionAudio = new SoundPlayerEx(@"./scripts/TGGAssets/Voicelines/HeistMission101/HM101_03.wav");
                        missionAudio.PlayAsync();
                        while (!missionAudio.Finished)
                        {
                            Wait(0);
                        }
                        if (missionAudio != null)
                        {
                            missionAudio.Stop();
                            missionAudio = null;
                        }
                        MissionCase = 7;
                        break;
                    }
                    else
                    {
                        break;
                    }
                // Stage 7 waits until the Yeti is dead. It then plays the damage sound, removes
                // his relationship group and turns his blip blue and flashing. After 2000 ms it
                // releases the sound and the audio bank and plays the next voice line before stage
                // 8.
                case 7:
                    HudHandler.ShowSubtitle("Knock that ~b~Yeti~w~ bitch out.", 2500, true);
                    if (Entities.IsEntityDead(Yeti, false))
                    {
                        if (YetiSID != -1)
                        {
                            Audios.StopSound(YetiSID);
                            Audios.ReleaseSoundId(YetiSID);
                            YetiSID = -1;
                        }
                        //Play Damage
                        if (YetiSID == -1)
                        {
                            YetiSID = Audios.GetSoundId();
                        }
                        Audios.PlaySoundFromEntity(YetiSID, "Damage", Yeti, "DLC_23_2_Xmas_Collectables_Sounds", false, 0);
                        // The group is removed only while it still exists. MissionCleanup makes
                        // the same check, so the group is never removed twice.
                        if (Peds.DoesRelationshipGroupExist(AiTeam))
                        {
                            Peds.RemoveRelationshipGroup(AiTeam);
                        }
                        if (Yeti.AttachedBlip != null)
                        {
                            Yeti.AttachedBlip.Color = BlipColor.Blue;
                            HudHandler.SetBlipFlashes(Yeti.AttachedBlip, true);
                            HudHandler.SetBlipFlashInterval(Yeti.AttachedBlip, 250);
                            HudHandler.SetBlipFlashTimer(Yeti.AttachedBlip, 4000);
                        }
                        // The 2000 ms pause lets the damage sound play before its id is stopped
                        // and released.
                        Wait(2000);
                        if (YetiSID != -1)
                        {
                            Audios.StopSound(YetiSID);
                            Audios.ReleaseSoundId(YetiSID);
                            YetiSID = -1;
                        }
                        Audios.ReleaseNamedScriptAudioBank("DLC_23_2/DLC_23_2_Freemode_1");
                        missionAudio = new SoundPlayerEx(@"./scripts/TGGAssets/Voicelines/HeistMission101/HM101_04.wav");
                        missionAudio.PlayAsync();
                        while (!missionAudio.Finished)
                        {
                            Wait(0);
                        }
                        if (missionAudio != null)
                        {
                            missionAudio.Stop();
                            missionAudio = null;
                        }
                        Audios.TRIGGER_MUSIC_EVENT("CH_MED_INTENSITY");
                        MissionCase = 8;
                    }
                    else
                    {
                        break;
                    }
                    break;
                // Stage 8 lets the player pick up the downed Yeti. Within 1.5 units a prompt
                // shows, and the context key fades out, deletes his blip and resurrects the ped
                // before stage 9 registers him in the trunk cutscene.
                case 8:
                    HudHandler.ShowSubtitle("Put the ~b~Yeti~w~ in the trunk of his car.", 2500, true);
                    if (Game.Player.Character.Position.DistanceTo(Yeti.Position) < 1.5f)
                    {
                        HudHandler.DisplayHelpTextFrame("Press ~INPUT_CONTEXT~ to pick up the Yeti's Bitch Ass.");
                        if (Game.IsControlJustPressed(Control.Context))
                        {
                            HudHandler.ClearHelp(true);
                            Screen.FadeOut(1000);
                            Wait(1000);
                            if (Yeti.AttachedBlip != null)
                            {
                                Yeti.AttachedBlip.Delete();
                            }
                            Yeti.Resurrect();
                            MissionCase = 9;
                        }
                    }
                    break;
                // Stage 9 plays the trunk cutscene at the lot's stored origin and rotation, with
                // the player, the Yeti and the target car under the cutscene's own handle names.
                // The screen stays black until the cutscene reports it is playing. Afterwards the
                // Yeti is deleted, the trunk closed and the car unlocked for the drive.
                case 9:
                    missionCutscene = new CutsceneCreation(@"fix_trk_mcs2", 
                        new Vector3(YetiTrunkCutscenePositions[RandomLocation].X, 
                        YetiTrunkCutscenePositions[RandomLocation].Y, YetiTrunkCutscenePositions[RandomLocation].Z),
                        new Vector3(YetiTrunkCutsceneRotations[RandomLocation].X, 
                        YetiTrunkCutsceneRotations[RandomLocation].Y, YetiTrunkCutsceneRotations[RandomLocation].Z), true);
                    // All three entities are registered before StartCutscene, so the cutscene uses
                    // them in place of its own.
                    missionCutscene.AddRegisterEntityToList(Game.Player.Character, "MP_1", Cutscenes.CutsceneUsage.SetCutsceneEntity,
                        0, Cutscenes.CutsceneEntityOptionFlag.DisableMovementAndCollisionOnCreation);
                    missionCutscene.AddRegisterEntityToList(Yeti, "collision_24bdit", Cutscenes.CutsceneUsage.SetCutsceneEntity,
                        0, Cutscenes.CutsceneEntityOptionFlag.DisableMovementAndCollisionOnCreation);
                    missionCutscene.AddRegisterEntityToList(missionVehicle, "collision_8ljkvns", Cutscenes.CutsceneUsage.SetCutsceneEntity,
                        0, Cutscenes.CutsceneEntityOptionFlag.DisableMovementAndCollisionOnCreation);
                    missionCutscene.StartCutscene();
                    while (!Cutscenes.IsCutscenePlaying())
                    {
                        Wait(0);
                    }
                    Screen.FadeIn(1000);
                    
                    while (!Cutscenes.HasCutsceneFinished())
                    {
                        // The origin and rotation are set again on every frame until the cutscene
                        // finishes, so it plays at this lot's position.
                        Cutscenes.SetCutsceneOriginAndRotation(@"fix_trk_mcs2", new Vector3(
                            missionCutscene.Pos.X, missionCutscene.Pos.Y, missionCutscene.Pos.Z), new Vector3(
                            missionCutscene.Rot.X, missionCutscene.Rot.Y, missionCutscene.Rot.Z));
                        Wait(0);
                    }
                    missionCutscene.Cleanup();
                    missionCutscene = null;
                    Yeti.Delete();
                    Yeti = null;
                    // CanBeBrokenInto replaces the earlier LockedForPlayer, and from here the
                    // player can enter the car.
                    missionVehicle.LockStatus = VehicleLockStatus.CanBeBrokenInto;
                    missionVehicle.Doors[VehicleDoorIndex.Trunk].Close(true);
                    Game.Player.Character.Task.ClearAll();
                    MissionCase = 10;
                    break;
                // Stage 10 handles the delivery. Only while the player sits in the target car are
                // the garage marker and blip shown and the car's blip hidden with alpha 0. Out of
                // the car, or in another car, the garage blip is removed and the car blip shown
                // again. Within 3 units of the garage point the car is stopped and locked, the
                // player gets out, and the car is deleted behind a fade. The player is then put
                // back at the garage door.
                case 10:
                    if (missionVehicle != null)
                    {
                        if (Game.Player.Character.CurrentVehicle != null)
                        {
                            if (Game.Player.Character.CurrentVehicle == missionVehicle)
                            {
                                HudHandler.ShowSubtitle("Deliver the ~b~Yeti's Car~w~ to the ~y~Gooch Garage.~w~", 2500, true);
                                if (missionVehicle.AttachedBlip != null)
                                {
                                    missionVehicle.AttachedBlip.Alpha = 0;
                                }
                                HudHandler.DrawMissionMarker(new Vector3(-1286.902f, -793.8145f, 16.59329f),
                                    30f, new Vector3(2.5f, 2.5f, 0.5f), System.Drawing.Color.Yellow);
                                if (missionBlip == null)
                                {
                                    missionBlip = HudHandler.CreateMissionBlip(new Vector3(-1286.902f, -793.8145f, 17.59329f),
                                        (BlipSprite)830, BlipColor.Yellow);
                                    missionBlip.Name = "The Gooch Garage";
                                }
                                // The distance is measured from the car, not the player, to the
                                // garage point at Z 17.59, one unit above the marker.
                                if (Game.Player.Character.CurrentVehicle.Position.DistanceTo(
                                    new Vector3(-1286.902f, -793.8145f, 17.59329f)) < 3.0f)
                                {
                                    //Garage Gooch
                                    if (missionBlip != null)
                                    {
                                        missionBlip.Delete();
                                        missionBlip = null;
                                        HudHandler.CLEAR_GPS_ROUTE();
                                    }
                                    // The car halts over a 5-unit stopping distance within 2000 ms
                                    // and is locked before the player is told to leave it.
                                    missionVehicle.BringToHalt(5f, 2000, false);
                                    missionVehicle.LockStatus = VehicleLockStatus.Locked;
                                    Wait(2000);
                                    Game.Player.Character.Task.LeaveVehicle();
                                    Wait(1000);
                                    Screen.FadeOut(1000);
                                    Wait(1000);
                                    if (missionVehicle.AttachedBlip != null)
                                    {
                                        missionVehicle.AttachedBlip.Delete();
                                    }
                                    missionVehicle.Delete();
                                    missionVehicle = null;
                                    // The door open and close sounds play 2.5 s apart while the
                                    // screen is black.
                                    Audios.PlaySoundFrontend(-1, "Garage_Door_Open", "GTAO_Script_Doors_Faded_Screen_Sounds", true);
                                    Wait(2500);
                                    Audios.PlaySoundFrontend(-1, "Garage_Door_Close", "GTAO_Script_Doors_Faded_Screen_Sounds", true);
                                    Players.SetPlayerPos(-1286.606f, -793.6342f, 16.59347f, 128.8591f);
                                    Wait(2500);
                                    Screen.FadeIn(1000);
                                    Players.ResetPlayerInputGait();
                                    Players.SimulatePlayerInputGait(1.0f, 2000, 0f, true, false);
                                    Peds.ForcePedMotionState(Game.Player.Character, (Peds.MotionStates)(unchecked((int)0xD827C3DB)), false, 0, false);
                                    MissionCase = 11;
                                }
                            }
                            else
                            {
                                HudHandler.ShowSubtitle("Enter the ~b~Yeti's Car.~w~", 2500, true);
                                if (missionBlip != null)
                                {
                                    missionBlip.Delete();
                                    missionBlip = null;
                                    HudHandler.CLEAR_GPS_ROUTE();
                                }
                                if (missionVehicle.AttachedBlip != null)
                                {
                                    missionVehicle.AttachedBlip.Alpha = 255;
                                }
                            }
                        }
                        else
                        {
                            HudHandler.ShowSubtitle("Enter the ~b~Yeti's Car.~w~", 2500, true);
                            if (missionBlip != null)
                            {
                                missionBlip.Delete();
                                missionBlip = null;
                                HudHandler.CLEAR_GPS_ROUTE();
                            }
                            if (missionVehicle.AttachedBlip != null)
                            {
                                missionVehicle.AttachedBlip.Alpha = 255;
                            }
                        }
                    }
                    break;
                // Stage 11 deletes the filler cars, blocks for a random 10 to 20 s with a waiting
                // subtitle, then plays the next voice line before stage 12.
                case 11:
                    Vehicles.DeleteVehsList(SceneCars);
                    int gameTime = Game.GameTime + Maths.GetRandomIntInRange(10000, 20000);
                    while (Game.GameTime < gameTime)
                    {
                        if (missionVehicle != null && missionVehicle.IsDead)
                        {
                            break;
                        }
                        HudHandler.ShowSubtitle("Wait for the ~b~Gooch.~w~", 2500, true);
                        Wait(0);
                    }
                    missionAudio = new SoundPlayerEx(@"./scripts/TGGAssets/Voicelines/HeistMission101/HM101_05.wav");
                    missionAudio.PlayAsync();
                    while (!missionAudio.Finished)
                    {
                        if (missionVehicle != null && missionVehicle.IsDead)
                        {
                            break;
                        }
                        Wait(0);
                    }
                    if (missionAudio != null)
                    {
                        missionAudio.Stop();
                        missionAudio = null;
                    }
                    MissionCase = 12;
                    break;
                // Stage 12 points the player to the Yeti's garage. Within 50 units it moves on,
                // and stage 13 puts a smaller blip at the door itself.
                case 12:
                    if (missionBlip == null)
                    {
                        missionBlip = HudHandler.CreateMissionBlip(new Vector3(-285.0449f, 280.7882f, 89.8881f),
                        BlipSprite.Standard, BlipColor.Yellow);
                    }
                    else
                    {
                        HudHandler.ShowSubtitle("Go to the ~y~Yeti's Garage.~w~", 2500, true);
                        if (Game.Player.Character.Position.DistanceTo(missionBlip.Position) < 50.0f)
                        {
                            missionBlip.Delete();
                            missionBlip = null;
                            HudHandler.CLEAR_GPS_ROUTE();
                            Audios.TRIGGER_MUSIC_EVENT("CH_SUSPENSE");
                            MissionCase = 13;
                        }
                    }
                    break;
                // Stage 13 needs the player within 1.5 units of the door blip to run
                // EnterYetiGarage. The marker is drawn one unit below the blip point, at the
                // height EnterYetiGarage places the player.
                case 13:
                    if (missionBlip == null)
                    {
                        missionBlip = HudHandler.CreateMissionBlip(new Vector3(-285.0449f, 280.7882f, 89.8881f),
                        BlipSprite.Standard, BlipColor.Yellow);
                        missionBlip.Scale = 0.7f;
                        HudHandler.CLEAR_GPS_ROUTE();
                    }
                    else
                    {
                        HudHandler.ShowSubtitle("Enter the ~y~Yeti's Garage.~w~", 2500, true);
                        HudHandler.DrawMissionMarker(new Vector3(-285.0449f, 280.7882f, 88.8881f),
                            10f, new Vector3(1.5f, 1.5f, 0.5f), System.Drawing.Color.Yellow);
                        if (Game.Player.Character.Position.DistanceTo(missionBlip.Position) < 1.5f)
                        {
                            missionBlip.Delete();
                            missionBlip = null;
                            HudHandler.CLEAR_GPS_ROUTE();
                            EnterYetiGarage();
                            Audios.TRIGGER_MUSIC_EVENT("MP_MC_TUNER_DRIVING");
                            MissionCase = 14;
                        }
                    }
                    break;
                // Stage 14 runs once inside the garage. It picks one of four spots for the rappel
                // gear and spawns the frozen prop there. It then blocks through 5 to 7 s of search
                // subtitles, starts the alarm, waits 2 to 3 s more and plays the next voice line.
                case 14:
                    // RandomLocation is overwritten with 0 to 3 and from now on means the prop
                    // spot. Stage 16 reads it to choose the walk-to point and the grab animation.
                    RandomLocation = Maths.GetRandomIntInRange(0, 4);
                    switch (RandomLocation)
                    {
                        case 0:
                            RappEquip = World.CreatePropNoOffset(GTA5DEBUG.RequestModel(-1820604184), new Vector3(514.3503f, -2601.48f, -49.06509f), 
                                new Vector3(0f, 0f, 3.09454f), false);
                            break;
                        case 1:
                            RappEquip = World.CreatePropNoOffset(GTA5DEBUG.RequestModel(-1820604184), new Vector3(520.173f, -2598.876f, -50.01505f),
                                new Vector3(0f, 0f, 105.1413f), false);
                            break;
                        case 2:
                            RappEquip = World.CreatePropNoOffset(GTA5DEBUG.RequestModel(-1820604184), new Vector3(520.7086f, -2601.351f, -49.27504f),
                                new Vector3(0f, 0f, 154.9911f), false);
                            break;
                        case 3:
                            RappEquip = World.CreatePropNoOffset(GTA5DEBUG.RequestModel(-1820604184), new Vector3(527.6948f, -2609.246f, -48.91863f),
                                new Vector3(0f, 0f, -50.44145f), false);
                            break;
                        default: break;
                    }
                    // With no prop yet, creation is retried every frame at spot 3's position and
                    // rotation.
                    while (RappEquip == null)
                    {
                        Wait(0);
                        RappEquip = World.CreatePropNoOffset(GTA5DEBUG.RequestModel(-1820604184), new Vector3(527.6948f, -2609.246f, -48.91863f), new Vector3(0f, 0f, -50.44145f), false);
                    }
                    RappEquip.IsPositionFrozen = true;
                    int gameTime4 = Game.GameTime + Maths.GetRandomIntInRange(5000, 7000);
                    while (Game.GameTime < gameTime4)
                    {
                        HudHandler.ShowSubtitle("Find the ~g~Rappeling Equipment.~w~", 2500, true);
                        Wait(0);
                    }
                    
                    // The alarm bank is requested with 500 ms to load and any earlier alarm id is
                    // released. Then the bell plays from a fixed point inside the interior.
                    // MissionCleanup releases both the id and the bank.
                    Audios.RequestScriptAudioBank("SCRIPT/ALARM_BELL_01", false, -1);
                    Wait(500);
                    if (AlarmSID != -1)
                    {
                        Audios.StopSound(AlarmSID);
                        Audios.ReleaseSoundId(AlarmSID);
                        AlarmSID = -1;
                    }
                    //Play Alarm
                    AlarmSID = Audios.GetSoundId();
                    Audios.PlaySoundFromCoord(AlarmSID, "Bell_01", new Vector3(520.0674f, -2622.52f, -47.99987f),
                        "ALARMS_SOUNDSET", true, 0, false);
                    Audios.TRIGGER_MUSIC_EVENT("TUNER_GUNFIGHT");
                    gameTime4 = Game.GameTime + Maths.GetRandomIntInRange(2000, 3000);
                    while (Game.GameTime < gameTime4)
                    {
                        HudHandler.ShowSubtitle("Find the ~g~Rappeling Equipment.~w~", 2500, true);
                        Wait(0);
                    }
                    missionAudio = new SoundPlayerEx(@"./scripts/TGGAssets/Voicelines/HeistMission101/HM101_06.wav");
                    missionAudio.PlayAsync();
                    while (!missionAudio.Finished)
                    {
                        HudHandler.ShowSubtitle("Find the ~g~Rappeling Equipment.~w~", 2500, true);
                        Wait(0);
                    }
                    if (missionAudio != null)
                    {
                        missionAudio.Stop();
                        missionAudio = null;
                    }
                    MissionCase = 15;
                    break;
                // Stage 15 handles both sides of the door. Outside the garage interior it shows
                // the door blip and marker and re-enters through EnterYetiGarage within 2 units.
                // Inside, it removes that blip. Either way, being within 3 units of the prop while
                // it is on screen adds its flashing green blip and moves to stage 16.
                case 15:
                    // The player counts as inside when his interior id equals the interior found
                    // at the coordinates EnterYetiGarage uses.
                    if (Interiors.GetInteriorFromEntity(Game.Player.Character) != 
                        Interiors.GetInteriorFromCoords(new Vector3(520f, -2625f, -50f)))
                    {
                        if (missionBlip == null)
                        {
                            missionBlip = HudHandler.CreateMissionBlip(new Vector3(-285.0449f, 280.7882f, 89.8881f),
                            BlipSprite.Standard, BlipColor.Yellow);
                            missionBlip.Scale = 0.7f;
                            HudHandler.CLEAR_GPS_ROUTE();
                        }
                        HudHandler.ShowSubtitle("Enter the ~y~Yeti's Garage.~w~", 2500, true);
                        HudHandler.DrawMissionMarker(new Vector3(-285.0449f, 280.7882f, 88.8881f),
                            10f, new Vector3(0.5f, 0.5f, 0.5f), System.Drawing.Color.Yellow);
                        if (Game.Player.Character.Position.DistanceTo(new Vector3(-285.0449f, 280.7882f, 89.8881f)) < 2.0f)
                        {
                            EnterYetiGarage();
                        }
                    }
                    else
                    {
                        if (missionBlip != null)
                        {
                            missionBlip.Delete();
                            missionBlip = null;
                        }
                        HudHandler.ShowSubtitle("Find the ~g~Rappeling Equipment.~w~", 2500, true);
                    }
                    if (Game.Player.Character.Position.DistanceTo(RappEquip.Position) < 3.0f &&
                        RappEquip.IsOnScreen)
                    {
                        RappEquip.AddBlip();
                        while (RappEquip.AttachedBlip == null)
                        {
                            Wait(0);
                        }
                        RappEquip.AttachedBlip.Sprite = (BlipSprite)850;
                        RappEquip.AttachedBlip.Color = BlipColor.Green;
                        RappEquip.AttachedBlip.Name = "Rappeling Equipment";
                        HudHandler.SetBlipFlashes(RappEquip.AttachedBlip, true);
                        HudHandler.SetBlipFlashInterval(RappEquip.AttachedBlip, 250);
                        HudHandler.SetBlipFlashTimer(RappEquip.AttachedBlip, 4000);
                        HudHandler.FlashMinimapDisplay();
                        MissionCase = 16;
                    }
                    break;
                // Stage 16 repeats stage 15's outside and inside handling. Within 1.5 units of the
                // prop, the context key runs the grab: a walk, turn and animation sequence, then
                // the prop swapped for a pickup the player collects, a duffel bag and a bag walk
                // clip set, and finally the second Yeti and a voice line before stage 17.
                case 16:
                    if (Interiors.GetInteriorFromEntity(Game.Player.Character) !=
                            Interiors.GetInteriorFromCoords(new Vector3(520f, -2625f, -50f)))
                    {
                        if (missionBlip == null)
                        {
                            missionBlip = HudHandler.CreateMissionBlip(new Vector3(-285.0449f, 280.7882f, 89.8881f),
                            BlipSprite.Standard, BlipColor.Yellow);
                            missionBlip.Scale = 0.7f;
                            HudHandler.CLEAR_GPS_ROUTE();
                        }
                        HudHandler.ShowSubtitle("Enter the ~y~Yeti's Garage.~w~", 2500, true);
                        HudHandler.DrawMissionMarker(new Vector3(-285.0449f, 280.7882f, 88.8881f),
                            10f, new Vector3(0.5f, 0.5f, 0.5f), System.Drawing.Color.Yellow);
                        if (Game.Player.Character.Position.DistanceTo(new Vector3(-285.0449f, 280.7882f, 89.8881f)) < 2.0f)
                        {
                            EnterYetiGarage();
                        }
                    }
                    else
                    {
                        if (missionBlip != null)
                        {
                            missionBlip.Delete();
                            missionBlip = null;
                        }
                        HudHandler.ShowSubtitle("Grab the ~g~Rappeling Equipment.~w~", 2500, true);
                    }
                    if (Game.Player.Character.Position.DistanceTo(RappEquip.Position) < 1.5f)
                    {
                        HudHandler.DisplayHelpTextFrame("Press ~INPUT_CONTEXT~ to grab the Rappel Gear.");
                        if (Game.IsControlJustPressed(Control.Context))
                        {
                            Peds.SetPedStealthMovement(Game.Player.Character, false, "DEFAULT_ACTION");
                            Peds.SetPedUsingActionMode(Game.Player.Character, false, -1, "DEFAULT_ACTION");
                            HudHandler.ClearHelp(true);
                            Tasks.LoadDict("anim@scripted@player@freemode@tun_prep_grab_midd_ig3@male@");
                            Tasks.LoadDict("anim@scripted@player@freemode@tun_prep_ig1_grab_low@male@");
                            Tasks.LoadDict("anim@scripted@player@freemode@tun_prep_ig3_grab_high@male@");
                            Wait(50);
                            // The sequence steps are numbered 0 for the walk to a point beside the
                            // prop, 1 for the turn to it of up to 2500 ms, and 2 for the grab
                            // animation. The animation follows the prop's height: spot 1 sits
                            // lowest (Z -50.02) and gets the low grab, spot 3 sits highest (Z
                            // -48.92) and gets the high grab, and spots 0 and 2 get the middle
                            // grab.
                            TaskSequence sequence = new TaskSequence();
                            switch (RandomLocation)
                            {
                                case 0:
                                    sequence.AddTask.GoStraightTo(new Vector3(515.3799f, -2601.449f, -48.99993f), 1000, RappEquip.Heading, 1f);
                                    break;
                                case 1:
                                    sequence.AddTask.GoStraightTo(new Vector3(520.3414f, -2599.584f, -48.99993f), 1000, RappEquip.Heading, 1f);
                                    break;
                                case 2:
                                    sequence.AddTask.GoStraightTo(new Vector3(519.7671f, -2601.382f, -48.99993f), 1000, RappEquip.Heading, 1f);
                                    break;
                                case 3:
                                    sequence.AddTask.GoStraightTo(new Vector3(526.9605f, -2609.262f, -48.99991f), 1000, RappEquip.Heading, 1f);
                                    break;
                                default: break;
                            }
                            sequence.AddTask.TurnTo(RappEquip, 2500);
                            switch (RandomLocation)
                            {
                                case 0:
                                case 2:
                                    sequence.AddTask.PlayAnimation("anim@scripted@player@freemode@tun_prep_grab_midd_ig3@male@", 
                                        "tun_prep_grab_midd_ig3", -8f, -8f, -1, AnimationFlags.ForceStart, -8f);
                                    break;
                                case 1:
                                    sequence.AddTask.PlayAnimation("anim@scripted@player@freemode@tun_prep_ig1_grab_low@male@",
                                        "grab_low", -8f, -8f, -1, AnimationFlags.ForceStart, -8f);
                                    break;
                                case 3:
                                    sequence.AddTask.PlayAnimation("anim@scripted@player@freemode@tun_prep_ig3_grab_high@male@",
                                        "tun_prep_ig3_grab_high", -8f, -8f, -1, AnimationFlags.ForceStart, -8f);
                                    break;
                                default: break;
                            }
                            sequence.Close();
                            Game.Player.Character.Task.PerformSequence(sequence);
                            sequence.Dispose();
                            Wait(50);
                            // Waits until progress reaches step 2, the animation, and stops early
                            // on -1, which means no sequence is running.
                            while (Tasks.GetSequenceProgress(Game.Player.Character) != 2)
                            {
                                if (Tasks.GetSequenceProgress(Game.Player.Character) == -1)
                                {
                                    break;
                                }
                                Wait(0);
                            }
                            // The weapon is hidden during the grab and only shown again after the
                            // whole sequence has finished.
                            Weapons.SetPedCurrentWeaponVisible(Game.Player.Character, false, false, true, false);
                            int gameTime3 = Game.GameTime + 500;
                            while (Game.GameTime < gameTime3)
                            {
                                Wait(0);
                            }
                            // The static prop is replaced by a pickup at the same position and
                            // rotation. The loop below waits until the pickup's object no longer
                            // exists, meaning it has been collected, and then the pickup handle is
                            // deleted.
                            RappEquipPickup = World.CreatePickup((PickupType)738282662, RappEquip.Position, RappEquip.Rotation,
                                GTA5DEBUG.RequestModel(-1820604184), 0);
                            while (RappEquipPickup == null)
                            {
                                Wait(0);
                                RappEquipPickup = World.CreatePickup((PickupType)738282662, RappEquip.Position, RappEquip.Rotation, GTA5DEBUG.RequestModel(-1820604184), 0);
                            }
                            if (RappEquip != null)
                            {
                                RappEquip.Delete();
                                RappEquip = null;
                            }
                            while (RappEquipPickup.ObjectExists())
                            {
                                Wait(0);
                            }
                            RappEquipPickup.Delete();
                            RappEquipPickup = null;
                            // The bag walk clip set and duffel bag stay on until stage 18 takes
                            // both off on delivery.
                            Peds.SetPedClipSet(Game.Player.Character, "move_m@bag", 1.0f);
                            Peds.GetPedDuffelBagOn(Game.Player.Character, 82, 1);

                            // Waits for the whole sequence to end, at progress -1, before the
                            // weapon is shown again and the Yeti is spawned.
                            while (Tasks.GetSequenceProgress(Game.Player.Character) != -1)
                            {
                                Wait(0);
                            }
                            Weapons.SetPedCurrentWeaponVisible(Game.Player.Character, true, false, true, false);
                            Audios.RequestScriptAudioBank("DLC_23_2/DLC_23_2_Freemode_1", false, -1);
                            Wait(500);
                            SpawnYeti2();
                            missionAudio = new SoundPlayerEx(@"./scripts/TGGAssets/Voicelines/HeistMission101/HM101_07.wav");
                            missionAudio.PlayAsync();
                            while (!missionAudio.Finished)
                            {
                                Wait(0);
                            }
                            if (missionAudio != null)
                            {
                                missionAudio.Stop();
                                missionAudio = null;
                            }
                            MissionCase = 17;
                        }
                    }
                    break;
                // Stage 17 marks the interior exit next to the second Yeti's spawn point. Reaching
                // it within 1.5 units runs ExitYetiGarage. Leaving any interior another way, which
                // gives interior id 0, skips the teleport. Both paths stop the alarm, release the
                // Yeti ped, his sound and the audio bank, and go to stage 18.
                case 17:
                    if (missionBlip == null)
                    {
                        missionBlip = HudHandler.CreateMissionBlip(new Vector3(531.8587f, -2637.78f, -48.99993f),
                        BlipSprite.Standard, BlipColor.Yellow);
                        missionBlip.Scale = 0.7f;
                    }
                    else
                    {
                        HudHandler.ShowSubtitle("Leave the ~y~Yeti's Garage.~w~", 2500, true);
                        HudHandler.DrawMissionMarker(new Vector3(531.8587f, -2637.78f, -49.99993f),
                            10f, new Vector3(0.8f, 0.8f, 0.5f), System.Drawing.Color.Yellow);
                        if (Game.Player.Character.Position.DistanceTo(missionBlip.Position) < 1.5f)
                        {
                            missionBlip.Delete();
                            missionBlip = null;
                            HudHandler.CLEAR_GPS_ROUTE();
                            ExitYetiGarage();
                            if (AlarmSID != -1)
                            {
                                Audios.StopSound(AlarmSID);
                                Audios.ReleaseSoundId(AlarmSID);
                                AlarmSID = -1;
                            }
                            if (Yeti != null)
                            {
                                if (Yeti.AttachedBlip != null)
                                {
                                    Yeti.AttachedBlip.Delete();
                                }
                                // MarkAsNoLongerNeeded hands the ped back to the game rather than
                                // deleting it, so he stays in the world outside the mission's
                                // control.
                                Yeti.MarkAsNoLongerNeeded();
                                Yeti = null;
                            }
                            if (YetiSID != -1)
                            {
                                Audios.StopSound(YetiSID);
                                Audios.ReleaseSoundId(YetiSID);
                                YetiSID = -1;
                            }
                            Audios.ReleaseNamedScriptAudioBank("DLC_23_2/DLC_23_2_Freemode_1");
                            Audios.TRIGGER_MUSIC_EVENT("MP_MC_TUNER_DRIVING");
                            MissionCase = 18;
                            break;
                        }
                        // Interior id 0 means the player is not inside any interior.
                        if (Interiors.GetInteriorFromEntity(Game.Player.Character) == 0)
                        {
                            if (missionBlip != null)
                            {
                                missionBlip.Delete();
                                missionBlip = null;
                                HudHandler.CLEAR_GPS_ROUTE();
                            }
                            if (AlarmSID != -1)
                            {
                                Audios.StopSound(AlarmSID);
                                Audios.ReleaseSoundId(AlarmSID);
                                AlarmSID = -1;
                            }
                            if (Yeti != null)
                            {
                                if (Yeti.AttachedBlip != null)
                                {
                                    Yeti.AttachedBlip.Delete();
                                }
                                Yeti.MarkAsNoLongerNeeded();
                                Yeti = null;
                            }
                            if (YetiSID != -1)
                            {
                                Audios.StopSound(YetiSID);
                                Audios.ReleaseSoundId(YetiSID);
                                YetiSID = -1;
                            }
                            Audios.ReleaseNamedScriptAudioBank("DLC_23_2/DLC_23_2_Freemode_1");
                            Audios.TRIGGER_MUSIC_EVENT("MP_MC_TUNER_DRIVING");
                            MissionCase = 18;
                            break;
                        }
                    }
                    break;
                // Stage 18 shows the Gooch garage marker and blip. Within 3 units it stops the
                // music, halts any vehicle the player is in and gets him out, and shows the
                // completion shard. Behind a fade it loads the garage interior, removes the bag
                // and the bag clip set and moves the player inside. It then records the prep as
                // done and ends the mission.
                case 18:
                    HudHandler.DrawMissionMarker(new Vector3(-1286.902f, -793.8145f, 16.59329f),
                                    30f, new Vector3(2.5f, 2.5f, 0.5f), System.Drawing.Color.Yellow);
                    if (missionBlip == null)
                    {
                        missionBlip = HudHandler.CreateMissionBlip(new Vector3(-1286.902f, -793.8145f, 17.59329f),
                                        (BlipSprite)830, BlipColor.Yellow);
                        missionBlip.Name = "The Gooch Garage";
                    }
                    else
                    {
                        HudHandler.ShowSubtitle("Deliver the ~g~Rappeling Equipment~w~ to the ~y~Gooch Garage.~w~", 2500, true);
                        if (Game.Player.Character.Position.DistanceTo(new Vector3(-1286.902f, -793.8145f, 17.59329f)) < 3.0f)
                        {
                            //Garage Gooch
                            Audios.Stop_Music_Event();
                            if (missionBlip != null)
                            {
                                missionBlip.Delete();
                                missionBlip = null;
                                HudHandler.CLEAR_GPS_ROUTE();
                            }
                            if (Game.Player.Character.CurrentVehicle != null)
                            {
                                Game.Player.Character.CurrentVehicle.BringToHalt(5f, 2000, false);
                                Wait(2000);
                                Game.Player.Character.Task.LeaveVehicle();
                                Wait(1000);
                            }
                            missionShard = new MissionShard(false);
                            missionShard.Shard_In("HEIST PREP COMPLETE", "Rappeling Equipment Acquired.", 0, 0.3f);
                            missionShard = null;
                            Screen.FadeOut(1000);
                            Wait(1000);
                            Audios.PlaySoundFrontend(-1, "Garage_Door_Open", "GTAO_Script_Doors_Faded_Screen_Sounds", true);
                            Wait(2500);
                            Audios.PlaySoundFrontend(-1, "Garage_Door_Close", "GTAO_Script_Doors_Faded_Screen_Sounds", true);
                            Players.ResetPlayerInputGait();
                            Players.SimulatePlayerInputGait(1.0f, 2000, 0f, true, false);
                            Peds.ForcePedMotionState(Game.Player.Character, (Peds.MotionStates)(unchecked((int)0xD827C3DB)), false, 0, false);
                            GarageBusinessInterior.LoadGarageInterior();
                            Peds.GetPedDuffelBagOff(Game.Player.Character);
                            Peds.ResetPedMovementClipset(Game.Player.Character, 0);
                            Wait(4000);
                            Screen.FadeIn(1000);
                            Players.SetPlayerPos(1211.244f, -3252.333f, -49.99777f, 87.21058f);
                            Players.ResetPlayerInputGait();
                            Players.SimulatePlayerInputGait(1.0f, 2000, 0f, true, false);
                            Peds.ForcePedMotionState(Game.Player.Character, (Peds.MotionStates)(unchecked((int)0xD827C3DB)), false, 0, false);
                            // Prep1 marks this prep as done on HeistTable. Then Story.SetProgress
                            // and EndMission(true) close the run.
                            HeistTable.Prep1 = true;
                            Story.SetProgress();
                            EndMission(true);
                        }
                    }
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Side work for the current stage, run beside UpdateMission. It sets the respawn point,
        /// checks for failure, and passes the wanted cap and density multipliers from base fields
        /// to the game. In stages 6, 7, -7 and 17 it also drives the Yeti through YetiController.
        /// In stage 17 it catches the second Yeti's death: it plays the damage sound, deletes his
        /// blip and releases the ped, and clearing Yeti makes that run only once.
        /// </summary>
        public override void UpdateStats()
        {
            base.UpdateStats();
            SpawnControl();
            FailControl();
            Players.SetMaxWantedLevel(MaxWantedLevel);
            Peds.SetPedDensityMultiplierThisFrame(PedDensityMultiplier);
            Vehicles.SetVehicleDensityMultiplierThisFrame(VehicleDensityMultiplier);
            Vehicles.SetRandomVehicleDensityMultiplierThisFrame(RandomVehicleDensityMultiplier);
            Vehicles.SetParkedVehicleDensityMultiplierThisFrame(ParkedVehicleDensityMultiplier);
            Vehicles.SetAmbientVehicleRangeMultiplierThisFrame(AmbientVehicleDensityMultiplier);
            if (MissionCase == 6 || MissionCase == 7 || MissionCase == -7)
            {
                YetiController();
            }
            if (MissionCase == 17)
            {
                YetiController();
                if (Yeti != null && Yeti.IsDead)
                {
                    if (YetiSID != -1)
                    {
                        Audios.StopSound(YetiSID);
                        Audios.ReleaseSoundId(YetiSID);
                        YetiSID = -1;
                    }
                    //Play Damage
                    if (YetiSID == -1)
                    {
                        YetiSID = Audios.GetSoundId();
                    }
                    Audios.PlaySoundFromEntity(YetiSID, "Damage", Yeti, "DLC_23_2_Xmas_Collectables_Sounds", false, 0);
                    if (Yeti.AttachedBlip != null)
                    {
                        Yeti.AttachedBlip.Delete();
                    }
                    Yeti.MarkAsNoLongerNeeded();
                    Yeti = null;
                }
            }
        }

        /// <summary>
        /// Sets Respawn.playerSpawn for the current stage. Stages 0 and 11 use the Gooch garage
        /// door. Stages -7 and 1 to 9 use one point of the lot's pair, and stage 10 a point near
        /// the target car. Stages 12 to 17 use two fixed points near the Yeti's garage, and stage
        /// 18 a point near the player. The random choices are rolled again on every call.
        /// </summary>
        public void SpawnControl()
        {
            switch (MissionCase)
            {
                case 0:
                case 11:
                    Respawn.playerSpawn = Respawn.SpawnHere(new Vector4[] { 
                        new Vector4(-1290.512f, -796.658f, 16.59339f, 132.5893f) });
                    break;
                case -7:
                case 1:
                case 2:
                case 3:
                case 4:
                case 5:
                case 6:
                case 7:
                case 8:
                case 9:
                    Respawn.playerSpawn = Respawn.SpawnHere(new Vector4[] {
                        ParkingLotRespawns[RandomLocation][Maths.GetRandomIntInRange(0, ParkingLotRespawns[RandomLocation].Count)] });
                    break;
                case 10:
                    if (missionVehicle != null)
                    {
                        // A point 20 units from the car, at the ground height there and with the
                        // car's heading, so respawning during delivery lands next to the car.
                        Vector3 posHere = missionVehicle.Position.Around(20f);
                        Respawn.playerSpawn = Respawn.SpawnHere(new Vector4[] { new Vector4(posHere.X, posHere.Y,
                            World.GetGroundHeight(new Vector2(posHere.X, posHere.Y)), missionVehicle.Heading) });
                    }
                    else
                    {
                        Respawn.playerSpawn = Respawn.SpawnHere(new Vector4[] {
                        ParkingLotRespawns[RandomLocation][Maths.GetRandomIntInRange(0, ParkingLotRespawns[RandomLocation].Count)] });
                    }
                    break;
                case 12:
                case 13:
                case 14:
                case 15:
                case 16:
                case 17:
                    Respawn.playerSpawn = Respawn.SpawnHere(new Vector4[] {
                        new Vector4(-256.533f, 278.615f, 90.30959f, 92.88986f), new Vector4(-334.3566f, 266.0123f, 84.98053f, 277.1662f) });
                    break;
                case 18:
                    // The same idea around the player's own position, with his heading, during the
                    // final delivery.
                    Vector3 posHere2 = Game.Player.Character.Position.Around(20f);
                    Respawn.playerSpawn = Respawn.SpawnHere(new Vector4[] { new Vector4(posHere2.X, posHere2.Y,
                            World.GetGroundHeight(new Vector2(posHere2.X, posHere2.Y)), Game.Player.Character.Heading) });
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Fails the mission when the target car is destroyed during stages -7 and 2 to 10. It
        /// removes the stage blip, the voice line and the car blip, stops the music and shows the
        /// failure shard. Then it sets Failed and ends the mission behind a fade. Once stage 10 has
        /// deleted the car, the null check skips everything here.
        /// </summary>
        public void FailControl()
        {
            switch (MissionCase)
            {
                case -7:
                case 2:
                case 3:
                case 4:
                case 5:
                case 6:
                case 7:
                case 8:
                case 9:
                case 10:
                    if (missionVehicle != null)
                    {
                        if (missionVehicle.IsDead)
                        {
                            if (missionBlip != null)
                            {
                                missionBlip.Delete();
                                missionBlip = null;
                                HudHandler.CLEAR_GPS_ROUTE();
                            }
                            if (missionAudio != null)
                            {
                                missionAudio.Stop();
                                missionAudio = null;
                            }
                            if (missionVehicle.AttachedBlip != null)
                            {
                                missionVehicle.AttachedBlip.Delete();
                            }
                            Audios.Stop_Music_Event();
                            missionShard = new MissionShard(false);
                            missionShard.Shard_In("HEIST PREP FAILED", "The Yeti's Car Was Destroyed", 0, 0.3f);
                            missionShard = null;
                            Screen.FadeOut(1000);
                            Wait(1000);
                            Failed = true;
                            EndMission(true);
                            Wait(1000);
                            Screen.FadeIn(1000);
                            break;
                        }
                    }
                    break;
                case 17:
                default:
                    break;
            }
        }

        /// <summary>
        /// Cleanup runs first, so every entity, sound and camera is released before Complete is set
        /// and the base class ends the mission.
        /// </summary>
        public override void EndMission(bool complete)
        {
            MissionCleanup();
            Complete = complete;
            base.EndMission(complete);
        }

        /* ************************************************************
                    Misc Functions
        ************************************************************** */
        public void Wait(int waitTime)
        {
            // Yields this script for the given number of milliseconds. Wait(0) yields until the
            // next frame, which every polling loop in this class relies on.
            Script.Wait(waitTime);
        }

        /// <summary>
        /// Undoes whatever the stages set, whichever stage was reached. It restores the wanted cap
        /// of 5, gang hassle, normal respawn and both audio flags. It deletes the entity lists and
        /// any held prop, ped, car and blip, releases the clip set, relationship group, audio
        /// banks, sound ids, cameras and synchronized scene, and stops any voice line. Each release
        /// sits behind a null, -1 or 0 check, so it runs from any stage.
        /// </summary>
        public void MissionCleanup()
        {
            MaxWantedLevel = 5;
            GangHassle(true);
            Respawn.SetRespawnStat(true);
            Audio.SetAudioFlag(AudioFlags.WantedMusicDisabled, false);
            Audio.SetAudioFlag(AudioFlags.DisableFlightMusic, false);
            Entities.ClearEntityLastDamageEntity(Game.Player.Character);
            Peds.DeletePedsList(Guards);
            Objects.DeletePropsList(Scenery);
            Vehicles.DeleteVehsList(SceneCars);
            if (RappEquip != null)
            {
                RappEquip.Delete();
                RappEquip = null;
            }
            if (Peds.HasClipSetLoaded(YetiClipSet))
            {
                Peds.RemoveClipSet(YetiClipSet);
            }
            if (Peds.DoesRelationshipGroupExist(AiTeam))
            {
                Peds.RemoveRelationshipGroup(AiTeam);
            }
            Audios.ReleaseNamedScriptAudioBank("DLC_23_2/DLC_23_2_Freemode_1");
            Audios.ReleaseNamedScriptAudioBank("DLC_23_2/DLC_23_2_XM4_CBR5");
            Audios.ReleaseNamedScriptAudioBank("DLC_23_2/DLC_23_2_XM4_CBR6");
            Audios.ReleaseNamedScriptAudioBank("SCRIPT/ALARM_BELL_01");
            if (YetiSID != -1)
            {
                Audios.StopSound(YetiSID);
                Audios.ReleaseSoundId(YetiSID);
                YetiSID = -1;
            }
            if (AlarmSID != -1)
            {
                Audios.StopSound(AlarmSID);
                Audios.ReleaseSoundId(AlarmSID);
                AlarmSID = -1;
            }
            if (CutsceneCam != null)
            {
                CutsceneCam.Delete();
                CutsceneCam = null;
            }
            if (CutsceneCam2 != null)
            {
                CutsceneCam2.Delete();
                CutsceneCam2 = null;
            }
            if (AnimID != 0)
            {
                Peds.TakeOwnershipOfSynchronizedScene(AnimID);
                AnimID = 0;
            }
            if (missionBlip != null)
            {
                missionBlip.Delete();
                missionBlip = null;
                HudHandler.CLEAR_GPS_ROUTE();
            }
            if (Yeti != null)
            {
                Yeti.Delete();
                Yeti = null;
            }
            if (missionVehicle != null)
            {
                missionVehicle.Delete();
                missionVehicle = null;
            }
            // The shard and cutscene are finished through their own Cleanup methods.
            if (missionShard != null)
            {
                missionShard.Cleanup();
            }
            if (missionCutscene != null)
            {
                missionCutscene.Cleanup();
            }
            if (missionAudio != null)
            {
                missionAudio.Stop();
                missionAudio = null;
            }
            // The location tables are emptied, so looking them up by RandomLocation on this object
            // would throw from here on. Another run needs a new mission object.
            ParkingLotLocations.Clear();
            ParkingLotRespawns.Clear();
            StakeOutLocations.Clear();
            YetiTrunkCutscenePositions.Clear();
            YetiTrunkCutsceneRotations.Clear();
        }
    }
}
