/*
 * Static wrappers over the game's player natives, each passing its arguments straight through with
 * no state kept between calls. The natives that take a player are handed Game.Player, so they act
 * on the local player at the moment of the call; the rest act game-wide. PlayerControlFlags values
 * are combined as a bitmask and cast to int for SET_PLAYER_CONTROL.
 */
using GTA;
using GTA.Math;
using GTA.Native;

namespace CruelMasterMC.Common.CPlayer
{
    /// <summary>Player helpers: wrappers over the game's player natives (control, wanted level, input).</summary>
    public static class Players
    {
        /// <summary>
        /// SET_PLAYER_CONTROL flags. The game's own bits keep their values (clear tasks 4, leave camera
        /// control on 256); the library's other names get bits the game does not use.
        /// </summary>
        public enum PlayerControlFlags
        {
            None = 0,
            Clear = 4,
            /// <summary>
            /// Combines the Clear bit with bits 8, 16 and 32, so its value is 4 + 8 + 16 + 32 = 60
            /// and it includes Clear.
            /// </summary>
            ClearTasksAndWanted = 4 | 8 | 16 | 32,
            SPC_LEAVE_CAMERA_CONTROL_ON = 256,
            /// <summary>
            /// From here on, each name takes its own single bit, starting at 1 &lt;&lt; 13 = 8192,
            /// so any of them can be OR-ed with the game's bits without overlap.
            /// </summary>
            AllowPlayerInput = 1 << 13,
            BlockAll = 1 << 14,
            BlockInput = 1 << 15,
            DisableAimCamera = 1 << 16,
            DisablePlayerSwitchInput = 1 << 17,
            DisableVehicleMovementControls = 1 << 18,
            Festive25 = 1 << 19,
            IgnoreAllMovementInput = 1 << 20,
            IgnoreCollision = 1 << 21,
            KeepItemsEquipped = 1 << 22,
            NoEvents = 1 << 23,
            NoWeaponDrops = 1 << 24,
            Remain = 1 << 25,
            Silent = 1 << 26,
            StopCollision = 1 << 27
        }

        /// <summary>Moves the player's ped to (x, y, z) facing heading.</summary>
        public static void SetPlayerPos(float x, float y, float z, float heading)
        {
            // Reads the player's current ped at call time, so after a character change this moves
            // the new ped.
            Ped ped = Game.Player.Character;
            ped.Position = new Vector3(x, y, z);
            ped.Heading = heading;
        }

        /// <summary>
        /// Flags go over as one int, so Clear | SPC_LEAVE_CAMERA_CONTROL_ON is sent as 4 + 256 =
        /// 260; the default None sends 0.
        /// </summary>
        public static void SetPlayerControl(bool hasControl, PlayerControlFlags flags = PlayerControlFlags.None)
            => Function.Call(Hash.SET_PLAYER_CONTROL, Game.Player, hasControl, (int)flags);

        public static void ResetPlayerInputGait() => Function.Call(Hash.RESET_PLAYER_INPUT_GAIT, Game.Player);

        /// <summary>Simulates stick input: by default a walk forward for 2 s.</summary>
        public static void SimulatePlayerInputGait(float amount = 1f, int duration = 2000, float heading = 0f, bool relativeToCamera = true, bool noInputInterruption = false)
            => Function.Call(Hash.SIMULATE_PLAYER_INPUT_GAIT, Game.Player, amount, duration, heading, relativeToCamera, noInputInterruption);

        #region Wanted level
        /// <summary>
        /// Reads the real wanted level, which is separate from the fake one read by
        /// GetFakeWantedLevel.
        /// </summary>
        public static int GetPlayerWantedLevel() => Function.Call<int>(Hash.GET_PLAYER_WANTED_LEVEL, Game.Player);

        public static void SetPlayerWantedLevel(int level, bool delayLawResponse = false)
            => Function.Call(Hash.SET_PLAYER_WANTED_LEVEL, Game.Player, level, delayLawResponse);

        public static void SetPlayerWantedLevelNoDrop(int level, bool delayLawResponse)
            => Function.Call(Hash.SET_PLAYER_WANTED_LEVEL_NO_DROP, Game.Player, level, delayLawResponse);

        /// <summary>
        /// Applies the wanted level set by the setters above; it takes no level of its own.
        /// </summary>
        public static void SetPlayerWantedLevelNow(bool delayLawResponse = false)
            => Function.Call(Hash.SET_PLAYER_WANTED_LEVEL_NOW, Game.Player, delayLawResponse);

        /// <summary>
        /// The natives here and in SetFakeWantedLevel, GetFakeWantedLevel, SetWantedLevelMultiplier
        /// and SetPoliceRadarBlips take no player, so their effect is not tied to Game.Player.
        /// </summary>
        public static void SetMaxWantedLevel(int level) => Function.Call(Hash.SET_MAX_WANTED_LEVEL, level);

        public static void SetFakeWantedLevel(int level) => Function.Call(Hash.SET_FAKE_WANTED_LEVEL, level);

        public static int GetFakeWantedLevel() => Function.Call<int>(Hash.GET_FAKE_WANTED_LEVEL);

        public static void SetWantedLevelMultiplier(float multiplier) => Function.Call(Hash.SET_WANTED_LEVEL_MULTIPLIER, multiplier);

        public static void SetWantedLevelDifficulty(float difficulty) => Function.Call(Hash.SET_WANTED_LEVEL_DIFFICULTY, Game.Player, difficulty);

        public static void ResetWantedLevelDifficulty() => Function.Call(Hash.RESET_WANTED_LEVEL_DIFFICULTY, Game.Player);

        public static void SetDispatchCopsForPlayer(bool toggle) => Function.Call(Hash.SET_DISPATCH_COPS_FOR_PLAYER, Game.Player, toggle);

        public static void SetPoliceRadarBlips(bool toggle) => Function.Call(Hash.SET_POLICE_RADAR_BLIPS, toggle);
        #endregion

        public static void SetEveryoneIgnorePlayer(bool toggle) => Function.Call(Hash.SET_EVERYONE_IGNORE_PLAYER, Game.Player, toggle);

        public static void SetPlayerCanBeHassledByGangs(bool toggle) => Function.Call(Hash.SET_PLAYER_CAN_BE_HASSLED_BY_GANGS, Game.Player, toggle);
    }
}
