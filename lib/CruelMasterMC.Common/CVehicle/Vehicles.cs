using System.Collections.Generic;
using CruelMasterMC.Common.CEntity;
using CruelMasterMC.Common.CMath;
using CruelMasterMC.Common.CStreaming;
using GTA;
using GTA.Math;
using GTA.Native;

namespace CruelMasterMC.Common.CVehicle
{
    /// <summary>Vehicles: creating them into lists, keeping and deleting lists, random models, damage checks and traffic density.</summary>
    public static class Vehicles
    {
        /// <summary>The light setting SET_VEHICLE_LIGHTS takes.</summary>
        public enum VehicleLightState
        {
            On = 3,
        }

        /// <summary>Model names by the game's vehicle class (0 compacts, 1 sedans, 2 SUVs, 3 coupes, 4 muscle, 5 sports classics, 6 sports, 7 super).</summary>
        static readonly string[][] ClassModels =
        {
            new[] { "blista", "brioso", "dilettante", "issi2", "panto", "prairie" },
            new[] { "asea", "asterope", "fugitive", "premier", "primo", "stanier", "tailgater", "washington" },
            new[] { "baller", "cavalcade", "granger", "huntley", "landstalker", "rocoto", "serrano" },
            new[] { "cogcabrio", "exemplar", "f620", "felon", "jackal", "oracle", "sentinel", "windsor", "zion" },
            new[] { "buccaneer", "dominator", "gauntlet", "phoenix", "ruiner", "sabregt", "vigero" },
            new[] { "btype", "casco", "jb700", "monroe", "peyote", "stinger", "tornado" },
            new[] { "banshee", "buffalo", "carbonizzare", "comet2", "elegy2", "feltzer2", "massacro", "sultan" },
            new[] { "adder", "bullet", "cheetah", "entityxf", "infernus", "turismor", "vacca", "zentorno" },
        };

        /// <summary>A random model of the given vehicle class.</summary>
        public static VehicleHash RunRandomVehicle(int vehicleClass)
        {
            string[] models = ClassModels[vehicleClass >= 0 && vehicleClass < ClassModels.Length ? vehicleClass : 1];
            string name = models[Function.Call<int>(Hash.GET_RANDOM_INT_IN_RANGE, 0, models.Length)];
            return (VehicleHash)Function.Call<int>(Hash.GET_HASH_KEY, name);
        }

        /// <summary>Creates a vehicle and adds it to the list.</summary>
        public static void CreateVehForList(List<Vehicle> vehicles, VehicleHash model, Vector3 pos, float heading)
        {
            Vehicle vehicle = Create(model, pos, heading);
            if (vehicle != null)
            {
                vehicles.Add(vehicle);
            }
        }

        public static void CreateVehForList(List<Vehicle> vehicles, VehicleHash model, Vector4 pos)
            => CreateVehForList(vehicles, model, new Vector3(pos.X, pos.Y, pos.Z), pos.H);

        /// <summary>Creates a vehicle with a full rotation (pitch, roll and heading) and adds it to the list.</summary>
        public static void CreateVehAngledForList(List<Vehicle> vehicles, VehicleHash model, Vector3 pos, Vector3 rot)
        {
            Vehicle vehicle = Create(model, pos, rot.Z);
            if (vehicle != null)
            {
                Function.Call(Hash.SET_ENTITY_ROTATION, vehicle.Handle, rot.X, rot.Y, rot.Z, 2, true);
                vehicles.Add(vehicle);
            }
        }

        static Vehicle Create(VehicleHash model, Vector3 pos, float heading)
        {
            int hash = (int)model;
            Streamings.LoadModel(hash);
            int handle = Function.Call<int>(Hash.CREATE_VEHICLE, hash, pos.X, pos.Y, pos.Z, heading, false, true, false);
            Function.Call(Hash.SET_MODEL_AS_NO_LONGER_NEEDED, hash);
            return handle == 0 ? null : new Vehicle(handle);
        }

        /// <summary>Drops from the list the vehicles that are gone or destroyed (a destroyed one loses its blip and is left to the game).</summary>
        public static void CheckVehsList(List<Vehicle> vehicles) => Entities.CheckList(vehicles);

        /// <summary>Deletes every vehicle of the list and empties it.</summary>
        public static void DeleteVehsList(List<Vehicle> vehicles) => Entities.DeleteList(vehicles);

        public static bool IsVehicleDriveable(Vehicle vehicle, bool isOnFireCheck = false) => Function.Call<bool>(Hash.IS_VEHICLE_DRIVEABLE, vehicle.Handle, isOnFireCheck);

        public static float GetVehicleEngineHealth(Vehicle vehicle) => Function.Call<float>(Hash.GET_VEHICLE_ENGINE_HEALTH, vehicle.Handle);

        public static bool IsVehicleTyreBurst(Vehicle vehicle, int wheel, bool completely = false)
            => Function.Call<bool>(Hash.IS_VEHICLE_TYRE_BURST, vehicle.Handle, wheel, completely);

        public static void SetVehicleOnGroundProperly(Vehicle vehicle, float p1 = 5f) => Function.Call<bool>(Hash.SET_VEHICLE_ON_GROUND_PROPERLY, vehicle.Handle, p1);

        public static void SetVehicleLights(Vehicle vehicle, VehicleLightState state) => Function.Call(Hash.SET_VEHICLE_LIGHTS, vehicle.Handle, (int)state);

        public static void SetVehicleDensityMultiplierThisFrame(float multiplier) => Function.Call(Hash.SET_VEHICLE_DENSITY_MULTIPLIER_THIS_FRAME, multiplier);

        public static void SetRandomVehicleDensityMultiplierThisFrame(float multiplier) => Function.Call(Hash.SET_RANDOM_VEHICLE_DENSITY_MULTIPLIER_THIS_FRAME, multiplier);

        public static void SetParkedVehicleDensityMultiplierThisFrame(float multiplier) => Function.Call(Hash.SET_PARKED_VEHICLE_DENSITY_MULTIPLIER_THIS_FRAME, multiplier);

        public static void SetAmbientVehicleRangeMultiplierThisFrame(float multiplier) => Function.Call(Hash.SET_AMBIENT_VEHICLE_RANGE_MULTIPLIER_THIS_FRAME, multiplier);
    }
}
