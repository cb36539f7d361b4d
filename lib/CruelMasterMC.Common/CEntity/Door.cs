using GTA.Math;
using GTA.Native;

namespace CruelMasterMC.Common.CEntity
{
    /// <summary>A map door held through the game's door system, found (or registered) by its model and position.</summary>
    public class Door
    {
        readonly int doorHash;

        public Door(uint model, Vector3 position)
        {
            int modelHash = unchecked((int)model);
            OutputArgument found = new OutputArgument();
            if (Function.Call<bool>(Hash.DOOR_SYSTEM_FIND_EXISTING_DOOR, position.X, position.Y, position.Z, modelHash, found))
            {
                doorHash = found.GetResult<int>();
            }
            else
            {
                doorHash = Function.Call<int>(Hash.GET_HASH_KEY, $"door_{model}_{(int)(position.X * 100f)}_{(int)(position.Y * 100f)}_{(int)(position.Z * 100f)}");
                Function.Call(Hash.ADD_DOOR_TO_SYSTEM, doorHash, modelHash, position.X, position.Y, position.Z, false, false, false);
            }
        }

        /// <summary>Whether the door system knows the door.</summary>
        public bool Exists => Function.Call<bool>(Hash.IS_DOOR_REGISTERED_WITH_SYSTEM, doorHash);

        /// <summary>Locked as the door system reports it; setting it asks the door system to lock or unlock the door.</summary>
        public bool IsLocked
        {
            get => Function.Call<int>(Hash.DOOR_SYSTEM_GET_DOOR_STATE, doorHash) == 1;
            set => Function.Call(Hash.DOOR_SYSTEM_SET_DOOR_STATE, doorHash, value ? 1 : 0, false, true);
        }
    }
}
