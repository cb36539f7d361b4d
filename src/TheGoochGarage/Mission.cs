/*
 * Base type for story missions, plus a static helper for gang behaviour. Story holds one Mission
 * at a time, calls StartMission once, then calls UpdateMission (and UpdateStats in some stages)
 * every tick, and reads Complete and Failed to decide whether to advance, retry or keep polling.
 * Every virtual hook here is empty, so a subclass must override them and set the flags itself.
 * GangHassle needs no instance.
 */
namespace TheGoochGarage
{
    using CruelMasterMC.Common.CPed;
    using CruelMasterMC.Common.CPlayer;
    using GTA;
    using GTA.Math;
    using GTA.Native;

    public class Mission
    {
        /// <summary>
        /// Story reads these after each UpdateMission, and nothing in this class sets them. In the
        /// garage stage Failed wins: a mission with both flags set counts as failed.
        /// </summary>
        public bool Complete = false;
        public bool Failed = false;

        public int MaxWantedLevel = 5;

        public float PedDensityMultiplier = 1.0f;
        public float VehicleDensityMultiplier = 1.0f;
        public float RandomVehicleDensityMultiplier = 1.0f;
        public float ParkedVehicleDensityMultiplier = 1.0f;
        public float AmbientVehicleDensityMultiplier = 1.0f;

        public virtual void StartMission() { }
        public virtual void UpdateMission() { }

        /// <summary>
        /// Sets the relationship from group 1862763509 toward each of the six commented groups to
        /// Like when hassling is off, or back to Pedestrians when it is on, then passes the same
        /// flag to the player setting.
        /// </summary>
        public static void GangHassle(bool playerCanBeHassledByGangs)
        {
            if (!playerCanBeHassledByGangs)
            {
                Peds.SetRelationshipBetweenGroups(Peds.RelationshipTypes.Like, 1862763509, 296331235); // Ballas
                Peds.SetRelationshipBetweenGroups(Peds.RelationshipTypes.Like, 1862763509, 1166638144); // Families
                Peds.SetRelationshipBetweenGroups(Peds.RelationshipTypes.Like, 1862763509, 2037579709); // Korean Gang 01
                Peds.SetRelationshipBetweenGroups(Peds.RelationshipTypes.Like, 1862763509, 2017343592); // Lost
                Peds.SetRelationshipBetweenGroups(Peds.RelationshipTypes.Like, 1862763509, -1821475077); // MexGang
                Peds.SetRelationshipBetweenGroups(Peds.RelationshipTypes.Like, 1862763509, 1782292358); // Vagos
                Players.SetPlayerCanBeHassledByGangs(false);
            }
            else
            {
                Peds.SetRelationshipBetweenGroups(Peds.RelationshipTypes.Pedestrians, 1862763509, 296331235); // Ballas
                Peds.SetRelationshipBetweenGroups(Peds.RelationshipTypes.Pedestrians, 1862763509, 1166638144); // Families
                Peds.SetRelationshipBetweenGroups(Peds.RelationshipTypes.Pedestrians, 1862763509, 2037579709); // Korean Gang 01
                Peds.SetRelationshipBetweenGroups(Peds.RelationshipTypes.Pedestrians, 1862763509, 2017343592); // Lost
                Peds.SetRelationshipBetweenGroups(Peds.RelationshipTypes.Pedestrians, 1862763509, -1821475077); // MexGang
                Peds.SetRelationshipBetweenGroups(Peds.RelationshipTypes.Pedestrians, 1862763509, 1782292358); // Vagos
                Players.SetPlayerCanBeHassledByGangs(true);
            }
        }

        public virtual void UpdateStats() { }

        /// <summary>
        /// Story's shutdown handler calls this with false while a mission is held, and the base
        /// version does nothing.
        /// </summary>
        public virtual void EndMission(bool complete) { }
    }
}
